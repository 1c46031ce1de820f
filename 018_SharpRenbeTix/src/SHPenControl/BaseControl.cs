/*
 * Defines the abstract base for page objects that pair a BaseObject model with a WPF UIElement on
 * the page canvas. Move, rotate, rescale, reorder and property changes each compare against the
 * model, push an UndoData with old and new values to the page's undo manager, update the model,
 * and then adjust the element through a virtual *Control method. Undo and Redo read the stored old
 * or new value back and apply it through the same paths. Rotation lives in a cumulative
 * rotateMatrix used as the element's RenderTransform, so moving a rotated object first unwinds and
 * then re-applies it. Property snapshots are held in UndoStructureObject, which writes ImageData
 * to binary files under a temp folder.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sharp.RenbeTix.SHPenObject;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenUtility;
using System.IO;
using System.Windows.Threading;
using Sharp.RenbeTix.ElnoVo;
using System.Linq;

namespace Sharp.RenbeTix.SHPenControl
{
    abstract class BaseControl : IOperatable, IUndoable, IDrawable, IObjectControl
    {
        /// <summary>
        /// Snapshot of an object's data used as the old or new value of a Property undo record.
        /// </summary>
        [Serializable]
        public class UndoStructureObject
        {
            /// <summary>
            /// The "stacks_obj" subfolder of the temp folder, where image snapshots and their
            /// backups are written.
            /// </summary>
            private string directory;
            /// <summary>
            /// Path of the serialized ImageData snapshot; only the data setter assigns it.
            /// </summary>
            private string binaryFillePath;
            /// <summary>
            /// In-memory snapshot for data that is not ImageData.
            /// </summary>
            private BaseData _data;
            public ObjectId id { get; private set; }
            public object option { get; set; }
            public int size { get; set; }
            /// <summary>
            /// Reading returns null while id is null; otherwise it returns the in-memory snapshot,
            /// or, when none was kept, an object loaded from binaryFillePath.
            /// </summary>
            public BaseData data
            {
                get
                {
                    BaseData result = null;
                    if (id != null)
                    {
                        // Image snapshots never fill _data, so every read of an image snapshot
                        // deserializes a new object from disk.
                        if (_data == null)
                        {
                            result = (BaseData)CoreUtility.LoadFromBinaryFile(binaryFillePath);
                        }
                        else
                        {
                            result = _data;
                        }
                    }
                    return result;
                }

                set
                {
                    if (id != null)
                    {
                        // Setting is ignored while id is null; ImageData goes to disk, while
                        // anything else is kept as the given reference.
                        if (value is ImageData)
                        {
                            ImageData imageValue = value as ImageData;
                            if (imageValue.Image != null)
                            {
                                // Image and TrimedImage are backed up with the same prefix: the id
                                // value, then the snapshot's hash code, then "-".
                                imageValue.Image.BackupData(directory, id.Value.ToString() + value.GetHashCode().ToString() + "-");
                            }
                            if (imageValue.TrimedImage != null)
                            {
                                imageValue.TrimedImage.BackupData(directory, id.Value.ToString() + value.GetHashCode().ToString() + "-");
                            }
                            // The binary file name is the same prefix without "-"; for example, id
                            // value 12 and hash code 345 give file "12345" and backup prefix
                            // "12345-".
                            binaryFillePath = Path.Combine(directory, id.Value.ToString() + value.GetHashCode().ToString());
                            CoreUtility.SaveToBinaryFile(value, binaryFillePath);
                        }
                        else
                        {
                            _data = value;
                        }
                    }
                }
            }

            /// <summary>
            /// The id must be assigned before data, because the data setter does nothing when id is
            /// null; the snapshot folder is created if it is missing.
            /// </summary>
            public UndoStructureObject(ObjectId id, string tempDirectory, BaseData data, object option = null)
            {
                this.id = id;
                directory = Path.Combine(tempDirectory, "stacks_obj");
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                // Assigned only after id and directory, since the setter uses both.
                this.data = data;
                this.option = option;
            }
        }

        /// <summary>
        /// Model object for this control; almost every getter dereferences it, so a subclass must
        /// set it before use.
        /// </summary>
        protected BaseObject data;
        /// <summary>
        /// Element placed on the page canvas; ReleaseUIElement sets it to null.
        /// </summary>
        protected UIElement control;
        /// <summary>
        /// Cumulative rotation: each RotateControl call composes a further delta onto it, and
        /// AdjustControl resets it to identity.
        /// </summary>
        protected System.Windows.Media.Matrix rotateMatrix;
        /// <summary>
        /// These absolute values are recorded separately from the model, by the constructor,
        /// SetAbsolutes and the SetAbsolute* methods.
        /// </summary>
        protected Rect absoluteMove;
        protected double absoluteAngle;
        protected Dimension absoluteMag;
        /// <summary>
        /// Empty means that DrawingRect falls back to the model's current rectangle.
        /// </summary>
        private Rect _drawingRect = Rect.Empty;

        // 回転を打ち消した場合の正しい描画範囲
        protected Rect DrawingRect
        {
            get
            {
                // Move clears the stored rect, so after a move this getter follows the model rect
                // again.
                Rect result = _drawingRect;
                if (result.IsEmpty)
                {
                    result = data.GetObjectRect();
                }
                return result;
            }

            set
            {
                _drawingRect = value;
            }
        }

        // コンストラクタ
        public BaseControl(BaseData src = null)
        {
            this.rotateMatrix = new System.Windows.Media.Matrix();
            // Without a source, the absolute fields keep their default values.
            if (src != null)
            {
                absoluteMove = src.ObjectRect;
                absoluteAngle = src.Rotation;
                absoluteMag = src.Magnification;
            }
        }

        // 基本情報の取得
        public ObjectId GetObjectId()
        {
            return this.data.ID;
        }

        public ObjectTypes GetObjectType()
        {
            return this.data.ObjectType;
        }
        /// <summary>
        /// The base control is a single leaf: its count is one, it has no child map (null), and it
        /// adds only itself.
        /// </summary>
        public virtual int GetObjectCount()
        {
            return 1;
        }
        public virtual Dictionary<ObjectId, IObjectControl> GetChildren()
        {
            return null;
        }
        public virtual void GetAllObjects(ref Collection<IObjectControl> results) { results.Add(this); }

        /// <summary>
        /// Flattens the child tree into leaf controls: a child that has its own child map is
        /// replaced by its leaves, recursively, and container controls are left out. A leaf returns
        /// an empty collection.
        /// </summary>
        public virtual Collection<IObjectControl> GetAllChildrenWithoutParentControl()
        {
            var cPully = new Collection<IObjectControl>();
            var children = this.GetChildren();

            if (children != null)
            {
                foreach (IObjectControl _child in children.Values)
                {
                    if (_child.GetChildren() != null)
                    {
                        // Each concatenation builds a new collection holding the earlier results
                        // followed by the child's leaves.
                        cPully = new Collection<IObjectControl>((cPully.Concat(_child.GetAllChildrenWithoutParentControl()).ToList()));
                    }
                    else
                    {
                        cPully.Add(_child);
                    }
                }
            }

            return cPully;
        }

        /// <summary>
        /// isReference is passed straight to the model's GetData.
        /// </summary>
        public virtual ObjectValue GetObjectValue(bool isReference = true) { return new ObjectValue { ID = this.GetObjectId(), Data = this.GetObjectData(isReference) }; }

        // 各情報の取得
        public Rect GetObjectRect()
        {
            return this.data.GetObjectRect();
        }

        public Rect GetRect()
        {
            return this.data.GetObjectRect();
        }

        /// <summary>
        /// Returns the axis-aligned bounds of the model rect rotated about its centre. For example,
        /// a 100x50 rect at (0,0) turned 90 degrees about (50,25) has corners with x from 25 to 75
        /// and y from -25 to 75, which gives (25,-25,50,100).
        /// </summary>
        public Rect GetRotateRect()
        {
            Rect _result = this.data.GetObjectRect();
            // An angle of exactly zero returns the unrotated rect as it is.
            if (data.Rotation == 0)
                return _result;
            Point _rCenter = new Point(_result.X + (_result.Width / 2), _result.Y + (_result.Height / 2));
            System.Windows.Media.Matrix _rotateMatrix = new System.Windows.Media.Matrix();
            _rotateMatrix.RotateAt(data.Rotation, _rCenter.X, _rCenter.Y);
            Point lt = _rotateMatrix.Transform(_result.TopLeft);
            Point rt = _rotateMatrix.Transform(_result.TopRight);
            Point lb = _rotateMatrix.Transform(_result.BottomLeft);
            Point rb = _rotateMatrix.Transform(_result.BottomRight);
            double minLeft = Math.Min(Math.Min(lt.X, rt.X), Math.Min(lb.X, rb.X));
            double minTop = Math.Min(Math.Min(lt.Y, rt.Y), Math.Min(lb.Y, rb.Y));
            double maxLeft = Math.Max(Math.Max(lt.X, rt.X), Math.Max(lb.X, rb.X));
            double maxBottom = Math.Max(Math.Max(lt.Y, rt.Y), Math.Max(lb.Y, rb.Y));
            Rect rotatedResult = new Rect(new Point(minLeft, minTop), new Point(maxLeft, maxBottom));
            return rotatedResult;
        }

        public double GetRotation()
        {
            return this.data.Rotation;
        }

        public Dimension GetMagnification()
        {
            return this.data.Magnification;
        }

        public int GetOrder()
        {
            return this.data.Order;
        }

        public virtual BitmapSource GetMaskedDrawBitmap(double dpiX, double dpiY, double scale)
        { return null; }

        /// <summary>
        /// Always false in this class, and not virtual.
        /// </summary>
        public bool IsSelected()
        {
            return false;
        }

        public bool IsHighlighted()
        {
            return false;
        }

        // 各情報の設定
        public virtual void SetObjectData(BaseData setData, bool force = false)
        {
            BaseData oldData = data.GetData(true);
            UndoStructureObject undoStructure = new UndoStructureObject(GetObjectId(), data.GetTempFolderPath(), oldData);
            if (setPropertyData(setData))
            {
                this.UpdateControl(setData);
                UndoStructureObject undoSructure = new UndoStructureObject(GetObjectId(), data.GetTempFolderPath(), setData);
                PushUndo(OperationTypes.Operation.Property, undoStructure, undoSructure, MonitorManager.GetObjectByte(setData));
            }
        }

        public BaseData GetObjectData(bool isReference = true)
        {
            return data.GetData(isReference);
        }

        public virtual int GetObjectByte()
        {
            return MonitorManager.GetObjectByte(GetObjectData());
        }

        public virtual void SetHighlight(bool highlight) { }

        public void SetGroupId(string groupId)
        {
            this.data.GroupId = groupId;
        }

        /// <summary>
        /// These setters only record a value; they change neither the model nor the element.
        /// </summary>
        public virtual void SetAbsoluteMove(Rect value) { this.absoluteMove = value; }

        public virtual void SetAbsoluteRotate(double value) { this.absoluteAngle = value; }

        public virtual void SetAbsoluteRescale(Dimension value) { this.absoluteMag = value; }

        public Rect GetAbsoluteMove() { return this.absoluteMove; }

        public double GetAbsoluteRotate() { return this.absoluteAngle; }

        public Dimension GetAbsoluteRescale() { return this.absoluteMag; }

        public virtual void SetChild(IObjectControl control, bool isAttached = true) { }

        // IObjectControl実装クラスから子コントロールを削除する場合は、必ず実装する。
        public virtual void RemoveChild(IObjectControl control) { }

        public virtual void SetChildAbsolutes(IObjectControl control) { }

        /// <summary>
        /// Delegates to the model.
        /// </summary>
        public virtual void RemoveAttachments() { this.data.RemoveAttachments(); }

        // コントロールの生成
        protected bool createControl(BaseData baseData)
        {
            bool result = false;
            try
            {
                this.DrawingRect = baseData.ObjectRect;
                Dispatcher dispatcher = PageCanvasUtility.GetDispatcher();
                if (dispatcher.CheckAccess())
                {
                    CreateUIElement(baseData);
                }
                else
                {
                    dispatcher.Invoke(new Action(() => CreateUIElement(baseData)));
                }
                result = true;
            }
            catch (Exception ex)
            {
                throw SHPenException.Get(ex);
            }
            return result;
        }

        public abstract BitmapSource GetMonochromeDrawBitmap(double dpiX, double dpiY, double scale, bool captureFillImage);

        /// <summary>
        /// Only drops the reference; the element is not removed from any parent here.
        /// </summary>
        public virtual void ReleaseUIElement()
        {
            control = null;
        }

        // 制御情報アップデート
        public void StartOperation() { }

        public void EndOperation() { }

        // 各種情報変更メソッド

        public virtual bool Move(Rect rect, bool force = true)
        {
            bool result = false;

            Rect beforeRect = this.data.GetObjectRect();
            if ((beforeRect.X != rect.X || beforeRect.Y != rect.Y || beforeRect.Width != rect.Width || beforeRect.Height != rect.Height) || force)
            {
                PushUndo(OperationTypes.Operation.Move, beforeRect, rect, MonitorManager.GetObjectByte(rect));

                // Unwinding uses DrawingRect before it is cleared, which is the centre that the
                // current rotation was built on.
                if (this.data.Rotation != 0)
                    RotateControl(-GetRotation(), DrawingRect);

                this.data.SetObjectRect(rect);
                this.DrawingRect = Rect.Empty;

                MoveControl(rect);

                if (this.data.Rotation != 0)
                    RotateControl(GetRotation(), rect);

                result = true;

                SetAbsoluteMove(rect);
            }
            return result;
        }

        /// <summary>
        /// Sets only the canvas Left and Top; the width and height of the element are not changed
        /// here.
        /// </summary>
        public virtual void MoveControl(Rect rect)
        {
            Canvas.SetLeft(control, rect.Left);
            Canvas.SetTop(control, rect.Top);
        }

        /// <summary>
        /// The angle is absolute and the comparison is exact. Only the difference is composed into
        /// the matrix; for example, going from 30 to 45 adds a 15-degree turn about the DrawingRect
        /// centre.
        /// </summary>
        public bool Rotate(double angle)
        {
            bool result = false;

            if (data.Rotation != angle)
            {
                double delta = angle - data.Rotation;
                PushUndo(OperationTypes.Operation.Rotate, data.Rotation, angle, MonitorManager.GetObjectByte(angle));

                data.Rotation = angle;
                RotateControl(delta, DrawingRect);

                result = true;

                SetAbsoluteRotate(angle);
            }
            return result;
        }

        /// <summary>
        /// The centre is half the rect's width and height in the element's own coordinates, not
        /// canvas coordinates; a 200x100 rect gives a centre of (100,50).
        /// </summary>
        public virtual void RotateControl(double angle, Rect rect)
        {
            double centerWidth = rect.Width / 2;
            double centerHeight = rect.Height / 2;
            RotateControl(angle, new Point(centerWidth, centerHeight));
        }

        /// <summary>
        /// Composes onto rotateMatrix and assigns a new transform, so control must not be null.
        /// </summary>
        public void RotateControl(double angle, Point center)
        {
            rotateMatrix.RotateAt(angle, center.X, center.Y);
            control.RenderTransform = new MatrixTransform(rotateMatrix);
        }

        /// <summary>
        /// Acts when either component differs. The control receives the ratio of new to old rather
        /// than the absolute value; for example, (2,1) to (3,1) passes (1.5,1) to RescaleControl.
        /// </summary>
        public virtual bool Rescale(Dimension mag, bool force = false)
        {
            bool result = false;

            if (data.Magnification.X != mag.X || data.Magnification.Y != mag.Y)
            {
                Dimension delta = new Dimension(mag.X / data.Magnification.X, mag.Y / data.Magnification.Y);
                PushUndo(OperationTypes.Operation.Rescale, data.Magnification, mag, MonitorManager.GetObjectByte(mag));

                data.Magnification = mag;
                RescaleControl(delta);

                result = true;

                SetAbsoluteRescale(mag);
            }

            return result;
        }

        /// <summary>
        /// Does nothing in this class, so only the model changes unless a subclass overrides it.
        /// </summary>
        public virtual void RescaleControl(Dimension mag) { }

        /// <summary>
        /// Rebuilds the transform from the model: the matrix returns to identity and the full
        /// rotation is applied once about the DrawingRect centre, discarding the accumulated
        /// deltas.
        /// </summary>
        public virtual void AdjustControl()
        {
            rotateMatrix = new System.Windows.Media.Matrix();
            RotateControl(GetRotation(), this.DrawingRect);
        }

        /// <summary>
        /// Pushes an undo record, stores the new order and then moves the element's z-index to
        /// match.
        /// </summary>
        public bool Reordering(int position)
        {
            bool result = false;
            if (data.Order != position)
            {
                PushUndo(OperationTypes.Operation.Reordering, data.Order, position, MonitorManager.GetObjectByte(position));

                data.Order = position;
                ReorderingControl(position);

                result = true;
            }
            return result;
        }

        /// <summary>
        /// Does nothing when there is no element; otherwise SetZIndex runs on the dispatcher's
        /// thread.
        /// </summary>
        public void ReorderingControl(int position)
        {
            if (control != null)
            {

                Dispatcher dispatcher = PageCanvasUtility.GetDispatcher();
                if (dispatcher.CheckAccess())
                {
                    Canvas.SetZIndex(control, position);
                }
                else
                {
                    dispatcher.Invoke(new Action(() => Canvas.SetZIndex(control, position)));
                }
            }
        }

        /// <summary>
        /// Raises scaleX or scaleY so that the scaled size does not fall below the minimum. The
        /// current size is rect size times |scale / magnification|. For example, width 100,
        /// magnification 2 and scaleX 0.2 give 10; with minWidth 20, scaleX becomes 20/100*2 = 0.4,
        /// and 100*0.4/2 gives 20. A clamped value is always positive, even when the input scale
        /// was negative.
        /// </summary>
        public virtual void CheckScaleValue(Rect rect, double minWidth, double minHeight, double minFontSize, ref double scaleX, ref double scaleY)
        {
            double currentWidth = rect.Width * Math.Abs(scaleX / this.data.Magnification.X);
            double currentHeight = rect.Height * Math.Abs(scaleY / this.data.Magnification.Y);

            if (currentWidth < minWidth)
            {
                scaleX = minWidth / rect.Width * this.data.Magnification.X;
            }

            if (currentHeight < minHeight)
            {
                scaleY = minHeight / rect.Height * this.data.Magnification.Y;
            }
        }

        public BitmapSource GetDrawBitmap(double dpiX, double dpiY, double scale = 1)
        {
            return _GetDrawBitmap(dpiX, dpiY, scale);
        }

        /// <summary>
        /// Uses the DotsPerInch values at a scale of 1.
        /// </summary>
        public BitmapSource GetDrawBitmap()
        {
            double dpiX = DotsPerInch.X;
            double dpiY = DotsPerInch.Y;

            return _GetDrawBitmap(dpiX, dpiY, 1);
        }

        /// <summary>
        /// Renders the element unrotated into a bitmap sized to the model rect times scale, rounded
        /// up; for example, 100.2x50 at scale 2 gives 201x100 pixels. The RenderTransform is
        /// swapped for an identity and restored to rotateMatrix afterwards, with UpdateLayout after
        /// each swap. Because it touches the element, it must run on the element's dispatcher
        /// thread.
        /// </summary>
        public BitmapSource _GetDrawBitmap(double dpiX, double dpiY, double scale)
        {
            double height = Math.Ceiling(data.GetObjectRect().Height * scale);
            double width = Math.Ceiling(data.GetObjectRect().Width * scale);
            double controlHeight = Math.Ceiling(control.RenderSize.Height * scale);
            double controlWidth = Math.Ceiling(control.RenderSize.Width * scale);

            System.Windows.Media.Matrix drawMatrix = new System.Windows.Media.Matrix();
            drawMatrix.RotateAt(0, controlWidth / 2, controlHeight / 2);
            control.RenderTransform = new MatrixTransform(drawMatrix);
            control.UpdateLayout();

            RenderTargetBitmap drawBitmap = new RenderTargetBitmap((int)width, (int)height, dpiX, dpiY, PixelFormats.Pbgra32);
            VisualBrush visualBrush = new VisualBrush(control);
            DrawingVisual visual = new DrawingVisual();
            DrawingContext drawCon = visual.RenderOpen();

            using (drawCon)
            {
                // The VisualBrush stretches the element's visual to fill this rectangle, so an
                // element whose render size differs from the model rect is scaled to fit.
                drawCon.DrawRectangle(visualBrush, null, new Rect(new Point(0, 0), new Point(width, height)));
            }

            drawBitmap.Render(visual);
            // The frozen bitmap can be used from other threads.
            drawBitmap.Freeze();

            // Restores the rotated transform that was replaced for the capture.
            this.control.RenderTransform = new MatrixTransform(rotateMatrix);
            this.control.UpdateLayout();

            return drawBitmap;
        }

        /// <summary>
        /// Captures at the given DPI and scale 1, then puts the result over a white background.
        /// </summary>
        public BitmapSource GetDrawBitmapWithBGWhite(double dpiX, double dpiY)
        {
            return ImageUtility.GetWhiteBackgroundBitmapSource(GetDrawBitmap(dpiX, dpiY), dpiX, dpiY);
        }

        public UIElement GetUIElement()
        {
            return this.control;
        }

        // UNDO/REDO実装メソッド
        public void Undo(UndoData ud)
        {
            if (ud != null && ud.Target is ObjectId)
            {
                switch (ud.Type)
                {
                    case OperationTypes.Operation.Create:
                        UndoCreate(ud);
                        break;
                    case OperationTypes.Operation.Move:
                        {
                            Rect rect = (Rect)ud.OldParam;
                            Move(rect, true);
                        }
                        break;
                    case OperationTypes.Operation.Rotate:
                        {
                            double rotation = (double)ud.OldParam;
                            Rotate(rotation);
                        }
                        break;
                    case OperationTypes.Operation.Rescale:
                        {
                            Dimension mag = (Dimension)ud.OldParam;
                            Rescale(mag);
                        }
                        break;
                    case OperationTypes.Operation.Reordering:
                        {
                            int position = (int)ud.OldParam;
                            this.data.Order = position;
                            ReorderingControl(position);
                        }
                        break;
                    case OperationTypes.Operation.Property:
                        UndoProperty(ud);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Mirrors Undo with NewParam, and has the same handling of pushes for each operation type.
        /// </summary>
        public void Redo(UndoData ud)
        {
            if (ud != null && ud.Target is ObjectId)
            {
                switch (ud.Type)
                {
                    case OperationTypes.Operation.Create:
                        RedoCreate(ud);
                        break;
                    case OperationTypes.Operation.Move:
                        {
                            Rect rect = (Rect)ud.NewParam;
                            Move(rect, true);
                        }
                        break;
                    case OperationTypes.Operation.Rotate:
                        {
                            double rotation = (double)ud.NewParam;
                            Rotate(rotation);
                        }
                        break;
                    case OperationTypes.Operation.Rescale:
                        {
                            Dimension mag = (Dimension)ud.NewParam;
                            Rescale(mag);
                        }
                        break;
                    case OperationTypes.Operation.Reordering:
                        {
                            int position = (int)ud.NewParam;
                            this.data.Order = position;
                            ReorderingControl(position);
                        }
                        break;
                    case OperationTypes.Operation.Property:
                        RedoProperty(ud);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Create replay is empty in this class.
        /// </summary>
        public virtual void UndoCreate(UndoData ud) { }

        public virtual void RedoCreate(UndoData ud) { }

        /// <summary>
        /// OldParam must be an UndoStructureObject, or dereferencing its data throws. An image
        /// snapshot is reloaded from disk here. The control is refreshed only when setPropertyData
        /// reports a change, and no undo record is pushed.
        /// </summary>
        public virtual void UndoProperty(UndoData ud)
        {
            BaseData baseData = (ud.OldParam as UndoStructureObject).data;
            if (baseData != null)
            {
                if (setPropertyData(baseData))
                    this.UpdateControl(baseData);
            }
        }


        /// <summary>
        /// Same as UndoProperty, applied to NewParam.
        /// </summary>
        public virtual void RedoProperty(UndoData ud)
        {
            BaseData baseData = (ud.NewParam as UndoStructureObject).data;
            if (baseData != null)
            {
                if (setPropertyData(baseData))
                    this.UpdateControl(baseData);
            }
        }

        /// <summary>
        /// CreateUIElement builds the element. setPropertyData applies data to the model and
        /// returns whether anything changed. UpdateControl refreshes the element from the given
        /// data.
        /// </summary>
        public abstract void CreateUIElement(BaseData baseData = null);

        protected abstract bool setPropertyData(BaseData baseData, bool force = false);

        public abstract void UpdateControl(BaseData baseData);

        // ローカル
        protected void PushUndo(OperationTypes.Operation type, object oldParam, object newParam, int RequiredByte)
        {
            UndoData ud = new UndoData(this.data.ID.ParentId.ParentId, this.data.ID, type, oldParam, newParam, RequiredByte);
            UndoManager.Page().PushOperation(ud);
        }

        /// <summary>
        /// Copies the model's current rect, rotation and magnification into the absolute fields.
        /// </summary>
        protected void SetAbsolutes()
        {
            this.absoluteMove = GetObjectRect();
            this.absoluteAngle = GetRotation();
            this.absoluteMag = GetMagnification();
        }
    }
}
