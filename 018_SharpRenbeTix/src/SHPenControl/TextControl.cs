/*
 * Shows one text object as a read-only, non-focusable WPF TextBox kept in step with a TextObject
 * that holds the stored data. Creation and each redraw go through updateControlSub, which moves
 * and sizes the box to the data's ObjectRect, re-applies rotation, then copies font, colour,
 * opacity and underline settings. setPropertyData copies only changed fields into the TextObject
 * and moves it when the rectangle differs. Scaling changes only the font size, with
 * CheckScaleValue keeping it above a minimum. The bitmap methods redraw in black or transparent
 * colours for capture and then restore the stored look.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using Sharp.RenbeTix.SHPenUtility;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenObject;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenDataAccess;
using Sharp.RenbeTix.ElnoVo;

namespace Sharp.RenbeTix.SHPenControl
{
    /// <summary>
    /// Pairs a TextObject, held in the base's data field, with a TextBox, held in the base's
    /// control field. The properties below cast those fields directly.
    /// </summary>
    internal class TextControl : BaseControl
    {
        #region プロパティ

        private TextBox textBox { get { return (TextBox)control; } }
        private TextObject textObject { get { return (TextObject)data; } }

        #endregion

        // コンストラクタ
        public TextControl(DataConnection connection, PageId parent, TextData textData, ObjectId id = null, bool isAttached = true) : base(textData)
        {
            // Wraps the given TextData in a new TextObject. The TextBox is built only when
            // isAttached is true.
            data = new TextObject(connection, parent, textData, id);
            if (isAttached)
            {
                createControl(textData);
            }
        }

        // コンストラクタ
        public TextControl(DataConnection connection, ObjectId id, ObjectDetail item, bool isAttached = true) : base(null)
        {
           // Loads from a stored ObjectDetail. SetAbsolutes runs whether or not a TextBox was
           // built.
           data = new TextObject(connection, id, item);
           if (isAttached)
           {
               createControl((TextData)data.GetData());
           }

            SetAbsolutes();
        }

        #region コントロール作成メソッド

        public override void CreateUIElement(BaseData baseData = null)
        {
            // TextData情報取得
            TextData textData = (baseData as TextData);
            // Uses the object's own data when no TextData is passed.
            if (textData == null)
            {
                textData = GetObjectData() as TextData;
            }


            control = new TextBox();

            // updateControlSub positions, rotates and styles the new box first. The size and
            // Canvas placement below are then set from the same ObjectRect.
            updateControlSub(textData);

            // 幅高さなどの指定
            textBox.Width = textData.ObjectRect.Width;
            textBox.Height = textData.ObjectRect.Height;

            // 読み込み
            textBox.Focusable = false;
            // Read-only and non-focusable, the box only shows text and does not take keyboard
            // input.
            textBox.IsReadOnly = true;

            Canvas.SetLeft(textBox, textData.ObjectRect.Left);
            Canvas.SetTop(textBox, textData.ObjectRect.Top);
            Panel.SetZIndex(textBox, textData.Order);
        }

        /// <summary>
        /// 描画要素のデータを読み込んで、表示状態を変更する。
        /// </summary>
        /// <param name="baseData">読込むBaseData</param>
        public override void UpdateControl(BaseData baseData)
        {
            updateControlSub(baseData);
        }

        private void updateControlSub(BaseData baseData)
        {
            // Input that is not TextData is ignored.
            TextData textData = (baseData as TextData);
            if (textData != null)
            {
                try
                {
                    // 角度戻し
                    if (data.Rotation != 0)
                    {
                        // When rotated, the current rotation is first undone around the old
                        // DrawingRect. It is reapplied after the move, so it pivots on the new
                        // rectangle.
                        RotateControl(-GetRotation(), DrawingRect);
                    }


                    //Control表示
                    this.DrawingRect = textData.ObjectRect;
                    // DrawingRect is updated before MoveControl, so the later rotation uses the
                    // new rectangle.
                    MoveControl(DrawingRect);

                    // 角度を設定
                    if (data.Rotation != 0)
                    {
                        RotateControl(GetRotation(), DrawingRect);
                    }

                    // 文字の色
                    Color color = textData.FontColor.Color;

                    textBox.Opacity = textData.Opacity;
                    textBox.Foreground = new SolidColorBrush(color);
                    textBox.FontFamily = new FontFamily(textData.FontName);
                    textBox.FontSize = textData.FontSize;
                    textBox.Text = textData.Text;
                    textBox.Background = new SolidColorBrush(textData.BackgroundColor.Color);
                    textBox.BorderBrush = new SolidColorBrush(Colors.Transparent);
                    textBox.FontWeight = textData.FontBold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
                    // Italic is shown with the Oblique style.
                    textBox.FontStyle = textData.FontItalic ? System.Windows.FontStyles.Oblique : System.Windows.FontStyles.Normal;
                    if (textData.FontUnderline)
                    {
                        // An underline is added only when none exists, so repeated updates do not
                        // stack decorations. Turning underline off clears every decoration on the
                        // box.
                        if (!textBox.TextDecorations.Any(x => x.Location == TextDecorationLocation.Underline)) //nullに対して Any拡張を使ってはいけない
                        {
                            System.Windows.TextDecoration td = new System.Windows.TextDecoration();
                            td.Location = System.Windows.TextDecorationLocation.Underline;
                            textBox.TextDecorations.Add(td);
                        }
                    }
                    else
                    {
                        textBox.TextDecorations.Clear();
                    }
                }
                catch
                {
                    // Any failure while applying is rethrown as SHPenException with
                    // Errors.Parameter, without the original exception.
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }

            }
        }

        #endregion

        protected override bool setPropertyData(BaseData baseData, bool force = false)
        {
            // Copies each text property that differs into the TextObject and returns true if any
            // did.
            TextData textSet = (baseData as TextData);
            bool bRet = false;
            if (textSet != null)
            {
                if (textObject.Text != textSet.Text)
                {
                    textObject.Text = textSet.Text;
                    bRet = true;
                }
                if (textObject.FontName != textSet.FontName)
                {
                    textObject.FontName = textSet.FontName;
                    bRet = true;
                }
                if (textObject.FontSize != textSet.FontSize)
                {
                    textObject.FontSize = textSet.FontSize;
                    bRet = true;
                }
                // Colours are compared by their Color value, not by ColorData instance.
                if (textObject.GetFontColor().Color != textSet.FontColor.Color)
                {
                    textObject.SetFontColor(textSet.FontColor);
                    bRet = true;
                }
                if (textObject.FontBold != textSet.FontBold)
                {
                    textObject.FontBold = textSet.FontBold;
                    bRet = true;
                }
                if (textObject.FontItalic != textSet.FontItalic)
                {
                    textObject.FontItalic = textSet.FontItalic;
                    bRet = true;
                }
                if (textObject.FontUnderline != textSet.FontUnderline)
                {
                    textObject.FontUnderline = textSet.FontUnderline;
                    bRet = true;
                }
                if (textObject.Opacity != textSet.Opacity)
                {
                    textObject.Opacity = textSet.Opacity;
                    bRet = true;
                }
                if (textObject.BackgroundColor.Color != textSet.BackgroundColor.Color)
                {
                    textObject.BackgroundColor = textSet.BackgroundColor;
                    bRet = true;
                }
                // The rectangle is compared field by field. A difference moves the object through
                // Move with the new rect rather than assigning it.
                if (textObject.GetObjectRect().X != textSet.ObjectRect.X ||
                    textObject.GetObjectRect().Y != textSet.ObjectRect.Y ||
                    textObject.GetObjectRect().Width != textSet.ObjectRect.Width ||
                    textObject.GetObjectRect().Height != textSet.ObjectRect.Height)
                {
                    Move(textSet.ObjectRect,true);
                    bRet = true;
                }

            }
            return bRet;
        }
        #region Control変更メソッド

        /// <summary>
        /// 描画要素のハイライト状態を変更する
        /// </summary>
        /// <param name="highlight">ハイライトする場合はtrue、そうでなければfalse</param>
        public override void SetHighlight(bool highlight)
        {
        }

        /// <summary>
        /// Rectを元に、描画要素の位置を変更する
        /// </summary>
        /// <param name="rect">設定するRect情報</param>
        public override void MoveControl(Rect rect)
        {
            // The base positions the element, then the TextBox takes the rectangle's width and
            // height.
            base.MoveControl(rect);
            textBox.Width = rect.Width;
            textBox.Height = rect.Height;
        }

        /// <summary>
        /// 引数で指定された量だけ描画要素を拡大縮小する
        /// </summary>
        /// <param name="mag">縮尺情報</param>
        /// <returns>拡大縮小に成功した場合はtrue、失敗した場合はfalse</returns>
        public override bool Rescale(Dimension mag, bool force = false)
        {
            // After base scaling succeeds, the box's current font size is written back into the
            // stored data through setPropertyData. RescaleControl scales the font by mag.X only,
            // so size 12 with mag (1.5, 3) becomes 18.
            bool result = base.Rescale(mag);
            if (result)
            {
                TextData newTextData = data.GetData() as TextData;
                // フォントサイズを変更したプロパティを更新
                newTextData.FontSize = textBox.FontSize;
                setPropertyData(newTextData);
            }
            return result;
        }

        /// <summary>
        /// コントロールを拡大縮小
        /// </summary>
        /// <param name="mag"></param>
        public override void RescaleControl(Dimension mag)
        {
            // コントロールのフォントサイズを変更する
            textBox.FontSize *= mag.X;
        }

        /// <summary>
        /// スケール値を補正する
        /// </summary>
        /// <param name="minWidth">最小幅</param>
        /// <param name="minHeight">最小高さ</param>
        /// <param name="minFontSize">最小フォントサイズ</param>
        /// <param name="scaleX">スケールX値</param>
        /// <param name="scaleY">スケールY値</param>
        public override void CheckScaleValue(Rect rect, double minWidth, double minHeight, double minFontSize, ref double scaleX, ref double scaleY)
        {
            // tmpX starts as the requested X scale and is raised in size only if the scaled font
            // would fall below minFontSize. Example: font 20, Magnification.X 1, scaleX 0.25 gives
            // 5, below a minimum of 8, so tmpX = 8 / 20 × 1 = 0.4. Math.Sign keeps a negative
            // scale negative (−0.25 becomes −0.4).
            double tmpX = scaleX;
            // フォントサイズを元に補正
            if (textBox.FontSize * Math.Abs(scaleX / data.Magnification.X) < minFontSize)
            {
                tmpX = minFontSize / textBox.FontSize * data.Magnification.X * Math.Sign(scaleX);
            }

            // Uniform scaling uses tmpX for both axes. Otherwise the base receives a copy of
            // scaleX, so only scaleY can change there and scaleX returns as passed in.
            if (scaleX == scaleY)
            {
                scaleX = tmpX;
                scaleY = tmpX;
            }
            else
            {
                //　幅高さを元に補正
                double gabX = scaleX;
                base.CheckScaleValue(rect, minWidth, minHeight, minFontSize, ref gabX, ref scaleY);
            }
        }

        /// <summary>
        /// ビットマップを取得する
        /// </summary>
        /// <param name="scale">拡大率</param>
        /// <param name="captureFillImage">黒画像で埋めるかどうか</param>
        /// <returns></returns>
        public override BitmapSource GetMonochromeDrawBitmap(double dpiX, double dpiY, double scale = 1, bool captureFillImage = false)
        {
            // Opacity is forced to 1. With captureFillImage true, the text is transparent on a
            // black background, capturing a filled box; when false, the text is black on a
            // transparent background.
            TextData textData = (textObject.GetData() as TextData);

            try
            {

                textData.Opacity = 1;
                if (captureFillImage)
                {
                    textData.FontColor = new ColorData(Colors.Transparent);
                    textData.BackgroundColor = new ColorData(Colors.Black);
                }
                else
                {
                    textData.FontColor = new ColorData(Colors.Black);
                    textData.BackgroundColor = new ColorData(Colors.Transparent);
                }

                UpdateControl(textData);

                // UpdateLayout makes the box apply the new look before GetDrawBitmap renders it.
                GetUIElement().UpdateLayout();

                return GetDrawBitmap(dpiX, dpiY, scale);
            }
            finally
            {
                // Redraws from the stored data so the normal look returns even if capture throws.
                UpdateControl(textObject.GetData());
            }
        }

        /// <summary>
        /// ビットマップを取得する
        /// </summary>
        /// <param name="scale">拡大率</param>
        /// <returns></returns>
        public override BitmapSource GetMaskedDrawBitmap(double dpiX, double dpiY, double scale)
        {
            // Works on a clone with both text and background black, so the capture is the box's
            // whole area in solid black. The finally block redraws from the stored data.
            TextData textData = textObject.GetData().Clone() as TextData;

            try
            {
                textData.Opacity = 1;
                textData.FontColor = new ColorData(Colors.Black);
                textData.BackgroundColor = new ColorData(Colors.Black);

                this.updateControlSub(textData);

                this.GetUIElement().UpdateLayout();

                return this.GetDrawBitmap(dpiX, dpiY, scale);
            }
            finally
            {
                UpdateControl(textObject.GetData());
            }
        }
        #endregion
    }
}
