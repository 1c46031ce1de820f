/*
 * Shows one pen (ink) object as a WPF InkCanvas and keeps it in step with a PenObject that holds
 * the stored data. Property changes go from SetObjectData to setPenData, which applies stroke and
 * property differences to the PenObject, redraws the canvas through UpdateControl and moves it. An
 * undo entry is pushed only when something changed. Property undo and redo replay cloned snapshots
 * through the same setPenData path, while create undo and redo add or remove a single Stroke on
 * both the object and the canvas. PushUndoStroke turns the canvas strokes into one Create step
 * followed by one Property step for each further stroke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Ink;
using Sharp.RenbeTix.SHPenUtility;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenObject;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenDataAccess;
using System.Windows.Media.Imaging;
using Sharp.RenbeTix.ElnoVo;
using Point = System.Windows.Point;

namespace Sharp.RenbeTix.SHPenControl
{
    /// <summary>
    /// Pairs a PenObject, held in the base's data field, with an InkCanvas, held in the base's
    /// control field. The two private properties below cast those fields directly, so they throw if
    /// the fields hold another type.
    /// </summary>
    internal class PenControl : BaseControl
    {
        #region プロパティ
        private InkCanvas ink { get { return (InkCanvas)control; } }
        private PenObject penObject { get { return (PenObject)data; } }
        #endregion

        // コンストラクタ
        public PenControl(DataConnection connection, PageId parent, PenData penData, ObjectId id = null, bool isAttached = true) : base(penData)
        {
            // Wraps the given PenData in a new PenObject. The canvas is built only when isAttached
            // is true, so a detached control has data but no UI element.
            data = new PenObject(connection, parent, penData, id);
            if (isAttached)
            {
                createControl(penData);
            }
        }

        // コンストラクタ
        public PenControl(DataConnection connection, ObjectId id, ObjectDetail item, bool isAttached = true) : base(null)
        {
            // Loads the object from a stored ObjectDetail. It then gives every loaded stroke the
            // pen's current drawing attributes, so colour and width match the pen settings before
            // display.
            data = new PenObject(connection, id, item);
            PenData penData = (PenData)penObject.GetData();

            foreach (System.Windows.Ink.Stroke stroke in penData.Strokes)
            {
                stroke.DrawingAttributes = penData.GetDrawingAttributes();
            }

            penData.SetStylusTip();

            if (isAttached)
            {
                createControl(penData);
            }

            SetAbsolutes();
        }

        #region Control変更メソッド

        /// <summary>
        /// オブジェクトデータ情報をセットして、アンドゥ情報を保存する
        /// </summary>
        /// <param name="setData"></param>
        public override void SetObjectData(BaseData setData, bool force = false)
        {
            // Works on a clone of the incoming data. Input that is not PenData after cloning is
            // ignored.
            PenData newPenData = setData.Clone() as PenData;

            if (newPenData != null)
            {
                // Snapshot of the current state for the undo side. Its strokes are re-wrapped from
                // a stroke clone so that later changes to the live strokes do not alter the stored
                // record.
                PenData craetePenData = data.GetData() as PenData;

                if (craetePenData != null)
                {
                    craetePenData.Strokes = new StrokeData(craetePenData.Strokes.Clone());

                    // The undo record is built before setPenData runs, because setPenData
                    // overwrites the PenObject's strokes and properties.
                    var undoStructure = new UndoStructureObject(
                        GetObjectId(),
                        data.GetTempFolderPath(),
                        craetePenData
                        );

                    // setPenData returns true only when strokes or properties differ, so an
                    // unchanged set pushes no undo entry. Passing force makes the Text step always
                    // count as a change.
                    if (newPenData != null && setPenData(newPenData, force))
                    {
                        newPenData.Strokes = new StrokeData(newPenData.Strokes.Clone());

                        UndoStructureObject redoStructure = new UndoStructureObject(
                            GetObjectId(),
                            data.GetTempFolderPath(),
                            newPenData
                            );

                        // The undo/redo pair is recorded as a Property operation, with
                        // MonitorManager.GetObjectByte of the new data passed alongside.
                        PushUndo(OperationTypes.Operation.Property, undoStructure, redoStructure, MonitorManager.GetObjectByte(newPenData));
                    }
                }
            }
        }

        /// <summary>
        /// 描画要素を戻す
        /// </summary>
        /// <param name="ud"></param>
        public override void UndoCreate(UndoData ud)
        {
            // NewParam must hold the created Stroke itself. It is removed from both the
            // PenObject's collection and the canvas so stored data and display stay in step, and
            // removal matches by instance.
            penObject.GetStrokes().Remove((System.Windows.Ink.Stroke)ud.NewParam);
            ink.Strokes.Remove((System.Windows.Ink.Stroke)ud.NewParam);
        }

        /// <summary>
        /// 描画要素をやり直す
        /// </summary>
        /// <param name="ud"></param>
        public override void RedoCreate(UndoData ud)
        {
            // Adds the same Stroke instance back to both the PenObject and the canvas, mirroring
            // UndoCreate.
            penObject.GetStrokes().Add((System.Windows.Ink.Stroke)ud.NewParam);
            ink.Strokes.Add((System.Windows.Ink.Stroke)ud.NewParam);
        }

        /// <summary>
        /// 描画要素のプロパティを戻す
        /// </summary>
        /// <param name="ud"></param>
        public override void UndoProperty(UndoData ud)
        {
            // OldParam must be an UndoStructureObject holding the state before the change.
            // Otherwise the as cast gives null and reading data throws.
            PenData penData = (ud.OldParam as UndoStructureObject).data as PenData;
            if (penData != null)
            {
                // The snapshot is cloned and its strokes re-wrapped from a stroke clone.
                // setPenData hands the strokes to the PenObject and setPropertyData resets their
                // drawing attributes, so the stored record stays untouched for a later undo.
                PenData clonePenData = penData.Clone() as PenData;
                if (clonePenData != null)
                {
                    clonePenData.Strokes = new StrokeData(clonePenData.Strokes.Clone());
                    setPenData(clonePenData);
                }
            }
        }

        /// <summary>
        /// 描画要素のプロパティをやり直す
        /// </summary>
        /// <param name="ud"></param>
        public override void RedoProperty(UndoData ud)
        {
            // Same as UndoProperty, but it replays NewParam, the state after the change.
            PenData penData = (ud.NewParam as UndoStructureObject).data as PenData;
            if (penData != null)
            {
                PenData clonePenData = penData.Clone() as PenData;
                if (clonePenData != null)
                {
                    clonePenData.Strokes = new StrokeData(clonePenData.Strokes.Clone());
                    setPenData(clonePenData);
                }
            }
        }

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
            // The base positions the element, then the InkCanvas takes the rectangle's size. For
            // example, Rect(10, 20, 300, 150) gives a 300×150 canvas.
            base.MoveControl(rect);
            ink.Width = rect.Width;
            ink.Height = rect.Height;
        }

        /// <summary>
        /// 引数で指定された量だけ描画要素を拡大縮小する
        /// </summary>
        /// <param name="mag">縮尺情報</param>
        /// <returns>拡大縮小に成功した場合はtrue、失敗した場合はfalse</returns>
        public override bool Rescale(Dimension mag, bool force = false)
        {
            // On success the canvas strokes are cloned back into the PenObject, so the stored
            // strokes match the scaled display.
            bool result = base.Rescale(mag);
            if (result)
            {
                penObject.SetStrokes(new StrokeData(ink.Strokes.Clone()));
            }
            return result;
        }

        /// <summary>
        /// コントロールを拡大縮小
        /// </summary>
        /// <param name="mag"></param>
        public override void RescaleControl(Dimension mag)
        {
            // Scales every canvas stroke about the origin: mag (2, 0.5) maps a point at (10, 40)
            // to (20, 20). Passing false for applyToStylusTip leaves the tip shape unscaled, so
            // line thickness stays the same.
            var matrix = new Matrix();
            matrix.Scale(mag.X, mag.Y);
            foreach (var stroke in ink.Strokes)
            {
                stroke.Transform(matrix, false);
            }
        }

        /// <summary>
        /// アンドゥ情報を保存する
        /// </summary>
        public void PushUndoStroke(string tempDirectory)
        {
            // Rebuilds undo history one stroke at a time from the canvas: the object's stroke list
            // is emptied, then each canvas stroke is appended in turn.
            PenData newPenData = this.data.GetData() as PenData;
            if (newPenData != null)
            {
                // Clearing first makes the first pass see exactly one stroke, so it takes the
                // creation branch.
                newPenData.Strokes.Clear();

                //ストローク情報がある場合は1つずつアンドゥ情報を作る
                foreach (var stroke in ink.Strokes)
                {
                    // コピー
                    PenData penDataCommon = newPenData.Clone() as PenData;

                    // ストローク情報を追加
                    newPenData.Strokes.Add(stroke);

                    // コピーを保持
                    PenData penCreateData = newPenData.Clone() as PenData;

                    // 複数のストローク情報がある場合はストローク情報の追加
                    if (newPenData.Strokes.Count > 1)
                    {
                        // xmlの最大値を越えている場合は分割する
                        penDataCommon = this.updatePenData(penDataCommon);
                        // The before state (all strokes up to the previous one) is normalized by
                        // updatePenData and its strokes re-wrapped, detaching the record from
                        // later appends.
                        penDataCommon.Strokes = new StrokeData(penDataCommon.Strokes.Clone());

                        var undoStructure = new UndoStructureObject(
                            GetObjectId(), 
                            data.GetTempFolderPath(), 
                            penDataCommon
                            );

                        // The after state, including the stroke just added, is normalized the same
                        // way. updatePenData already assigns it a fresh StrokeData.
                        penCreateData = this.updatePenData(penCreateData);

                        var redoStructure = new UndoStructureObject(
                            GetObjectId(), 
                            data.GetTempFolderPath(), 
                            penCreateData
                            );

                        // With three canvas strokes, the loop pushes one Create entry for stroke
                        // 1, then two Property entries. Their before/after pairs are strokes 1
                        // then 1–2, and strokes 1–2 then 1–3.
                        PushUndo(OperationTypes.Operation.Property, undoStructure, redoStructure, MonitorManager.GetObjectByte(penCreateData));
                    }
                    // そうでない場合は新規作成する
                    else
                    {
                        // xmlの最大値を越えている場合は分割する
                        penCreateData = this.updatePenData(penCreateData);

                        // 描画要素の新規作成
                        Page.UndoStructure structure = new Page.UndoStructure(GetObjectId(), tempDirectory);
                        // The first stroke is recorded as creation of the whole pen object. It
                        // uses Page.UndoStructure with the tempDirectory argument rather than the
                        // object's temp folder, and goes to UndoManager.Page() with a null old
                        // value, keyed by the object's parent and grandparent ids.
                        structure.data = penCreateData;
                        structure.option = null;

                        // アンドゥ情報作成
                        UndoData undoData = new UndoData(
                            GetObjectId().ParentId.ParentId,
                            GetObjectId().ParentId,
                            OperationTypes.Operation.Create,
                            null,
                            structure,
                            MonitorManager.GetObjectByte(penCreateData)
                            );

                        // アンドゥ情報を保存
                        UndoManager.Page().PushOperation(undoData);
                    }
                }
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
            // This changes a copy of the object's data for the capture. The finally block redraws from
            // penObject.GetData() so the normal look comes back even if capture throws.
            PenData penData = penObject.GetData() as PenData;

            try
            {
                // Opacity is forced to 1 and the strokes are replaced by a clone before
                // recolouring, so ChangeStrokeColor turns the cloned strokes black.
                penData.Opacity = 1;
                penData.Strokes = new StrokeData(penData.Strokes.Clone());

                this.ChangeStrokeColor(ref penData, Colors.Black);

                UpdateControl(penData);
                // UpdateLayout makes the canvas apply the redrawn strokes before GetDrawBitmap
                // renders it.
                GetUIElement().UpdateLayout();
                return GetDrawBitmap(dpiX, dpiY, scale);
            }
            finally
            {
                UpdateControl(penObject.GetData());
            }
        }
        #endregion

        #region コントロール作成メソッド
        /// <summary>
        /// 描画要素を作成する
        /// </summary>
        public override void CreateUIElement(BaseData baseData = null)
        {
            // PenData情報取得
            PenData penData = (baseData as PenData);
            // Falls back to the object's own data when no PenData is passed.
            if (penData == null)
            {
                penData = GetObjectData() as PenData;
            }

            // A new InkCanvas replaces whatever the control field held. The cast properties then
            // refer to it.
            control = new InkCanvas();

            // インク編集モードなし
            ink.EditingMode = InkCanvasEditingMode.None;

            // ペンの太さ
            penData.SetStylusTip();

            // 幅
            ink.Height = penData.ObjectRect.Height;
            ink.Width = penData.ObjectRect.Width;

            // ペンの設定
            ink.DefaultDrawingAttributes = penData.GetDrawingAttributes();
            ink.Strokes.Add(penData.Strokes);
            // With ClipToBounds false, strokes that reach past the ObjectRect size still show. The
            // transparent background leaves whatever lies beneath visible.
            ink.ClipToBounds = false;
            ink.Background = System.Windows.Media.Brushes.Transparent;

            // Placement uses Canvas attached properties, which take effect when the parent panel
            // is a Canvas. Order becomes the Z-index.
            Canvas.SetLeft(ink, penData.ObjectRect.Left);
            Canvas.SetTop(ink, penData.ObjectRect.Top);
            Panel.SetZIndex(ink, penData.Order);
        }

        /// <summary>
        /// 描画要素のデータを読込み、表示状態を変更する
        /// </summary>
        /// <param name="baseData">読込むBaseData情報</param>
        public override void UpdateControl(BaseData baseData)
        {
            // Input that is not PenData is ignored. The canvas stroke list is cleared and refilled
            // from the data, so strokes drawn on it earlier are dropped.
            PenData penData = (baseData as PenData);
            if (penData != null)
            {
                try
                {

                    ink.DefaultDrawingAttributes = penData.GetDrawingAttributes();
                    ink.Strokes.Clear();
                    ink.Strokes.Add(penData.Strokes);
                }
                catch
                {
                    // Any failure while applying is rethrown as SHPenException with
                    // Errors.Parameter. The original exception is not kept.
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }
            }
        }

        #endregion


        #region 他機能

        public string ReanalyzeText()
        {
            // Delegates to the PenObject's RealyzeText and returns its string unchanged.
            return penObject.RealyzeText();
        }


        /// <summary>
        /// ストロークの線を指定の色に変更する
        /// </summary>
        /// <param name="penData">変更するペンデータ</param>
        /// <param name="color">変更後の色</param>
        private void ChangeStrokeColor(ref PenData penData, System.Windows.Media.Color color)
        {
            penObject.GetData();
            foreach (var stroke in penData.Strokes)
            {
                // Changes each stroke's DrawingAttributes in place. The caller passes a cloned
                // stroke set, so the stored strokes keep their colour.
                stroke.DrawingAttributes.Color = color;
            }
        }

        private bool setStrokeData(StrokeData strokes)
        {
            // Decides whether the incoming strokes differ from the object's and, if so, replaces
            // them. Returns true on a change.
            bool bRet = false;
            System.Windows.Ink.StrokeCollection target = penObject.GetStrokes().Clone();
            // A different stroke count is a change by itself. With equal counts, each pair is
            // compared by colour, width and stylus point count, so a stroke whose points move
            // without changing count counts as equal.
            if (strokes.Count() != target.Count())
            {
                bRet = true;
            }
            else
            {
                int max = target.Count();
                if (strokes.Count() > max)
                {
                    max = strokes.Count();
                }
                for (int ii = 0; ii < max; ii++)
                {
                    if (!strokes[ii].DrawingAttributes.Color.Equals(target[ii].DrawingAttributes.Color))
                    {
                        bRet = true;
                        break;
                    }
                    if (strokes[ii].DrawingAttributes.Width != target[ii].DrawingAttributes.Width)
                    {
                        bRet = true;
                        break;
                    }
                    if (strokes[ii].StylusPoints.Count() != target[ii].StylusPoints.Count())
                    {
                        bRet = true;
                        break;
                    }
                }
            }
            if (bRet)
            {
                // The incoming collection is stored as given, not cloned.
                penObject.SetStrokes(strokes);
            }
            return bRet;
        }

        protected override bool setPropertyData(BaseData baseData, bool force = false)
        {
            // Copies each pen property that differs from the PenObject (type, line colour,
            // thickness, opacity, text, curve fitting) and reports whether any did.
            PenData penSet = (baseData as PenData);
            bool bRet = false;
            if (penSet != null)
            {
                if (penObject.PenType != penSet.PenType)
                {
                    penObject.PenType = penSet.PenType;
                    bRet = true;
                }
                if (!penObject.GetLineColor().Color.Equals(penSet.LineColor.Color))
                {
                    penObject.SetLineColor(penSet.LineColor);
                    bRet = true;
                }
                if (penObject.Thickness != penSet.Thickness)
                {
                    penObject.Thickness = penSet.Thickness;
                    bRet = true;
                }
                if (penObject.Opacity != penSet.Opacity)
                {
                    penObject.Opacity = penSet.Opacity;
                    bRet = true;
                }
                // Text is copied when it differs and the new value is not empty, so an empty new
                // Text keeps the old one. With force true it is copied regardless and counts as a
                // change.
                if ((penObject.Text != penSet.Text && !string.IsNullOrEmpty(penSet.Text))
                    | force)
                {
                    penObject.Text = penSet.Text;
                    bRet = true;
                }
                if (penObject.FitToCurve != penSet.FitToCurve)
                {
                    penObject.FitToCurve = penSet.FitToCurve;
                    bRet = true;
                }
            }
            // When anything changed, every stroke in penSet gets freshly built drawing attributes,
            // so the strokes follow the new pen settings.
            if (bRet)
            {
                foreach (var stroke in penSet.Strokes)
                {
                    stroke.DrawingAttributes = penSet.GetDrawingAttributes();
                }
            }
            return bRet;
        }

        private bool setPenData(PenData penData, bool force = false)
        {
            bool bRet = false;

            // ペンデータの設定
            bRet = setStrokeData(penData.Strokes);

            // プロパティの設定
            if (setPropertyData(penData, force))
            {
                // After a property change, the stylus tip is refreshed and the strokes, now
                // carrying the new attributes, are stored again. This replaces whatever
                // setStrokeData stored.
                penData.SetStylusTip();

                penObject.SetStrokes(penData.Strokes);

                bRet = true;
            }

            // 表示状態の更新
            if (bRet)
            {
                // Only on a change is the canvas redrawn and moved to the data's ObjectRect.
                UpdateControl(penData);
                Move(penData.ObjectRect,true);
            }

            return bRet;
        }

        /// <summary>
        /// Normalizes a pen snapshot to its stroke bounds. The strokes are converted by
        /// SHPenCanvas.ConvertPenStroke with the bounds' top-left, ObjectRect is offset by that
        /// amount and resized to the converted strokes' bounds; bounds starting at (30, 12) move
        /// ObjectRect by (30, 12). The passed object is changed and also returned.
        /// </summary>
        private PenData updatePenData(PenData penData)
        {
            // 分割する場合はストローク情報の座標変換を行い、
            // ObjectRectを変更する
            Point offset = new Point(penData.Strokes.GetBounds().Left, penData.Strokes.GetBounds().Top);
            penData.Strokes = new StrokeData(SHPenCanvas.ConvertPenStroke(penData.Strokes.Clone(), offset.X, offset.Y));
            penData.ObjectRect.Offset(offset.X, offset.Y);
            penData.ObjectRect.Size = penData.Strokes.GetBounds().Size;

            return penData;
        }

        #endregion
    }
}
