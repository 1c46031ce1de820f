/*
 * Draws a line object as a DecoratedLine whose geometry is a rectangle plus a rotation about the
 * rectangle's centre. The rectangle's width is the line's length, and its height is the thickness
 * multiplied by the head height factor. UpdateControl turns two endpoints into that rectangle and
 * angle. DrawMove removes any rotation, moves the line, and then rotates it again. Move keeps the
 * height equal to thickness × factor. setPropertyData copies changed style values. When any value
 * that affects geometry changes, it moves and rotates the line again with undo recording paused.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using Sharp.RenbeTix.SHPenUtility;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenObject;
using SHPenDataAccess = Sharp.RenbeTix.SHPenDataAccess;

namespace Sharp.RenbeTix.SHPenControl {
    /// <summary>
    /// 直線オブジェクトのコントロールクラス
    /// </summary>
    internal class LineControl : BaseControl {
        private DecoratedLine line {
            get { return (DecoratedLine)this.control; }
        }
        private LineObject lineObject {
            get { return (LineObject)this.data; }
        }

        /// <summary>
        /// Creates a new line object for the page; the control is built only when isAttached is
        /// true.
        /// </summary>
        public LineControl(DataConnection connection, PageId parent, LineData lineData, ObjectId id = null, bool isAttached = true) : base(lineData) {
            this.data = new LineObject(connection, parent, lineData, id);
            if (isAttached == true) {
                this.createControl(lineData);
            }
        }
        /// <summary>
        /// Restores a line from a stored object detail and then sets its absolute position and
        /// rotation.
        /// </summary>
        public LineControl(DataConnection connection, ObjectId id, SHPenDataAccess.ObjectDetail item, bool isAttached = true) : base(null) {
            this.data = new LineObject(connection, id, item);
            if (isAttached == true) {
                this.createControl((LineData)this.data.GetData(true));
            }
            this.SetAbsolutes();
        }

        /// <summary>
        /// UpdateControl takes its endpoints from the absolute move and rotation, so those must
        /// already be set for this object.
        /// </summary>
        public override void CreateUIElement(BaseData baseData = null) {
            LineData lineData = baseData as LineData;
            if (lineData == null) {
                lineData = this.GetObjectData(true) as LineData;
            }

            this.control = new DecoratedLine();
            this.UpdateControl(lineData);
            Panel.SetZIndex(this.line, lineData.Order);
        }

        /// <summary>
        /// 座標・回転だけでなく、長さについても取得して設定する。
        /// ※初期配置時は線の太さが未取得の為、座標・回転・長さは直接取得してUpdateControl(LineData, Point, Point)と
        /// するのが望ましい。
        /// </summary>
        /// <param name="baseData"></param>
        public override void UpdateControl(BaseData baseData) {
            if (baseData is LineData) {
                LineData lineData = baseData as LineData;

                Point p1 = new Point();
                Point p2 = new Point();
                GetStartEndPoint(ref p1, ref p2);
                UpdateControl(lineData, p1, p2);
            }
        }

        /// <summary>
        /// Writes the computed rect and angle into the lineData passed in, so the caller's object
        /// is changed.
        /// </summary>
        public void UpdateControl(LineData lineData, Point p1, Point p2) {
            double headHeightFactor = this.CalcHeadHeightFactor(lineData);
            Rect rect;
            double angle;
            ObjectControlUtility.GetLineObjectRect(p1, p2, lineData.Thickness * headHeightFactor, out rect, out angle);

            lineData.ObjectRect = rect;
            lineData.Rotation = angle;
            ObjectControlUtility.OperateLineCalc(ref lineData, this);

            // Moves once before and once after the styles are applied, so the final position uses
            // the start-head width the new styles give.
            this.DrawMove(lineData.ObjectRect);
            updateControlSub(lineData);
            this.DrawMove(lineData.ObjectRect);
            this.DrawRotate(lineData.Rotation);
        }

        /// <summary>
        /// Builds a separate DecoratedLine with the same settings as updateControlSub, so the
        /// factor is known before the displayed line changes.
        /// </summary>
        private double CalcHeadHeightFactor(LineData lineData) {
            DecoratedLine line = new DecoratedLine();
            line.Stroke = new SolidColorBrush(Colors.Transparent);
            line.Fill = new SolidColorBrush(lineData.LineColor.Color);
            line.LineThickness = lineData.Thickness;
            line.SetStyleStart(lineData.StyleStart);
            line.LineStyle = new DashStyle(lineData.StyleMiddle, 1);
            line.SetStyleEnd(lineData.StyleEnd);
            line.ClipToBounds = false;
            line.Stretch = Stretch.Fill;
            return line.HeadHeightFactor;
        }
        /// <summary>
        /// The canvas left is moved back by the start-head width; RotateControl adds the same
        /// amount to the centre X, so rotation stays about the rect's centre.
        /// </summary>
        private void SetLeftTop(Rect rect) {
            Canvas.SetLeft(this.line, rect.Left - this.line.StartHeadWidthFactor);
            Canvas.SetTop(this.line, rect.Top);
        }
        /// <summary>
        /// The shape is drawn by its fill in the line colour with a transparent stroke; any failure
        /// is reported as a Parameter error.
        /// </summary>
        private void updateControlSub(BaseData baseData) {
            LineData lineData = baseData as LineData;
            if (lineData != null) {
                try {
                    this.line.Stroke = new SolidColorBrush(Colors.Transparent);
                    this.line.Fill = new SolidColorBrush(lineData.LineColor.Color);
                    this.line.LineThickness = lineData.Thickness;
                    this.line.SetStyleStart(lineData.StyleStart);
                    this.line.LineStyle = new DashStyle(lineData.StyleMiddle, 1);
                    this.line.SetStyleEnd(lineData.StyleEnd);
                    this.line.ClipToBounds = false;
                    this.line.Stretch = Stretch.Fill;
                    //変更した際のDrawableObject.Width/Heightの調整
                    this.AdjustControl();
                } catch {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }
            }
        }
        /// <summary>
        /// Both endpoints sit on the rect's middle row, so the line is horizontal before rotation;
        /// for rect (10, 20, 100, 6), the endpoints are (10, 23) and (110, 23).
        /// </summary>
        private void UpdateControlRect(Rect rect) {
            double halfHeight = rect.Height / 2.0d;
            this.line.X1 = rect.Left;
            this.line.Y1 = rect.Top + halfHeight;
            this.line.X2 = rect.Right;
            this.line.Y2 = rect.Bottom - halfHeight;
        }

        /// <summary>
        /// Returns true when the start or end style, the thickness, the rect size or the rotation
        /// differs; null input gives false.
        /// </summary>
        public bool IsMoveAdjust(LineData lineData) {
            bool result = false;
            if(lineData != null) {
                if(this.lineObject.StyleStart != lineData.StyleStart) {
                    result = true;
                }
                if(this.lineObject.StyleEnd != lineData.StyleEnd) {
                    result = true;
                }
                if(this.lineObject.Thickness != lineData.Thickness) {
                    result = true;
                }
                if(this.lineObject.GetObjectRect().Width != lineData.ObjectRect.Width || this.lineObject.GetObjectRect().Height != lineData.ObjectRect.Height) {
                    result = true;
                }
                if(this.lineObject.Rotation != lineData.Rotation) {
                    result = true;
                }
            }
            return result;
        }

        protected override bool setPropertyData(BaseData baseData, bool force = false) {
            LineData lineData = baseData as LineData;
            bool result = false;

            if (lineData != null) {
                // Must be worked out before steps 2–5 write the new values, or every comparison
                // would be equal.
                bool isMoveAdjust = this.IsMoveAdjust(lineData);

                //１）線色の設定
                if (this.lineObject.GetLineColor().Color != lineData.LineColor.Color) {
                    this.lineObject.SetLineColor(lineData.LineColor);
                    result = true;
                }
                //２）線開始端見出しの設定
                if (this.lineObject.StyleStart != lineData.StyleStart) {
                    this.lineObject.StyleStart = lineData.StyleStart;
                    result = true;
                }
                //３）線途中見出しの設定
                if (this.lineObject.GetStyleMiddle() != lineData.StyleMiddle) {
                    this.lineObject.SetStyleMiddle(lineData.StyleMiddle);
                    result = true;
                }
                //４）線終点見出しの設定
                if (this.lineObject.StyleEnd != lineData.StyleEnd) {
                    this.lineObject.StyleEnd = lineData.StyleEnd;
                    result = true;
                }
                //５）線の太さ設定
                if (this.lineObject.Thickness != lineData.Thickness) {
                    this.lineObject.Thickness = lineData.Thickness;
                    result = true;
                }
                //６）位置・回転の再調整
                if(isMoveAdjust) {
                    // Undo recording is paused only if it was running, and resumed only in that
                    // case, so a pause made by the caller stays in place.
                    UndoManager undo = UndoManager.Page();
                    bool wasPause = undo.IsDisabled;
                    if(wasPause == false) {
                        undo.PauseOperation();
                    }
                    this.AdjustControl();
                    this.Move(lineData.ObjectRect);
                    this.Rotate(lineData.Rotation);
                    if(wasPause == false) {
                        undo.ResumeOperation();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// When the line is rotated, it is turned back about the old DrawingRect, moved, and turned
        /// again about the new rect. It always returns true.
        /// </summary>
        public bool DrawMove(Rect rect) {
            this.data.GetObjectRect();
            if(this.data.Rotation != 0) {
                this.RotateControl(-this.GetRotation(), this.DrawingRect);
            }
            this.MoveControl(rect);
            this.DrawingRect = rect;
            if(this.data.Rotation != 0) {
                this.RotateControl(this.GetRotation(), rect);
            }
            bool isDraw = true;
            this.SetAbsoluteMove(rect);
            return isDraw;
        }

        public override bool Move(Rect rect, bool force = true) {
            LineData lineData = this.lineObject.GetData(true) as LineData;
            if(lineData != null) {
                // Keeps the vertical centre while setting the height: Y = 10 and height 20, with
                // thickness 4 and factor 2, give height 8 and Y = 16.
                double height = lineData.Thickness * this.CalcHeadHeightFactor(lineData);
                if(rect.Height != height) {
                    rect.Y = rect.Y + (rect.Height - height) / 2;
                    rect.Height = height;
                }
            }
            return base.Move(rect, force);
        }

        public override void MoveControl(Rect rect) {
            SetLeftTop(rect);
            UpdateControlRect(rect);
        }

        public bool DrawRotate(double angle) {
            bool result = false;
            if (this.data.Rotation != angle) {
                // Rotates only by the difference from the stored angle; 30° stored and 45°
                // requested rotates by 15°. Equal angles return false and change nothing.
                double rotation = angle - this.data.Rotation;
                this.RotateControl(rotation, this.DrawingRect);
                result = true;
                this.SetAbsoluteRotate(angle);
            }
            return result;
        }

        public override void RotateControl(double angle, Rect rect) {
            // Layout is updated first so that StartHeadWidthFactor matches the current styles.
            line.UpdateLayout();
            double centerX = rect.Width / 2.0d + line.StartHeadWidthFactor;
            double centerY = rect.Height / 2.0d;

            RotateControl(angle, new Point(centerX, centerY));
        }

        /// <summary>
        /// オブジェクトの描画に必要な情報を取得する（印刷用などの白黒キャプチャ）
        /// </summary>
        public override BitmapSource GetMonochromeDrawBitmap(double dpiX, double dpiY, double scale = 1.0d, bool captureFillImage = false) {
            LineData lineData = this.lineObject.GetData(true) as LineData;
            // The line is drawn in opaque black only for the capture; finally reapplies the stored
            // data, even if capturing throws.
            try {
                lineData.Opacity = 1.0d;
                lineData.LineColor = new ColorData(Colors.Black);
                updateControlSub(lineData);
                this.GetUIElement().UpdateLayout();
                return GetDrawBitmap(dpiX, dpiY, scale);
            } finally {
                updateControlSub(this.lineObject.GetData(true));
            }
        }

        /// <summary>
        /// Rotates the midpoints of the left and right edges about the rect's centre. For rect (0,
        /// 0, 100, 10) at 90°, the endpoints are (50, −45) and (50, 55).
        /// </summary>
        public void GetStartEndPoint(ref Point p1, ref Point p2) {
            Rect drawRect = this.GetAbsoluteMove();
            double rotation = this.GetAbsoluteRotate();
            Matrix matrix = new Matrix();
            matrix.RotateAt(rotation, drawRect.Left + drawRect.Width / 2, drawRect.Top + drawRect.Height / 2);
            p1 = matrix.Transform(new Point(drawRect.Left, drawRect.Top + drawRect.Height / 2));
            p2 = matrix.Transform(new Point(drawRect.Right, drawRect.Top + drawRect.Height / 2));
        }

        /// <summary>
        /// Reads the factor from the displayed line, unlike CalcHeadHeightFactor, which uses a
        /// separate DecoratedLine.
        /// </summary>
        public double GetLineHeadHeightFactor() {
            return this.line.HeadHeightFactor;
        }

        /// <summary>
        /// デフォルトだと線の太みの中央部が表示領域。
        /// </summary>
        public override void CheckScaleValue(Rect rect, double minWidth, double minHeight, double minFontSize, ref double scaleX, ref double scaleY) {
            //何もしないオーバーライドで、デフォルト値を上書きする。
        }
    }
}
