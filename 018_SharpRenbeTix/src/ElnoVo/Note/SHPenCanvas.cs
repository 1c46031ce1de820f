/*
 * Shows one note page inside a WPF canvas and carries out every edit made to it. OpenPage loads
 * the page and makes its PageCanvas the only child. Editing calls then map display coordinates
 * into page coordinates, wrap their changes in an UndoManager page operation that is cancelled
 * when an exception escapes, and rethrow errors through SHPenException.Get. New objects are built
 * as data records (pen, text, figure, line, image, group) and passed to one CreateObject helper,
 * which enforces the object limit and queues a debounced preview refresh. Hit tests run WPF visual
 * hit tests on the edit layer, collect candidates in shared lists through callbacks, then check
 * pen objects against their actual strokes. A null page id puts the canvas into a dummy mode in
 * which most calls return null, -1 or nothing until ClosePage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sharp.RenbeTix.SHPenControl;
using System.Xml.Linq;
using System.IO;
using System.Windows.Threading;
using Sharp.RenbeTix.SHPenData;
using Types = Sharp.RenbeTix.SHPenData.Types;
using System.Threading;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;
using Size = System.Windows.Size;
using Mouse = System.Windows.Input.Mouse;
using MessageBox = System.Windows.MessageBox;

using Sharp.RenbeTix.SHPenUtility;
using Sharp.RenbeTix.SHPenDataAccess;
using BrownRecognitionAPI;
using Page = Sharp.RenbeTix.SHPenControl.Page;
using System.Windows.Media.Effects;
using PointMB = System.Windows.Point;

namespace Sharp.RenbeTix.ElnoVo.Note
{
    /// <summary>
    /// ページの表示・編集を行うためのキャンバス
    /// </summary>
    public class SHPenCanvas : Canvas
    {
        internal delegate void PageUpdatedCallback(Point? offset);

        private Page page; //ページ
        private Canvas editCanvas; //編集キャンバス
        private PageCanvas pageCanvas; //ページキャンバス
        private Image viewModeImage = new Image(); //ビューモードの画像
        /// <summary>
        /// Number of object creations whose queued preview refresh has not run yet. CreateObject
        /// increments it and each queued callback decrements it, so only the last callback of a
        /// quick burst refreshes the preview.
        /// </summary>
        private int UpdateCount;
        /// <summary>
        /// Raised by SHPenCanvasUpdated after a page opens and after each PageUpdated notification
        /// for the open page; the event args passed are null.
        /// </summary>
        public EventHandler<EventArgs> OnSHPenCanvasUpdated;

        /// <summary>
        /// Static, so ChangeViewMode calls on every SHPenCanvas instance are serialized against
        /// each other, not just calls on one canvas; with a count of one it acts as a mutex that
        /// any thread may release.
        /// </summary>
        private static Semaphore semaphore = new Semaphore(1, 1);
        /// <summary>
        /// Set when OpenPage receives a null id. While it is set most public members return null,
        /// -1, false or an empty value without touching page, which is null in that state.
        /// </summary>
        private bool _isDummyMode = false;
        public bool IsDummyMode { get { return _isDummyMode; } private set { _isDummyMode = value; } }
        /// <summary>
        /// True from a successful OpenPage until ClosePage; OpenPage ignores further calls while it
        /// is set.
        /// </summary>
        public bool IsOpenedPage { set; get; }

        /// <summary>
        /// ヒットテストの種別
        /// </summary>
        private enum HitTestType
        {
            None = 0,
            Point,
            Rect,
            Lasso
        }

        /// <summary>
        /// Set only while a VisualTreeHelper.HitTest call runs, so HitTestResult knows whether the
        /// test is a point, rectangle or lasso. It is reset to None right after, and None makes any
        /// later callback stop the walk.
        /// </summary>
        private HitTestType hitTestType = HitTestType.None;

        /// <summary>
        /// オブジェクトのヒットテストで作る一時リスト
        /// </summary>
        private OperationObjects hitObjectList = new OperationObjects();

        /// <summary>
        /// Filled by EraseHitTestResult with one InkCanvas per pen object that an eraser stroke's
        /// bounds touch; cleared before each eraser stroke is tested.
        /// </summary>
        private Dictionary<ObjectId, UIElement> hitEraseList = new Dictionary<ObjectId, UIElement>();

        /// <summary>
        /// Offset of the page canvas inside this canvas as last set by ScrollPage. It is reapplied
        /// when edit mode returns and used to place the page image in GetCanvasPreviewSub.
        /// </summary>
        private Point pagePosition = new Point(0, 0);

        /// <summary>
        /// Display magnification. GetPageCanvasRect divides sizes by it to get page sizes, so it
        /// has to stay positive, which SetScale enforces.
        /// </summary>
        private double scale = 1;

        // For highlight page's rear object.
        private SolidColorBrush backgroundColor = new SolidColorBrush(Color.FromArgb(0x01, 0x00, 0x00, 0x00));

        /// <summary>
        /// Hit diameter, in display units, that EraseStrokeComplete uses to find pen objects around
        /// the tapped point.
        /// </summary>
        private double hitObjectDiameter = 60; //当り判定の基幹

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="size">サイズ</param>
        public SHPenCanvas(Size size)
        {
            try
            {
                Visibility = Visibility.Visible;
                Width = size.Width;
                Height = size.Height;
                // A brush with alpha 1 instead of no brush keeps the whole canvas area
                // hit-testable in WPF, so input reaches it even where nothing is drawn, while it
                // still looks transparent.
                Background = backgroundColor;
                StylusPlugIns.Clear();
            }
            catch (Exception e)
            {
                // Every failure is rewrapped through SHPenException.Get, the pattern nearly all
                // members here follow.
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// 表示倍率を取得する
        /// </summary>
        /// <returns>表示倍率(ダミーモードの時は-1)</returns>
        public double GetScale()
        {
            // -1 stands for dummy mode, where there is no page and so no real scale.
            if (IsDummyMode) return -1;
            return scale;
        }

        /// <summary>
        /// ページを開く
        /// </summary>
        /// <param name="pageId">開くページID</param>
        /// <exception cref="SHPenException">既にページが開かれている時にthrows
        ///                                  引数にnullが指定された時にthrows</exception>
        public void OpenPage(PageId pageId)
        {
            try
            {
                // Lets pending rendering work up to DataBind priority finish before a page is
                // attached.
                ThreadUtility.FlushWindowsRendering(DispatcherPriority.DataBind);
                // A canvas already in dummy mode has to be closed before it can open anything,
                // whether a real page or null.
                if (IsDummyMode) throw new SHPenException(SHPenException.Errors.Parameter);

                // A null id loads no page; it switches the canvas into dummy mode, which only
                // ClosePage leaves.
                if (pageId == null)
                {
                    IsDummyMode = true;
                    return;
                }
                // A second OpenPage on an already open canvas is ignored and does not replace the
                // page.
                if (!IsOpenedPage)
                {
                    IsOpenedPage = true;
                    // Finds the page through its parent note id and opens it before its UI element
                    // is fetched.
                    page = NoteManager.GetInstance().GetNote(pageId.ParentId).GetPage(pageId);
                    page.OpenPage(true);

                    pageCanvas = page.GetUIElement() as PageCanvas;
                    // The page canvas starts at the origin; ScrollPage moves it later.
                    InkCanvas.SetLeft(pageCanvas, 0);
                    InkCanvas.SetTop(pageCanvas, 0);
                    // The edit layer is the visual root that every hit test and eraser pass in
                    // this class runs against.
                    editCanvas = pageCanvas.EditLayer;

                    // バックグラウンドイメージで画面が真っ白になる問題が発生したため、SHPenCanvasでも実装
                    // 描画の順序が変わらないようにクリアし、子要素を更新
                    Children.Clear();
                    // A WPF element can have only one parent. If another SHPenCanvas still shows
                    // this page canvas, it is switched to view mode, which clears its children and
                    // frees the element before the Add below.
                    if (pageCanvas.Parent is SHPenCanvas)
                    {
                        (pageCanvas.Parent as SHPenCanvas).ChangeViewMode(true);
                    }
                    Children.Add(pageCanvas);
                    // Subscribed once the canvas is in place; ClosePage removes this handler
                    // before it tears anything down.
                    page.PageUpdated += OnObjectCanvavsUpdated;
                    // Tells listeners that the canvas now shows a page.
                    SHPenCanvasUpdated();
                }
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// ページを閉じる
        /// </summary>
        /// <exception cref="SHPenException">現在ページが開かれていない時にthrows</exception>
        public void ClosePage(bool createThumbnail = true)
        {
            // Closing a dummy canvas only clears the flag, because there is no page to close.
            if (IsDummyMode)
            {
                IsDummyMode = false;
                return;
            }
            if (IsOpenedPage)
            {
                // The handler is detached first so no update arrives while page and pageCanvas are
                // being set to null.
                page.PageUpdated -= OnObjectCanvavsUpdated;
                Children.Clear();
                editCanvas = null;
                pageCanvas = null;
                // createThumbnail is passed on to the page's own close.
                page.ClosePage(createThumbnail);
                page = null;
                // Drops hit results that refer to the closed page.
                hitObjectList.Clear();
                IsOpenedPage = false;
            }
        }

        #region CreateObject

        /// <summary>
        /// テキストオブジェクトを追加する
        /// </summary>
        /// <param name="text">テキスト情報</param>
        /// <param name="rect">オブジェクト領域</param>
        /// <exception cref="SHPenException">編集中にthrows
        ///                                  引数にnullが指定された時にthrows</exception>
        /// <returns>オブジェクトID</returns>
        public ObjectId CreateTextObject(TextInfoData text, Rect rect)
        {
            try
            {
                if (IsDummyMode) return null;
                if (text == null) throw new SHPenException(SHPenException.Errors.Parameter);
                // Marks the eraser preview as stale before the page changes; most mutating members
                // start with this call.
                UpdateEraser();
                // Opens an undo operation on the page's parent note. EndOperation below commits it
                // and the catch cancels it, so the new text is undone as one step.
                UndoManager.Page().StartOperation(GetPageId().ParentId, false);
                // The rect arrives in display coordinates and is mapped to page coordinates: at
                // scale 2 a 200x40 rect becomes 100x20 at the translated top-left.
                rect = GetPageCanvasRect(rect);
                // An order of -1 makes CreateTextObjectSub take the next free order, which places
                // the text on top.
                ObjectId ret = CreateTextObjectSub(text, rect, -1);
                UndoManager.Page().EndOperation();
                return ret;
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// ペンオブジェクトをテキストオブジェクトに変換して追加する
        /// </summary>
        /// <param name="strokes">ストローク情報</param>
        /// <param name="text">テキスト情報</param>
        /// <param name="rect">オブジェクト領域</param>
        /// <exception cref="SHPenException">編集中にthrows
        ///                                  引数にnullが指定された時にthrows</exception>
        /// <returns>オブジェクトID</returns>
        public ObjectId ConvertTextObject(ObjectId penId, TextInfoData text, Rect rect)
        {
            try
            {
                if (IsDummyMode) return null;
                // Only pen objects can be converted.
                if (penId.ObjectType != Types.ObjectTypes.Pen) throw new SHPenException(SHPenException.Errors.Parameter);
                // The text comes from the pen's recognized text and overwrites any text the caller
                // supplied.
                text.Text = (page.GetObjectControl(penId).GetObjectData(true) as PenData).Text;
                // A pen with no recognized text fails with UnRecognition before any undo operation
                // starts.
                if (text.Text == null || text.Text.Length <= 0) throw new SHPenException(SHPenException.Errors.UnRecognition);
                UpdateEraser();
                UndoManager.Page().StartOperation(GetPageId().ParentId, false);
                // The text object takes the pen's order, so it lands at the same stacking
                // position. The rect is passed through as given, without the display-to-page
                // mapping that CreateTextObject applies.
                ObjectId ret = CreateTextObjectSub(text, rect, page.GetObjectControl(penId).GetObjectData(true).Order);
                // The pen is removed only after the text exists, inside the same undo operation,
                // so one undo restores the pen and removes the text together.
                page.DeleteObject(penId);
                page.UpdatePreview();
                UndoManager.Page().EndOperation();
                return ret;
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// ペンオブジェクトをテキストオブジェクトに変換して追加する
        /// </summary>
        /// <param name="strokes">ストローク情報</param>
        /// <param name="text">テキスト情報</param>
        /// <param name="rect">オブジェクト領域</param>
        /// <exception cref="SHPenException">編集中にthrows
        ///                                  引数にnullが指定された時にthrows</exception>
        /// <returns>オブジェクトID</returns>
        public Collection<ObjectId> ConvertTextObjects(Dictionary<ObjectId, TextConvertInfo> data)
        {
            try
            {
                // All conversions share one undo operation. A single unrecognized pen throws and
                // the catch cancels the whole batch, including the conversions already made.
                if (IsDummyMode) return null;
                UpdateEraser();
                Collection<ObjectId> ret = new Collection<ObjectId>();
                UndoManager.Page().StartOperation(GetPageId().ParentId, false);
                foreach (ObjectId penId in data.Keys)
                {
                    // Keys that are not pen ids are skipped without error.
                    if (penId.ObjectType != Types.ObjectTypes.Pen) continue;
                    // Maps each control found for this id to its parent control: null for a
                    // top-level pen, the containing group otherwise.
                    Dictionary<IObjectControl, IObjectControl> items = page.GetObjectControlInAllObject(penId);
                    foreach (var item in items.Keys)
                    {
                        // The caller's TextProperty.Text is overwritten with the pen's recognized
                        // text.
                        data[penId].TextProperty.Text = (item.GetObjectData(true) as PenData).Text;
                        if ((data[penId].TextProperty.Text != null) && (data[penId].TextProperty.Text.Length > 0))
                        {
                            IObjectControl parent = items[item];
                            // For a pen inside a group, the caller's rect is replaced by the pen
                            // control's own rect.
                            if (parent != null) data[penId].ObjectRect = item.GetObjectRect();
                            // The new text keeps the pen's order.
                            ObjectId textId = CreateTextObjectSub(data[penId].TextProperty, data[penId].ObjectRect, item.GetObjectData(true).Order);
                            if (parent != null)
                            {
                                ObjectId parentId = parent.GetObjectId();
                                // Moves the new text into the pen's group and removes the pen from
                                // that group, so the group's member count stays the same.
                                page.MoveCanvasToControl(page.GetObjectControl(textId), parentId);
                                page.DeleteObjectFromControl(item, parentId);
                            }
                            else
                            {
                                // A top-level pen is deleted from the page itself.
                                page.DeleteObject(penId, false);
                            }
                            ret.Add(textId);
                        }
                        else
                        {
                            throw new SHPenException(SHPenException.Errors.UnRecognition);
                        }
                    }
                }
                // One preview refresh once every pen has been converted.
                page.UpdatePreview();
                UndoManager.Page().EndOperation();
                return ret;
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// 指定IDのペンオブジェクトに含まれる テキスト文字列を取得
        /// </summary>
        /// <param name="id">指定する ペンオブジェクト Id</param>
        /// <returns>取得できたテキスト文字列 を返却 未取得の場合は null</returns>
        public string GetRecognizedText(ObjectId id)
        {
            try
            {
                if (IsDummyMode)
                {
                    return null;
                }
                // Null ids and non-pen ids fall through to the Parameter exception below.
                if (id != null && id.ObjectType == Types.ObjectTypes.Pen)
                {
                    // Only the first control found is read. An id with no control returns null
                    // instead of throwing.
                    Dictionary<IObjectControl, IObjectControl> items = page.GetObjectControlInAllObject(id);
                    if (items != null && items.Count > 0)
                    {
                        var findItem = items.Keys.First() as PenControl;
                        var penData = findItem.GetObjectData(true) as PenData;
                        return penData.Text;
                    }
                    return null; // 未取得
                }
                throw new SHPenException(SHPenException.Errors.Parameter);
            }
            catch (Exception ex)
            {
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// 指定IDのペンオブジェクトに テキスト文字列を設定
        /// </summary>
        /// <param name="id">指定する ペンオブジェクト Id</param>
        /// <param name="text">設定するテキスト文字列</param>
        public void SetRecognizedText(ObjectId id, String text)
        {
            try
            {
                if (IsDummyMode) return ;
                if (id != null && id.ObjectType == Types.ObjectTypes.Pen)
                {
                    // The undo operation is opened and closed even when no control is found for
                    // the id.
                    UndoManager.Page().StartOperation(GetPageId().ParentId, true);
                    Dictionary<IObjectControl, IObjectControl> items = page.GetObjectControlInAllObject(id);
                    if ((items != null) && (items.Count > 0))
                    {
                        var findItem = items.Keys.First() as PenControl;
                        var penData = findItem.GetObjectData(true) as PenData;
                        // The text is changed on the data object and written back through
                        // SetObjectData, so the control and the stored data agree.
                        penData.Text = text;
                        findItem.SetObjectData(penData, true);
                    }
                    UndoManager.Page().EndOperation();
                }
                else
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }
            }
            catch (Exception ex)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// 指定したストローク情報から図形オブジェクトを作成する
        /// </summary>
        /// <param name="strokes">図形オブジェクトの元になるストローク情報</param>
        /// <returns>作成したオブジェクトのID</returns>
        private ObjectId CreateShape(DrawingStrokeCollection strokes)
        {
            try
            {
                if (strokes == null) throw new SHPenException(SHPenException.Errors.Parameter);
                // Pen data is built here only so its strokes, color and thickness can be read; the
                // recognizer gets the strokes in the coordinates the caller passed.
                PenData penData = CreatePenData(strokes);
                // Null means the recognizer found no shape; the caller then falls back to plain
                // pen objects.
                BrownShape shape = FigureRecognition.RecognizeFigure(penData.Strokes);
                if (shape == null) return null;
                // A shape with a NaN vertex anywhere is treated as unrecognized.
                foreach (Point p in shape.ShapePoints)
                {
                    if (Double.IsNaN(p.X) || Double.IsNaN(p.Y))
                    {
                        return null;
                    }
                }
                // Closed shapes keep the hand-drawn strokes inside a figure object, a line is
                // rebuilt as a straight line object, and anything else returns null.
                switch (shape.ShapeType)
                {
                    case BrownRecognitionCommon.ShapeType.Table:
                    case BrownRecognitionCommon.ShapeType.Triangle:
                    case BrownRecognitionCommon.ShapeType.Circle:
                    case BrownRecognitionCommon.ShapeType.Ellipse:
                    case BrownRecognitionCommon.ShapeType.Rectangle:
                    case BrownRecognitionCommon.ShapeType.Square:
                    case BrownRecognitionCommon.ShapeType.Star:
                    case BrownRecognitionCommon.ShapeType.Diamond:
                    case BrownRecognitionCommon.ShapeType.Parallelogram:
                    case BrownRecognitionCommon.ShapeType.Pentagon:
                    case BrownRecognitionCommon.ShapeType.Hexagon:
                        return CreateFigurePenObject(strokes);
                    case BrownRecognitionCommon.ShapeType.Line:
                        // Flat ends and a solid middle give a plain line with no end decorations,
                        // drawn in the pen's color and thickness.
                        DecoratedLine line = new DecoratedLine();
                        line.Stroke = new SolidColorBrush(penData.LineColor.Color);
                        line.Fill = new SolidColorBrush(penData.LineColor.Color);
                        line.LineThickness = penData.Thickness;
                        line.SetStyleStart(Types.PointStyleTypes.Flat);
                        line.SetStyleMiddle(Types.StyleMiddle.Solid);
                        line.SetStyleEnd(Types.PointStyleTypes.Flat);
                        // The straight line runs from the first point of the first stroke to the
                        // last point of the last stroke: strokes (10,10)->(50,12) and
                        // (50,12)->(90,15) become (10,10)-(90,15).
                        line.X1 = penData.Strokes.First().StylusPoints.First().X;
                        line.Y1 = penData.Strokes.First().StylusPoints.First().Y;
                        line.X2 = penData.Strokes.Last().StylusPoints.Last().X;
                        line.Y2 = penData.Strokes.Last().StylusPoints.Last().Y;
                        return CreateLineObjectSub(line);
                    case BrownRecognitionCommon.ShapeType.None:
                    default:
                        return null;
                }
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        private ObjectId CreatePenObjectSub(DrawingStrokeCollection strokes)
        {
            try
            {
                if (strokes == null) throw new SHPenException(SHPenException.Errors.Parameter);
                StrokeCollection collection = new StrokeCollection();
                // Each stroke is remapped point by point from display to page coordinates before
                // the pen data is built.
                foreach (var stroke in strokes.strokes)
                {
                    collection.Add(GetPageCanvasStroke(stroke));
                }
                // Replaces the caller's stroke collection in place, so the caller's
                // DrawingStrokeCollection now holds page coordinates.
                strokes.strokes = collection;
                PenData penData = CreatePenData(strokes);
                // Enlarges tiny objects to the minimum size and shifts the strokes so the object's
                // top-left becomes their origin.
                ConvertPenStrokes(penData);
                return CreateObject(penData);
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// ペンオブジェクトを追加
        /// </summary>
        /// <param name="strokes">ストローク情報</param>
        /// <exception cref="SHPenException">編集中にthrows
        ///                                  引数にnullが指定された時にthrows</exception>
        /// <returns>追加したオブジェクトのIDを返す</returns>
        public Collection<ObjectId> CreatePenObject(DrawingStrokeCollection strokes)
        {
            try
            {
                if (IsDummyMode) return null;
                if (strokes == null) throw new SHPenException(SHPenException.Errors.Parameter);

                ObjectId retObjectId;
                Collection<ObjectId> ret = new Collection<ObjectId>();
                // Checks that at least one more object fits before anything is created. The figure
                // fallback checks again, this time for one object per stroke.
                if (!CanCreateObject(1)) throw new SHPenException(SHPenException.Errors.ObjectCountOver);
                // The second StartOperation argument is true only for pages whose type is
                // Emulation.
                UndoManager.Page().StartOperation(GetPageId().ParentId, (page.GetPageData(true).PageType == (int)PageControl.PageType.Emulation));
                // Figure pen: all strokes are first tried together as one recognized shape.
                if (strokes.PenType == Types.PenTypes.Figure)
                {
                    UpdateEraser();
                    retObjectId = CreateShape(strokes); //図形認識
                    if (retObjectId != null)
                    {
                        ret.Add(retObjectId);
                    }
                    else
                    {
                        // Recognizing the whole set failed, so each stroke becomes its own object:
                        // a shape if that stroke alone is recognized, otherwise a normal pen.
                        // Three strokes therefore give three objects.
                        if (!CanCreateObject(strokes.strokes.Count)) throw new SHPenException(SHPenException.Errors.ObjectCountOver);
                        //図形認識に失敗した場合、1アクション1オブジェクトに制限する
                        foreach (var stroke in strokes.strokes)
                        {
                            // Wraps the single stroke in its own collection, which keeps the
                            // figure pen type for recognition.
                            DrawingStrokeCollection newStrokes = new DrawingStrokeCollection(new StrokeCollection() { stroke }, strokes.PenType);
                            retObjectId = CreateShape(newStrokes);
                            if (retObjectId != null)
                            {
                                ret.Add(retObjectId);
                            }
                            else
                            {
                                // Switched to Normal before CreatePenObjectSub so the stroke is
                                // stored as ordinary ink.
                                newStrokes.PenType = Types.PenTypes.Normal;
                                retObjectId = CreatePenObjectSub(newStrokes);
                                if (retObjectId != null)
                                {
                                    ret.Add(retObjectId);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Any other pen type: all strokes become one pen object.
                    retObjectId = CreatePenObjectSub(strokes);
                    if (retObjectId != null)
                    {
                        ret.Add(retObjectId);
                    }
                }
                UndoManager.Page().EndOperation();
                return ret;
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// 図形オブジェクトを追加
        /// </summary>
        /// <param name="strokes">ストローク情報</param>
        /// <exception cref="SHPenException">編集中にthrows
        ///                                  引数にnullが指定された時にthrows</exception>
        /// <returns>追加したオブジェクトのIDを返す</returns>
        private ObjectId CreateFigurePenObject(DrawingStrokeCollection strokes)
        {
            try
            {
                if (strokes == null) throw new SHPenException(SHPenException.Errors.Parameter);
                PenData penData = CreatePenData(strokes);
                // Rebuilds the line color from RGB only and drops its alpha; transparency is
                // carried separately in Opacity.
                penData.LineColor = new ColorData(Color.FromRgb(penData.LineColor.Color.R, penData.LineColor.Color.G, penData.LineColor.Color.B));
                // Shifts the strokes relative to the object's top-left before they are stored in
                // the figure.
                ConvertPenStrokes(penData);
                FigureInfoData figureInfo = new FigureInfoData();
                figureInfo.Figuretype = Sharp.RenbeTix.SHPenData.Types.FigureTypes.FigureRecognition;
                figureInfo.LineColor = (penData.LineColor.Color);
                // Recognized figures are outlines only, with no fill.
                figureInfo.BackColor = Colors.Transparent;
                figureInfo.Thickness = penData.Thickness;
                figureInfo.StyleMiddle = DrawingLineStyles.Solid;
                figureInfo.Opacity = penData.Opacity;
                // The rect is mapped to page coordinates inside CreateFigureObjectSub.
                return CreateFigureObjectSub(penData.ObjectRect, figureInfo, penData.Strokes);
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// 画像オブジェクトを追加
        /// </summary>
        /// <param name="imageInfo">画像情報</param>
        /// <param name="image">画像</param>
        /// <exception cref="SHPenException">編集中にthrows
        ///                                  引数にnullが指定された時にthrows</exception>
        /// <returns>オブジェクトID</returns>
        public ObjectId CreateImageObject(ImageInfoData imageInfo, BitmapImage image, bool IsUndo = true, bool isRescalingNeeded = true)
        {
            try
            {
                if (IsDummyMode) return null;
                if (image == null) throw new SHPenException(SHPenException.Errors.Parameter);
                // The image object limit and the memory monitor are checked before an undo
                // operation is opened.
                if (!CanCreateImageObject(1)) throw new SHPenException(SHPenException.Errors.ImageObjectCountOver);
                if (MonitorManager.IsLimitedMemory(image)) throw new SHPenException(SHPenException.Errors.OutOfMemory);
                UpdateEraser();
                // IsUndo is inverted into the second StartOperation argument, so a call with
                // IsUndo false passes true.
                UndoManager.Page().StartOperation(GetPageId().ParentId, !IsUndo);

                // Wraps the in-memory bitmap; imageInfo supplies the rect, scale and trimmed area
                // in display coordinates.
                ObjectId ret = CreateImageObjectSub(imageInfo, new BitmapEntity(image), isRescalingNeeded);

                UndoManager.Page().EndOperation();
                return ret;
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// ファイルパスから画像オブジェクトを追加
        /// </summary>
        /// <param name="imagePath">画像情報</param>
        /// <param name="image">画像</param>
        /// <exception cref="SHPenException">編集中にthrows
        ///                                  引数にnullが指定された時にthrows</exception>
        /// <returns>オブジェクトID</returns>
        public ObjectId CreateImageObject(string filePath, Size currentPageSize, bool IsUndo = true, bool isRescalingNeeded = true)
        {
            try
            {
                if (string.IsNullOrEmpty(filePath)) throw new SHPenException(SHPenException.Errors.Parameter);
                if (!CanCreateImageObject(1)) throw new SHPenException(SHPenException.Errors.ImageObjectCountOver);
                UpdateEraser();
                UndoManager.Page().StartOperation(GetPageId().ParentId, !IsUndo);
                // The image is centered on the page and shrunk to fit if needed: a 2000x1000 image
                // on a 1000x800 page gets factor 0.5, size 1000x500 and top-left (0,150).
                var imageSize = ImageUtility.GetImageSize(filePath);
                double magnifications = GetScaleFactor(imageSize, currentPageSize);
                Point pageCenter = new Point(currentPageSize.Width / 2, currentPageSize.Height / 2);
                Point topLeftCenter = new Point(pageCenter.X - (imageSize.Width * magnifications) / 2, pageCenter.Y - (imageSize.Height * magnifications) / 2);
                Rect pageRectangle = new Rect(topLeftCenter, new Size(imageSize.Width * magnifications, imageSize.Height * magnifications));
                
                //trimedRect 原点から画像の大きさのまま切り出す. 様々な倍率で読み込んだ画像もそのまま読み込める
                Rect trimedRect = new Rect(0, 0, imageSize.Width*this.GetScale(), imageSize.Height*this.GetScale());
                // The same factor is used on both axes, so the aspect ratio is kept.
                ImageInfoData imageInfo = new ImageInfoData(pageRectangle, magnifications, magnifications, trimedRect);

                // Refers to the file by path; CreateImageObjectSub saves a copy that may be
                // reduced.
                ObjectId ret = CreateImageObjectSub(imageInfo, new BitmapReference(filePath), isRescalingNeeded);
                UndoManager.Page().EndOperation();
                return ret;
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// 画像をページに収めるための倍率を取得する
        /// </summary>
        /// <param name="imageSize"></param>
        /// <param name="currentPageSize"></param>
        /// <returns></returns>
        private double GetScaleFactor(Size imageSize, Size currentPageSize)
        {
            // An image that already fits keeps factor 1, so small images are never enlarged.
            double scale = 1.0f;
            // ページサイズよりも画像サイズが大きい場合
            if (imageSize.Height > currentPageSize.Height || imageSize.Width > currentPageSize.Width)
            {
                // 倍率を取得する
                double xScale = currentPageSize.Width / imageSize.Width;
                double yScale = currentPageSize.Height / imageSize.Height;
                // The smaller ratio makes both sides fit: 1600x600 on an 800x800 page gives xScale
                // 0.5 and yScale about 1.33, so 0.5.
                scale = Math.Min(xScale, yScale);
            }
            return scale;
        }

        /// <summary>
        /// イメージオブジェクトを複数するためのメソッド
        /// </summary>
        /// <param name="imagePath">ファイルパス</param>
        /// <param name="imageInfo">画像情報</param>
        /// <param name="dragImage"></param>
        /// <param name="IsUndo"></param>
        /// <returns></returns>
        public Collection<ObjectId> CreateImageObjects(IDictionary<string, ImageInfoData> imageItems, bool IsUndo = true, bool isRescalingNeeded = true)
        {
            try
            {
                if (IsDummyMode) return null;
                Collection<ObjectId> ret = new Collection<ObjectId>();
                // Every image in the batch goes into one undo operation.
                UndoManager.Page().StartOperation(GetPageId().ParentId, !IsUndo);
                foreach (var item in imageItems)
                {
                    string imagePath = item.Key;
                    ImageInfoData imageInfo = item.Value;
                    // A null path aborts the batch, and the catch cancels the undo operation.
                    if (imagePath == null) throw new SHPenException(SHPenException.Errors.Parameter);
                    // The limit is checked per image, so a batch can stop part way once the limit
                    // is reached.
                    if (!CanCreateImageObject(1))
                    {
                        if (ret.Count > 0)
                        {
                            UndoManager.Page().EndOperation();
                        }
                        throw new SHPenException(SHPenException.Errors.ImageObjectCountOver);
                    }
                    UpdateEraser();
                    // Each entry's ImageInfoData is used as given; nothing here centers or fits
                    // it.
                    ObjectId imageId = CreateImageObjectSub(imageInfo, new BitmapReference(imagePath), isRescalingNeeded);
                    ret.Add(imageId);
                }
                UndoManager.Page().EndOperation();
                return ret;
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
        }

        private ObjectId CreateImageObjectSub(ImageInfoData imageInfo, BitmapData src, bool isRescalingNeeded = true)
        {
            var pageId = this.GetPageId();

            double xRatio = 1.0, yRatio = 1.0;
            Rect rect = new Rect(imageInfo.Rectangle.Location, imageInfo.Rectangle.Size);
            // Minimum object size is in page units; multiplying by the display scale gives the
            // smallest display size, so 20 at scale 1.5 becomes 30.
            double minWidth = SHPenController.GetInstance().GetBasicInfoData().MinObjectSize.Width * GetScale();
            double minHeight = SHPenController.GetInstance().GetBasicInfoData().MinObjectSize.Height * GetScale();
            // Images smaller than that minimum are enlarged to it before mapping.
            if (rect.Width < minWidth)
            {
                rect.Width = minWidth;
                xRatio = rect.Width / minWidth;
            }
            if (rect.Height < minHeight)
            {
                rect.Height = minHeight;
                yRatio = rect.Height / minHeight;
            }
            // Maps the display rect to page coordinates.
            Rect objectRect = GetPageCanvasRect(rect);
            // Page width over display width is 1/scale, so at scale 2 an image ScaleX of 0.8
            // becomes 0.4 in page units.
            double scaleX = imageInfo.ScaleX * objectRect.Width / rect.Width;
            double scaleY = imageInfo.ScaleY * objectRect.Height / rect.Height;
            // A random file name inside the images folder of the temporary note folder.
            string dstPath = System.IO.Path.Combine(NoteManager.CreateTemporaryNoteFolderPath(), "images", System.IO.Path.GetRandomFileName());
            //GetPageCanvasRectでページ倍率が変更された場合、EraserOperatorで正常に動かないことがあるとのことで
            //ImageDataコンストラクタ内から保存処理を呼び出さないようにして一度保存してから
            //最後に移動する。
            double totalDownSampleRatio = src.Save(dstPath, ImageUtility.MaxDecodeSize, isRescalingNeeded);
            //srcが元画像ファイル[元画像のファイルパス]
            //保存されるのは [最大デコードサイズに収まるようにしたもの]
            BitmapData newImageData= new BitmapReference(dstPath);
            // Save returns how far the stored copy was reduced to fit ImageUtility.MaxDecodeSize.
            // The trimmed rect, in source pixels, is scaled by the same ratio: with ratio 0.5 a
            // trim of (100,0,2000,1000) becomes (50,0,1000,500).
            Rect newImageTrimedRect= new Rect(imageInfo.TrimedRect.X * totalDownSampleRatio, imageInfo.TrimedRect.Y * totalDownSampleRatio, imageInfo.TrimedRect.Size.Width * totalDownSampleRatio, imageInfo.TrimedRect.Size.Height * totalDownSampleRatio);
            // Magnification is divided by that ratio so the smaller bitmap still draws at the same
            // size: 0.4 / 0.5 gives 0.8.
            double scaleRatioX = scaleX * xRatio / totalDownSampleRatio;
            double scaleRatioY = scaleY * yRatio / totalDownSampleRatio;
            Dimension newImageMagnification = new Dimension(scaleRatioX, scaleRatioY);
            // The image object gets rotation 0, opacity 1 and the next free order, so it appears
            // on top.
            ImageData imageData = new ImageData(objectRect, newImageMagnification, 0, 1, this.GetNextOrder(), DateTime.UtcNow.Ticks, newImageTrimedRect, newImageData);
            ObjectId retObjectId = CreateObject(imageData);
            // The temporary copy is deleted as soon as CreateObject has returned.
            DataUtility.DeleteFile(dstPath);
            return retObjectId;
        }

        /// <summary>
        /// 図形オブジェクトを追加
        /// </summary>
        /// <param name="strokes">ストローク情報</param>
        /// <param name="rect">オブジェクト領域</param>
        /// <param name="thickness">線の太さ</param>
        /// <param name="lineColor">線の色</param>
        /// <param name="fillColor">塗りつぶしの色</param>
        /// <param name="figureKind">図形の種類</param>
        /// <returns>作成したオブジェクトのIDを返す</returns>
        private ObjectId CreateFigureObjectSub(Rect rect, FigureInfoData figureInfo, StrokeData strokes = null)
        {
            // Display rect to page coordinates. Figures start with magnification 1 and rotation 0
            // and take the next free order.
            rect = GetPageCanvasRect(rect);
            FigureData figureData = new FigureData(rect, new Dimension(1, 1), 0, figureInfo.Opacity, GetNextOrder(), DateTime.UtcNow.Ticks,
                figureInfo.Figuretype, new ColorData(figureInfo.LineColor), new ColorData(figureInfo.BackColor), figureInfo.Thickness, figureInfo.StyleMiddle, strokes);
            return CreateObject(figureData);
        }

        /// <summary>
        /// 図形オブジェクトを追加
        /// </summary>
        /// <param name="rect">オブジェクト領域</param>
        /// <param name="figureInfo">線の太さ</param>
        /// <param name="lineColor">図形の情報</param>
        /// <exception cref="SHPenException">編集中にthrows
        ///                                  引数にnullが指定された時にthrows</exception>
        /// <returns>オブジェクトID</returns>
        public ObjectId CreateFigureObject(Rect rect, FigureInfoData figureInfo, StrokeData strokes = null)
        {
            try
            {
                if (IsDummyMode) return null;
                if (figureInfo == null) throw new SHPenException(SHPenException.Errors.Parameter);
                // Recognized figures are drawn from strokes, so at least one stroke is required.
                if (figureInfo.Figuretype == Types.FigureTypes.FigureRecognition)
                {
                    if (strokes == null || strokes.Count <= 0)
                        throw new SHPenException(SHPenException.Errors.Parameter);
                }

                // Rects smaller than the minimum object size, scaled to display units, are
                // enlarged from their top-left corner.
                double minWidth = SHPenController.GetInstance().GetBasicInfoData().MinObjectSize.Width * GetScale();
                double minHeight = SHPenController.GetInstance().GetBasicInfoData().MinObjectSize.Height * GetScale();
                if (rect.Width < minWidth) rect.Width = minWidth;
                if (rect.Height < minHeight) rect.Height = minHeight;
                UpdateEraser();
                UndoManager.Page().StartOperation(GetPageId().ParentId, false);

                ObjectId ret = CreateFigureObjectSub(rect, figureInfo, strokes);

                UndoManager.Page().EndOperation();
                return ret;
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// 線オブジェクトを追加
        /// </summary>
        /// <param name="line">線オブジェクト</param>
        /// <exception cref="SHPenException">編集中にthrows
        ///                                  引数にnullが指定された時にthrows</exception>
        /// <returns>オブジェクトID</returns>
        private ObjectId CreateLineObjectSub(DecoratedLine line)
        {
            // Both endpoints are mapped to page coordinates.
            // ObjectControlUtility.GetLineObjectRect then derives the rect and rotation from them
            // and from thickness times HeadHeightFactor.
            Point start = GetPageCanvasPoint(new Point(line.X1, line.Y1));
            Point end = GetPageCanvasPoint(new Point(line.X2, line.Y2));
            double rotation;
            Rect rect;
            ObjectControlUtility.GetLineObjectRect(start, end, line.LineThickness * line.HeadHeightFactor, out rect, out rotation);
            SolidColorBrush fill = line.Fill as SolidColorBrush;

            // Line color and opacity come from the Fill brush, which has to be a SolidColorBrush;
            // line.Stroke is not read here.
            LineData lineData = new LineData(rect, new Dimension(1, 1), rotation, line.Fill.Opacity, GetNextOrder(), DateTime.UtcNow.Ticks,
                new ColorData(fill.Color), line.LineThickness, line.GetStyleStart(), line.GetStyleMiddle(), line.GetStyleEnd());
            return CreateObject(lineData);
        }

        /// <summary>
        /// 線オブジェクトを追加
        /// </summary>
        /// <param name="line">線オブジェクト</param>
        /// <exception cref="SHPenException">編集中にthrows
        ///                                  引数にnullが指定された時にthrows</exception>
        /// <returns>オブジェクトID</returns>
        public ObjectId CreateLineObject(DecoratedLine line)
        {
            try
            {
                if (IsDummyMode) return null;
                if (line == null) throw new SHPenException(SHPenException.Errors.Parameter);
                UpdateEraser();
                UndoManager.Page().StartOperation(GetPageId().ParentId, false);

                ObjectId ret = CreateLineObjectSub(line);

                UndoManager.Page().EndOperation();
                return ret;
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// グループオブジェクトを作る
        /// </summary>
        /// <param name="ids">オブジェクトID</param>
        /// <exception cref="SHPenException">編集中にthrows
        ///                                  引数にnullが指定された時にthrows</exception>
        /// <returns>オブジェクトID</returns>
        public ObjectId CreateGroupObject(Collection<ObjectId> ids)
        {
            try
            {
                if (IsDummyMode) return null;
                if (ids == null) throw new SHPenException(SHPenException.Errors.Parameter);
                // A single null id rejects the whole call.
                if (ids.Where(x => x == null).Count() != 0) throw new SHPenException(SHPenException.Errors.Parameter);
                UpdateEraser();

                ObjectId ret = null;
                UndoManager.Page().StartOperation(GetPageId().ParentId, false);
                // Fewer than two ids create nothing and return null, though the undo operation is
                // still opened and ended.
                if (ids.Count >= 2)
                {
                    // Keyed by id, so a repeated id makes Add throw and the operation is
                    // cancelled.
                    Dictionary<ObjectId, IObjectControl> controls = new Dictionary<ObjectId, IObjectControl>();
                    foreach (ObjectId oid in ids)
                    {
                        controls.Add(oid, page.GetObjectControl(oid));
                    }
                    // The group rect is the bounding box of all member controls.
                    var boundingRect = ObjectControlUtility.GetRect(new Collection<IObjectControl>(controls.Values.ToList()));
                    GroupData groupData = new GroupData(boundingRect,
                                        new Dimension(1, 1), 0, 1, 1, DateTime.UtcNow.Ticks,
                                        new Collection<ObjectId>(controls.Keys.ToList()));
                    // calculate the children's relative position for the new group position.
                    page.ConvertRelativePositionInGroup(boundingRect, new Collection<ObjectId>(controls.Keys.ToList()), true);

                    // Before the group object is created around them, the children are converted
                    // to positions relative to the group rect.
                    ret = CreateObject(groupData);
                }
                UndoManager.Page().EndOperation();
                return ret;
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// グループオブジェクトを解除する (itemのkeyはグループ化されていた各オブジェクトのobjectId)
        /// </summary>
        /// <param name="ids">オブジェクトID</param>
        /// <exception cref="SHPenException">編集中にthrows
        ///                                  引数にnullが指定された時にthrows</exception>
        /// <returns>解除されたオブジェクトのIdリスト</returns>
        public Collection<ObjectId> CancelGroupObject(Collection<ObjectId> ids)
        {
            // The result is built outside the try so it can be returned after the undo operation
            // ends.
            Collection<ObjectId> cancelIds = new Collection<ObjectId>();
            try
            {
                if (IsDummyMode) return null;
                if (ids == null) throw new SHPenException(SHPenException.Errors.Parameter);
                UpdateEraser();

                UndoManager.Page().StartOperation(GetPageId().ParentId, false);
                foreach (ObjectId objectId in ids)
                {
                    // A group is dissolved and its released member ids go into the result; other
                    // ids pass through unchanged, so the result lists everything that is now
                    // ungrouped.
                    if (objectId.ObjectType == Types.ObjectTypes.Group)//グループの場合の解除
                    {
                        foreach (ObjectId cancelId in page.CancelGroup(objectId))
                        {
                            cancelIds.Add(cancelId);
                        }
                    }
                    else//リストに戻す
                    {
                        cancelIds.Add(objectId);
                    }
                }
                page.UpdatePreview();
                UndoManager.Page().EndOperation();
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
            return cancelIds;
        }

        /// <summary>
        ///  保存しているオブジェクトまたは、ストローク情報が保存されているXMLからオブジェクトを作る
        /// </summary>
        /// <param name="xmlPath">ペンオブジェクト・消しゴムオブジェクトが保存されているXML</param>
        /// <returns>追加したオブジェクトのID配列</returns>
        public Collection<ObjectId> CreateObject(string xmlPath)
        {
            try
            {
                if (IsDummyMode) return null;
                if (xmlPath == null) throw new SHPenException(SHPenException.Errors.Parameter);
                // The XML is first classified as pen or eraser data; any other kind returns an
                // empty collection.
                InsertObjectXML.ParseTypes type = InsertObjectXML.ParseType(xmlPath);
                Collection<ObjectId> ret = new Collection<ObjectId>();
                switch (type)
                {
                    case (InsertObjectXML.ParseTypes.Pen):
                        Collection<System.Windows.Ink.StrokeCollection> strokeCollections = new Collection<StrokeCollection>();
                        // The parser also receives this canvas and fills one StrokeCollection per
                        // stored object.
                        InsertObjectXML.Parse(xmlPath, ref strokeCollections, this);
                        foreach (var strokes in strokeCollections)
                        {
                            // Each stored pen goes through CreatePenObject, so each opens its own
                            // undo operation.
                            Collection<ObjectId> penIDs = CreatePenObject(new DrawingStrokeCollection(strokes, Types.PenTypes.Normal));
                            foreach (var penID in penIDs)
                            {
                                ret.Add(penID);
                            }
                        }
                        break;
                    case (InsertObjectXML.ParseTypes.Eraser):
                        Collection<StrokeCollection> eraserCollections = new Collection<StrokeCollection>();
                        InsertObjectXML.Parse(xmlPath, ref eraserCollections, this);
                        foreach (var strokes in eraserCollections)
                        {
                            foreach (var stroke in strokes)
                            {
                                // Eraser strokes are forced to a rectangular tip, so EraseStroke
                                // erases with a RectangleStylusShape.
                                stroke.DrawingAttributes.StylusTip = StylusTip.Rectangle;
                            }
                            Collection<ObjectId> eraserIDs = EraseStroke(new DrawingStrokeCollection(strokes, Types.PenTypes.Normal));
                            foreach (var eraserID in eraserIDs)
                            {
                                ret.Add(eraserID);
                            }
                        }
                        break;
                    default:
                        break;
                }
                return ret;
            }
            catch (Exception e)
            {
                // Unlike most members, a failure here is passed to SHPenException.Get without
                // being rethrown, and the call returns null.
                SHPenException.Get(e);
                return null;
            }
        }

        #endregion

        #region RemoveObject

        /// <summary>
        /// オブジェクトの削除
        /// </summary>
        /// <param name="id">オブジェクトID</param>
        /// <exception cref="SHPenException">編集中にthrows
        ///                                  引数にnullが指定された時にthrows</exception>
        public void RemoveObject(Collection<ObjectId> ids)
        {
            try
            {
                if (IsDummyMode) return;
                if (ids == null) throw new SHPenException(SHPenException.Errors.Parameter);
                UpdateEraser();
                UndoManager.Page().StartOperation(GetPageId().ParentId, false);

                // All listed ids are deleted in one call within a single undo operation.
                page.DeleteObject(ids);

                page.UpdatePreview();
                UndoManager.Page().EndOperation();
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// ページ内の全オブジェクトの削除
        /// </summary>
        /// <exception cref="SHPenException">編集中にthrows</exception>
        public void RemoveAllObject()
        {
            try
            {
                if (IsDummyMode) return;
                UpdateEraser();
                // Collects the id of every top-level object and removes them through RemoveObject,
                // which opens its own undo operation.
                Collection<ObjectId> ids = page.GetObjectIds(Types.SortTypes.None);
                RemoveObject(ids);
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        #endregion

        #region UpdateObject

        /// <summary>
        /// オブジェクトの簡易操作
        /// </summary>
        /// <param name="ids">オブジェクトID</param>
        /// <param name="orderType">順序操作種別</param>
        /// <exception cref="SHPenException">編集中にthrows
        ///                                  引数にnullが指定された時にthrows</exception>
        public void ReorderObject(Collection<ObjectId> ids, Types.OrderTypes orderType)
        {
            try
            {
                if (IsDummyMode) return;
                if (ids == null) throw new SHPenException(SHPenException.Errors.Parameter);
                if (ids.Where(x => x == null).Count() != 0) throw new SHPenException(SHPenException.Errors.Parameter);
                // Empty lists and lists containing null ids are rejected.
                if (ids.Count() == 0) throw new SHPenException(SHPenException.Errors.Parameter);
                UpdateEraser();
                UndoManager.Page().StartOperation(GetPageId().ParentId, false);

                // Controls are sorted by their current order first, so their relative stacking is
                // kept. ToDictionary throws on a repeated id.
                IOrderedEnumerable<IObjectControl> list =
                    ids.ToDictionary(id => id, id => page.GetObjectControl(id)).Values
                    .OrderBy(x => x.GetOrder());
                Collection<IObjectControl> sortedList = new Collection<IObjectControl>();
                foreach (var item in list)
                {
                    sortedList.Add(item);
                }

                // orderType decides where page.ReorderingObject moves them.
                page.ReorderingObject(sortedList, orderType);

                page.UpdatePreview();
                UndoManager.Page().EndOperation();
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// ストローク情報から消去操作を行う
        /// </summary>
        /// <param name="eraserStrokes">指定した消しゴムストローク</param>
        /// <exception cref="SHPenException">編集中にthrows
        ///                                  引数にnullが指定された時にthrows</exception>
        /// <returns>消去操作したオブジェクトのID配列</returns>
        public Collection<ObjectId> EraseStroke(DrawingStrokeCollection eraserStrokes)
        {
            // Collects ids across all eraser strokes. UpdateObject reports only objects that were
            // removed entirely, so the result holds just those.
            List<ObjectId> ret = new List<ObjectId>();
            try
            {
                if (IsDummyMode) return null;
                if (eraserStrokes == null) throw new SHPenException(SHPenException.Errors.Parameter);
                // The second argument is true on Emulation pages, as in CreatePenObject.
                UndoManager.Page().StartOperation(GetPageId().ParentId, (page.GetPageData(true).PageType == (int)PageControl.PageType.Emulation));
                foreach (Stroke eraserStroke in eraserStrokes.strokes)
                {
                    StylusShape shape;
                    double w = eraserStroke.DrawingAttributes.Width;
                    double h = eraserStroke.DrawingAttributes.Height;
                    // The eraser shape follows the stroke's tip: an ellipse tip erases with an
                    // ellipse, any other tip with a rectangle of the stroke's width and height.
                    if (eraserStroke.DrawingAttributes.StylusTip.Equals(StylusTip.Ellipse))
                    {
                        shape = new EllipseStylusShape(w, h);
                    }
                    else
                    {
                        shape = new RectangleStylusShape(w, h);
                    }

                    //消しゴムストロークのバウンディングボックスでヒットテストを行い、消しゴムストロークに触れた部分のストローク消去を行う
                    Rect rect = eraserStroke.GetBounds();
                    // hitEraseList is shared state that EraseHitTestResult fills during the
                    // HitTest call below, so it is cleared for each eraser stroke.
                    hitEraseList.Clear();
                    // The hit test uses the stroke's bounding box, so some candidates may not
                    // touch the stroke itself; erasing leaves those unchanged and
                    // IsStrokeCollectionChangeed filters them out.
                    VisualTreeHelper.HitTest(editCanvas, null, new HitTestResultCallback(EraseHitTestResult), new GeometryHitTestParameters(new RectangleGeometry(rect)));
                    Dictionary<ObjectId, BaseData> updateDatas = new Dictionary<ObjectId, BaseData>();
                    foreach (KeyValuePair<ObjectId, UIElement> item in hitEraseList)
                    {
                        if (item.Value is InkCanvas)
                        {
                            ObjectId oId = item.Key;
                            InkCanvas target = item.Value as InkCanvas;
                            if (target != null)
                            {
                                PointCollection pc = new PointCollection();
                                foreach (StylusPoint stylusPoint in eraserStroke.StylusPoints)
                                {
                                    // Eraser points are translated into the target InkCanvas's own
                                    // coordinates before erasing.
                                    pc.Add(TranslatePoint(stylusPoint.ToPoint(), target));
                                }
                                
                                PenData old = page.GetObjectControl(oId).GetObjectData(true) as PenData;
                                // A clone taken before Erase lets the old and new strokes be
                                // compared, because Erase changes the live strokes in place.
                                StrokeCollection copy = target.Strokes.Clone();
                                target.Strokes.Erase(pc, shape);
                                StrokeCollection strokes = target.Strokes;
                                if (IsStrokeCollectionChangeed(copy, strokes))
                                {
                                    if (old.FitToCurve)
                                    {
                                        foreach (Stroke stroke in strokes)
                                        {
                                            //WPFのバグによっては、Strokeのだけ変更してしまうと、描画ができない場合がある
                                            //ので、FitToCurveプロパティが指定されているが、指定されていない場合は
                                            //指定されるように修正する
                                            if (!stroke.DrawingAttributes.FitToCurve)
                                            {
                                                stroke.DrawingAttributes.FitToCurve = true;
                                            }
                                        }
                                    }
                                    // Center of the remaining strokes in InkCanvas coordinates,
                                    // kept so the object can be put back in the same spot once its
                                    // strokes are moved to the origin.
                                    Rect strokesBounds = strokes.GetBounds();
                                    Point center = new Point(strokesBounds.X + strokesBounds.Width / 2, strokesBounds.Y + strokesBounds.Height / 2);
                                    if (strokesBounds.X != 0 || strokesBounds.Y != 0)
                                    {
                                        //ペンの移動-MEゲームにて装飾オブジェクトの位置がズレるのを防ぐ
                                        strokes = ConvertPenStroke(strokes, strokesBounds.X, strokesBounds.Y);
                                    }
                                    DrawingStrokeCollection drawingStrokes = new DrawingStrokeCollection(strokes, old.PenType);
                                    // Keeps the old order and pen type. CreatePenData returns null
                                    // when no strokes remain, which marks the object for deletion.
                                    PenData newdata = CreatePenData(drawingStrokes, old.Order);
                                    if (newdata != null)
                                    {
                                        // The center is translated into edit layer coordinates,
                                        // and the new rect's top-left is that center minus half
                                        // the remaining size: center (150,80) with 40x20 left
                                        // gives (130,70).
                                        Point newCenter = target.TranslatePoint(center, editCanvas);
                                        newdata.ObjectRect.X = newCenter.X - strokesBounds.Width / 2;
                                        newdata.ObjectRect.Y = newCenter.Y - strokesBounds.Height / 2;
                                        newdata.Text = old.Text;
                                        // Recognized text and magnification carry over from the
                                        // old data.
                                        newdata.Magnification = old.Magnification;
                                    }
                                    updateDatas.Add(oId, newdata);
                                }
                            }
                        }
                    }
                    // Updates from this eraser stroke are applied before the next stroke, so later
                    // strokes hit-test the updated ink.
                    ICollection<ObjectId> ids = UpdateObject(updateDatas);
                    ret.AddRange(ids);

                    // Forces a layout pass so the next hit test sees the updated visuals.
                    page.GetUIElement().UpdateLayout();
                }
                UndoManager.Page().EndOperation();
                // The preview is refreshed after the undo operation ends.
                page.UpdatePreview();
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
            return new Collection<ObjectId>(ret);
        }

        public void EraseStrokeComplete(Point selectedPoint)
        {
            // Finds objects within hitObjectDiameter of the point.
            OperationObjects oos = GetHitObject(selectedPoint, this.hitObjectDiameter);
            if (oos != null && oos.Count > 0)
            {
                foreach (var oo in oos)
                {
                    // Only pens are erased. Each pen is erased with its own rectangle as the
                    // eraser area, and each call is a separate undo operation.
                    if (oo.Id.ObjectType == Types.ObjectTypes.Pen)
                    {
                        Rect rect = oo.Rectangle;
                        Collection<Rect> rects = new Collection<Rect>();
                        rects.Add(rect);
                        EraseStroke(rects);
                    }
                }
            }
        }

        /// <summary>
        /// 指定した矩形から消去操作を行う
        /// </summary>
        /// <param name="rects">消しゴムの矩形範囲</param>
        /// <exception cref="SHPenException">編集中にthrows
        ///                                  引数にnullが指定された時にthrows</exception>
        /// <returns>消去操作したオブジェクトのID配列</returns>
        public Collection<ObjectId> EraseStroke(Collection<Rect> rects)
        {
            Collection<ObjectId> ret = new Collection<ObjectId>();
            try
            {
                if (IsDummyMode) return null;
                if (rects == null) throw new SHPenException(SHPenException.Errors.Parameter);
                Dictionary<ObjectId, BaseData> updateDatas = new Dictionary<ObjectId, BaseData>();
                // Records which InkCanvas each changed object came from; this is needed to place
                // the result back in edit layer coordinates.
                Dictionary<ObjectId, InkCanvas> updateInkCanvas = new Dictionary<ObjectId, InkCanvas>();

                //消しゴムカーソルの矩形範囲　にかかったストロークを消す
                foreach (var rect in rects)
                {
                    // Only direct InkCanvas children of the edit layer are scanned.
                    foreach (UIElement child in editCanvas.Children)
                    {
                        InkCanvas target = child as InkCanvas;
                        if (target != null)
                        {
                            ObjectId oId = page.GetObjectId(child);
                            PenData old = page.GetObjectControl(oId).GetObjectData(true) as PenData;
                            // The rect's top-left is translated from this canvas into the
                            // InkCanvas; its size is kept unchanged.
                            Point point = this.TranslatePoint(rect.TopLeft, target);
                            Rect newRect = new Rect(point, rect.Size);

                            StrokeCollection copy = target.Strokes.Clone();
                            // Erase with a rect removes the ink inside it and changes the live
                            // strokes, so later rects work on the result.
                            target.Strokes.Erase(newRect);
                            StrokeCollection strokes = target.Strokes;
                            if (IsStrokeCollectionChangeed(copy, strokes))
                            {
                                DrawingStrokeCollection drawingStrokes = new DrawingStrokeCollection(strokes, old.PenType);
                                PenData newdata = CreatePenData(drawingStrokes, old.Order);
                                if (newdata != null)
                                {
                                    newdata.Text = old.Text;
                                }
                                // If an earlier rect already changed this object, its entry is
                                // replaced. The new data already holds the combined erase, because
                                // the live strokes changed each time.
                                if (updateDatas.ContainsKey(oId))
                                {
                                    updateDatas.Remove(oId);
                                    updateInkCanvas.Remove(oId);
                                }
                                updateDatas.Add(oId, newdata);
                                updateInkCanvas.Add(oId, target);
                            }
                        }
                    }
                }

                //各要素のストロークに関する情報の確定
                foreach(ObjectId oId in updateDatas.Keys)
                {
                    PenData data = updateDatas[oId] as PenData;
                    if (data != null)
                    {
                        StrokeCollection df = data.Strokes;
                        // Top-left of the remaining strokes in InkCanvas coordinates.
                        Point p = new Point(df.GetBounds().Left, df.GetBounds().Top);

                        //ペンの移動-MEゲームにて装飾オブジェクトの位置がズレるのを防ぐ
                        if (p.X != 0 || p.Y != 0)
                        {
                            df =  ConvertPenStroke(df, p.X, p.Y);
                            data.Strokes = new StrokeData(df);
                        }
                        // The object rect moves to where that top-left lies in the edit layer, so
                        // the ink stays in place visually after being shifted to the origin.
                        data.ObjectRect.Location = updateInkCanvas[oId].TranslatePoint(p, editCanvas);
                    }
                }

                //UpDate
                UndoManager.Page().StartOperation(GetPageId().ParentId, false);
                // Only the data update is wrapped in the undo operation.
                ret = UpdateObject(updateDatas);
                UndoManager.Page().EndOperation();
                page.GetUIElement().UpdateLayout();
                page.UpdatePreview();
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
            return ret;
        }

        #endregion

        #region ObjectManagement

        /// <summary>
        /// ページ上のオブジェクトの数
        /// </summary>
        /// <exception cref="SHPenException"></exception>
        /// <returns>ページ上のオブジェクトの数(ページに紐づいていない時はー１を返す)</returns>
        public int GetObjectCount()
        {
            try
            {
                // -1 tells dummy mode apart from an empty page.
                if (IsDummyMode) return -1;
                return page.GetObjectCount();
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// オブジェクト操作
        /// </summary>
        /// <param name="id">オブジェクトID</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        /// <returns>オブジェクトのペンの書式情報</returns>
        public PenInfoData GetObjectPenProperty(ObjectId id)
        {
            try
            {
                if (IsDummyMode) return null;
                return GetObjectPenProperty(id, page.GetObjectControl(id));
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// オブジェクト操作
        /// </summary>
        /// <param name="id">オブジェクトID</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        /// <returns>オブジェクトのペンの書式情報</returns>
        public Dictionary<ObjectId, PenInfoData> GetObjectPenPropertys(ObjectId id)
        {
            try
            {
                if (IsDummyMode) return null;
                Dictionary<ObjectId, PenInfoData> dics = new Dictionary<ObjectId, PenInfoData>();
                IObjectControl control = page.GetObjectControl(id);
                // A control with children is a group. Every pen among its descendants, excluding
                // the group controls themselves, gets an entry. A non-group id gets one entry only
                // if it is a pen, so other types give an empty dictionary.
                if (control.GetChildren() != null)
                {
                    foreach (IObjectControl ctrl in control.GetAllChildrenWithoutParentControl())
                    {
                        ObjectId objId = ctrl.GetObjectId();
                        if (objId.ObjectType.Equals(Types.ObjectTypes.Pen))
                            dics.Add(objId, GetObjectPenProperty(objId, ctrl));
                    }
                }
                else
                {
                    if (id.ObjectType.Equals(Types.ObjectTypes.Pen))
                        dics.Add(id, GetObjectPenProperty(id));
                }
                return dics;
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// オブジェクト操作
        /// </summary>
        /// <param name="id">オブジェクトID</param>
        /// <param name="control">そのオブジェクトのコントロール</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        /// <returns>オブジェクトのペンの書式情報</returns>
        private PenInfoData GetObjectPenProperty(ObjectId id, IObjectControl control)
        {
            PenData data = control.GetObjectData(true) as PenData;
            // The pen type and a clone of the first stroke's attributes describe the whole pen.
            // Pens with no strokes and non-pen objects give null.
            if (data != null && data.Strokes != null && data.Strokes.Count > 0)
            {
                return new PenInfoData()
                {
                    PenType = data.PenType,
                    Attribute = data.Strokes[0].DrawingAttributes.Clone()
                };
            }
            return null;
        }

        /// <summary>
        /// オブジェクト操作
        /// </summary>
        /// <param name="id">オブジェクトID</param>
        /// <param name="attribute">インクストローク属性</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        public void SetObjectPenProperty(ObjectId id, DrawingAttributes attribute)
        {
            try
            {
                if (IsDummyMode) return;
                if (attribute == null) throw new SHPenException(SHPenException.Errors.Parameter);
                UndoManager.Page().StartOperation(GetPageId().ParentId, false);

                PenData data = page.GetObjectControl(id).GetObjectData(true) as PenData;
                data.LineColor = new ColorData(attribute.Color);
                // Opacity comes from the color's alpha: A=204 gives 0.8.
                data.Opacity = attribute.Color.A / (double)255;
                data.Thickness = attribute.Width;
                // Color, width and height are pushed to every stroke so the strokes match the
                // pen's stored properties.
                for (int i = 0; i < data.Strokes.Count; i++)
                {
                    data.Strokes[i].DrawingAttributes.Color = attribute.Color;
                    data.Strokes[i].DrawingAttributes.Width = attribute.Width;
                    data.Strokes[i].DrawingAttributes.Height = attribute.Height;
                }
                // page.UpdateObject stores the changed data inside the undo operation.
                page.UpdateObject(id, data);
                page.UpdatePreview();

                UndoManager.Page().EndOperation();
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// オブジェクト操作
        /// </summary>
        /// <param name="id">オブジェクトID</param>
        /// <param name="attribute">インクストローク属性</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        public void SetObjectPenProperty(Collection<ObjectId> ids, NullableDrawingAttributes attribute)
        {
            try
            {
                if (IsDummyMode) return;
                if (ids == null) throw new SHPenException(SHPenException.Errors.Parameter);
                UndoManager.Page().StartOperation(GetPageId().ParentId, false);
                foreach (ObjectId id in ids)
                {
                    IObjectControl control = page.GetObjectControl(id);
                    // For a group the change is applied to each descendant control.
                    if (control.GetChildren() != null)
                    {
                        foreach (IObjectControl ctrl in control.GetAllChildrenWithoutParentControl())
                        {
                            PenData data = ChangeObjectPenProperty(ctrl.GetObjectId(), ctrl, attribute);
                            // ChangeObjectPenProperty only redraws the control; SetObjectData then
                            // commits the data inside the undo operation.
                            ctrl.SetObjectData(data, false);
                        }
                    }
                    else
                    {
                        PenData data = ChangeObjectPenProperty(id, page.GetObjectControl(id), attribute);
                        control.SetObjectData(data, false);
                    }
                }
                page.UpdatePreview();
                UndoManager.Page().EndOperation();
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// レイアウト操作版
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="attribute"></param>
        public void DrawPenPropertyChange(Collection<ObjectId> ids, NullableDrawingAttributes attribute)
        {
            try
            {
                if (IsDummyMode) return;
                if (ids == null) throw new SHPenException(SHPenException.Errors.Parameter);
                // Preview-only variant: controls are redrawn with the new attributes, but no data
                // is committed and no undo operation is opened. CancelPropertyChange restores the
                // stored look.
                foreach (ObjectId id in ids)
                {
                    IObjectControl control = page.GetObjectControl(id);
                    if (control.GetChildren() != null)
                    {
                        foreach (IObjectControl ctrl in control.GetAllChildrenWithoutParentControl())
                        {
                            ChangeObjectPenProperty(ctrl.GetObjectId(), ctrl, attribute);
                        }
                    }
                    else
                    {
                        ChangeObjectPenProperty(id, page.GetObjectControl(id), attribute);
                    }
                }
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// オブジェクト操作
        /// </summary>
        /// <param name="id">オブジェクトID</param>
        /// <param name="control">オブジェクトのControler</param>
        /// <param name="attribute">変更属性</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        private PenData ChangeObjectPenProperty(ObjectId id, IObjectControl control, NullableDrawingAttributes attribute)
        {
            // The current first-stroke attributes supply every value the caller left null.
            DrawingAttributes atr = GetObjectPenProperty(id, control).Attribute;
            PenData data = control.GetObjectData(true) as PenData;
            if (data != null && atr != null)
            {
                // The strokes are replaced by a clone before they are edited.
                data.Strokes = new StrokeData(data.Strokes.Clone());
                data.Opacity = attribute.Opacity != null ? (double)attribute.Opacity : atr.Color.A / (double)255;
                Color color = attribute.Color != null ? (Color)attribute.Color : atr.Color;
                // Alpha is rebuilt from the opacity and truncated: 0.5 gives 127, 1.0 gives 255.
                color.A = (byte)(data.Opacity * 255);
                data.LineColor = new ColorData(color);
                data.Thickness = attribute.Width != null ? (double)attribute.Width : atr.Width;
                data.FitToCurve = attribute.FitToCurve != null ? (bool)attribute.FitToCurve : atr.FitToCurve;
                // Every stroke gets the same merged attributes, so strokes that differed become
                // uniform.
                for (int i = 0; i < data.Strokes.Count; i++)
                {
                    data.Strokes[i].DrawingAttributes.Color = color;
                    data.Strokes[i].DrawingAttributes.Width = attribute.Width != null ? (double)attribute.Width : atr.Width;
                    data.Strokes[i].DrawingAttributes.Height = attribute.Height != null ? (double)attribute.Height : atr.Height;
                    data.Strokes[i].DrawingAttributes.FitToCurve = attribute.FitToCurve != null ? (bool)attribute.FitToCurve : atr.FitToCurve;
                    data.Strokes[i].DrawingAttributes.IgnorePressure = attribute.IgnorePressure != null ? (bool)attribute.IgnorePressure : atr.IgnorePressure;
                    data.Strokes[i].DrawingAttributes.IsHighlighter = attribute.IsHighlighter != null ? (bool)attribute.IsHighlighter : atr.IsHighlighter;
                    data.Strokes[i].DrawingAttributes.StylusTip = attribute.StylusTip != null ? (StylusTip)attribute.StylusTip : atr.StylusTip;
                    data.Strokes[i].DrawingAttributes.StylusTipTransform = attribute.StylusTipTransform != null ? (Matrix)attribute.StylusTipTransform : atr.StylusTipTransform;
                }
                // Redraws the control only; committing the data is left to the caller.
                control.UpdateControl(data);
            }
            return data;
        }

        /// <summary>
        /// オブジェクト操作
        /// </summary>
        /// <param name="id">オブジェクトID</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        /// <returns>オブジェクトのテキストの書式情報</returns>
        public TextInfoData GetObjectTextProperty(ObjectId id)
        {
            try
            {
                if (IsDummyMode) return null;
                return GetObjectTextProperty(id, page.GetObjectControl(id));
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// オブジェクト操作
        /// </summary>
        /// <param name="id">オブジェクトID</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        /// <returns>オブジェクトのテキストの書式情報</returns>
        public Dictionary<ObjectId, TextInfoData> GetObjectTextPropertys(ObjectId id)
        {
            try
            {
                if (IsDummyMode) return null;
                Dictionary<ObjectId, TextInfoData> dics = new Dictionary<ObjectId, TextInfoData>();
                IObjectControl control = page.GetObjectControl(id);
                if (control.GetChildren() != null)
                {
                    foreach (IObjectControl ctrl in control.GetAllChildrenWithoutParentControl())
                    {
                        ObjectId objId = ctrl.GetObjectId();
                        if (objId.ObjectType.Equals(Types.ObjectTypes.Text))
                            dics.Add(objId, GetObjectTextProperty(objId, ctrl));
                    }
                }
                else
                {
                    if (id.ObjectType.Equals(Types.ObjectTypes.Text))
                        dics.Add(id, GetObjectTextProperty(id));
                }
                return dics;
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// オブジェクト操作
        /// </summary>
        /// <param name="id">オブジェクトID</param>
        /// <param name="control">オブジェクトのControler</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        /// <returns>オブジェクトのテキストの書式情報</returns>
        private TextInfoData GetObjectTextProperty(ObjectId id, IObjectControl control)
        {
            TextData data = control.GetObjectData(true) as TextData;
            // Non-text controls give null.
            if (data != null)
            {
                return new TextInfoData(data);
            }
            return null;
        }

        /// <summary>
        /// オブジェクト操作
        /// </summary>
        /// <param name="id">オブジェクトID</param>
        /// <param name="infoData">テキストの書式情報</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        public void SetObjectTextProperty(ObjectId id, TextInfoData infoData)
        {
            try
            {
                if (IsDummyMode) return;
                if (infoData == null) throw new SHPenException(SHPenException.Errors.Parameter);
                UpdateEraser();
                UndoManager.Page().StartOperation(GetPageId().ParentId, false);
                TextData data = page.GetObjectControl(id).GetObjectData(true) as TextData;
                if (data != null)
                {
                    data.Text = infoData.Text;
                    data.FontColor.Color = infoData.FontColor;
                    data.FontName = infoData.FontName;
                    data.FontSize = infoData.FontSize;
                    data.FontBold = infoData.FontBold;
                    data.FontItalic = infoData.FontItalic;
                    data.FontUnderline = infoData.FontUnderline;
                    data.Opacity = infoData.Opacity;
                    data.BackgroundColor.Color = infoData.BackgroundColor;
                    // The rectangle is applied only when it is non-empty with nonzero width and
                    // height; otherwise the text keeps its current rect.
                    if (!infoData.Rectangle.IsEmpty && infoData.Rectangle.Width != 0 && infoData.Rectangle.Height != 0)
                    {
                        data.ObjectRect = infoData.Rectangle;                        
                    }
                    // SetObjectData commits inside the undo operation. A non-text id changes
                    // nothing but still opens and ends an operation.
                    page.GetObjectControl(id).SetObjectData(data, false);
                    page.UpdatePreview();
                }
                UndoManager.Page().EndOperation();
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
        }


        /// <summary>
        /// レイアウト操作版
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="infoData"></param>
        public void DrawTextPropertyChange(ObjectId id, TextInfoData infoData)
        {
            try
            {
                if (IsDummyMode) return;
                // Requires a text id. The changes are drawn through UpdateControl without a commit
                // or an undo operation.
                if (id == null || id.ObjectType != Types.ObjectTypes.Text) throw new SHPenException(SHPenException.Errors.Parameter);
                IObjectControl control = page.GetObjectControl(id);
                TextData data = control.GetObjectData(true) as TextData;
                if (data != null)
                {
                    data.Text = infoData.Text;
                    data.FontColor.Color = infoData.FontColor;
                    data.FontName = infoData.FontName;
                    data.FontSize = infoData.FontSize;
                    data.FontBold = infoData.FontBold;
                    data.FontItalic = infoData.FontItalic;
                    data.FontUnderline = infoData.FontUnderline;
                    data.Opacity = infoData.Opacity;
                    data.BackgroundColor.Color = infoData.BackgroundColor;
                    // Width and height both have to be nonzero for the text to be moved or
                    // resized.
                    if (infoData.Rectangle.Width != 0 && infoData.Rectangle.Height != 0)
                        data.ObjectRect = infoData.Rectangle;
                    control.UpdateControl(data);
                }
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// レイアウト操作版
        /// </summary>
        /// <param name="id"></param>
        /// <param name="control"></param>
        /// <param name="textInfo"></param>
        /// <returns></returns>
        private TextData ChangeObjectTextProperty(ObjectId id, IObjectControl control, NullableTextInfoData textInfo)
        {
            TextData data = control.GetObjectData(true) as TextData;
            TextInfoData atr = GetObjectTextProperty(id, control);
            if (data != null && atr != null)
            {
                // Each null field in textInfo keeps the object's current value.
                data.Text = textInfo.Text != null ? textInfo.Text : atr.Text;
                data.Opacity = textInfo.Opacity != null ? (double)textInfo.Opacity : atr.Opacity;
                Color color = textInfo.FontColor != null ? (Color)textInfo.FontColor : atr.FontColor;
                // Font color alpha is derived from the opacity: 0.25 gives 63.
                color.A = (byte)(data.Opacity * 255);
                data.FontColor.Color = color;
                data.FontName = textInfo.FontName != null ? textInfo.FontName : atr.FontName;
                data.FontSize = textInfo.FontSize != null ? (double)textInfo.FontSize : atr.FontSize;
                data.FontBold = textInfo.FontBold != null ? (bool)textInfo.FontBold : atr.FontBold;
                data.FontItalic = textInfo.FontItalic != null ? (bool)textInfo.FontItalic : atr.FontItalic;
                data.FontUnderline = textInfo.FontUnderline != null ? (bool)textInfo.FontUnderline : atr.FontUnderline;
                data.BackgroundColor.Color = textInfo.BackgroundColor != null ? (Color)textInfo.BackgroundColor : atr.BackgroundColor;
                // A null rectangle leaves the rect as it was.
                data.ObjectRect = textInfo.Rectangle != null ? (Rect)textInfo.Rectangle : data.ObjectRect;
                control.UpdateControl(data);
            }
            return data;
        }

        /// <summary>
        /// オブジェクト操作
        /// </summary>
        /// <param name="id">オブジェクトID</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        /// <returns>オブジェクトの線の書式情報</returns>
        public LineInfoData GetObjectLineProperty(ObjectId id)
        {
            try
            {
                if (IsDummyMode) return null;
                // The id is expected to refer to a line control.
                LineControl control = page.GetObjectControl(id) as LineControl;
                LineData data = control.GetObjectData(true) as LineData;

                if (data != null)
                {
                    Point startPoint = new Point();
                    Point point = new Point();
                    // The control reports its endpoints in page canvas coordinates; they are
                    // translated into this canvas, so callers get display coordinates.
                    control.GetStartEndPoint(ref startPoint, ref point);
                    startPoint = pageCanvas.TranslatePoint(startPoint, this);
                    point = pageCanvas.TranslatePoint(point, this);
                    return new LineInfoData(data, startPoint, point);
                }
                return null;
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// オブジェクト操作
        /// </summary>
        /// <param name="id">オブジェクトID</param>
        /// <param name="infoData">線の書式情報</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        public void SetObjectLineProperty(ObjectId id, LineInfoData infoData)
        {
            try
            {
                if (IsDummyMode) return;
                if (infoData == null) throw new SHPenException(SHPenException.Errors.Parameter);
                UpdateEraser();
                UndoManager.Page().StartOperation(GetPageId().ParentId, false);
                // ChangeObjectLineProperty redraws the control, and SetObjectData then commits the
                // same data inside the undo operation.
                page.GetObjectControl(id).SetObjectData(ChangeObjectLineProperty(id, infoData), false);
                UndoManager.Page().EndOperation();
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// レイアウト操作版
        /// </summary>
        /// <param name="id"></param>
        /// <param name="infoData"></param>
        public void DrawLinePropertyChange(ObjectId id, LineInfoData infoData)
        {
            try
            {
                if (IsDummyMode) return;
                // Redraws the line with the new properties; the data is not committed through
                // SetObjectData here.
                UndoManager.Page().StartOperation(GetPageId().ParentId, true);
                this.ChangeObjectLineProperty(id, infoData);
                UndoManager.Page().EndOperation();
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// オブジェクト操作
        /// </summary>
        /// <param name="id">オブジェクトID</param>
        /// <param name="infoData">線の書式情報</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        private LineData ChangeObjectLineProperty(ObjectId id, LineInfoData infoData)
        {
            LineData data = page.GetObjectControl(id).GetObjectData(true) as LineData;
            if (data != null)
            {
                data.LineColor.Color = infoData.LineColor;
                data.StyleStart = infoData.StyleStart;
                data.StyleMiddle = infoData.StyleMiddle;
                data.StyleEnd = infoData.StyleEnd;
                data.Thickness = infoData.Thickness;

                LineControl control = page.GetObjectControl(id) as LineControl;

                // Endpoints are applied only when all four coordinates are numbers. A NaN in any
                // of them keeps the current geometry, and only style, color and thickness change.
                if (!double.IsNaN(infoData.X1) && !double.IsNaN(infoData.Y1) &&
                    !double.IsNaN(infoData.X2) && !double.IsNaN(infoData.Y2))
                {
                    // Endpoints arrive in display coordinates and are mapped onto the page.
                    Point p1 = GetPageCanvasPoint(new Point(infoData.X1, infoData.Y1));
                    Point p2 = GetPageCanvasPoint(new Point(infoData.X2, infoData.Y2));
                    control.UpdateControl(data, p1, p2);
                }
                else
                {
                    control.UpdateControl(data);
                }

                page.UpdatePreview();
            }
            return data;
        }

        /// <summary>
        /// オブジェクト操作
        /// </summary>
        /// <param name="id">オブジェクトID</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        /// <returns>オブジェクトの図形の書式情報</returns>
        public FigureInfoData GetObjectFigureProperty(ObjectId id)
        {
            try
            {
                if (IsDummyMode) return null;
                FigureData data = page.GetObjectControl(id).GetObjectData(true) as FigureData;
                if (data != null)
                {
                    return new FigureInfoData(data);
                }
                return null;
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// オブジェクト操作
        /// </summary>
        /// <param name="id">オブジェクトID</param>
        /// <param name="infoData">図形の書式情報</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        public void SetObjectFigureProperty(ObjectId id, FigureInfoData infoData)
        {
            try
            {
                if (IsDummyMode) return;
                if (infoData == null) throw new SHPenException(SHPenException.Errors.Parameter);
                UpdateEraser();
                UndoManager.Page().StartOperation(GetPageId().ParentId, false);
                // ChangeObjectFigureProperty redraws the figure, and SetObjectData then commits
                // the same data inside the undo operation.
                page.GetObjectControl(id).SetObjectData(ChangeObjectFigureProperty(id, infoData), false);
                UndoManager.Page().EndOperation();
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// レイアウト操作版
        /// </summary>
        /// <param name="id"></param>
        /// <param name="infoData"></param>
        public void DrawFigurePropertyChange(ObjectId id, FigureInfoData infoData)
        {
            try
            {
                if (IsDummyMode) return;
                // Preview only: the figure is redrawn without SetObjectData or an undo operation.
                ChangeObjectFigureProperty(id, infoData);
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
            
        }
    
        /// <summary>
        /// オブジェクト操作
        /// </summary>
        /// <param name="id">オブジェクトID</param>
        /// <param name="infoData">図形の書式情報</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        private FigureData ChangeObjectFigureProperty(ObjectId id, FigureInfoData infoData)
        {
            FigureData data = page.GetObjectControl(id).GetObjectData(true) as FigureData;
            if (data != null)
            {
                // Type, colors, middle style, thickness and opacity are copied over; the rect is
                // not touched.
                data.Figuretype = infoData.Figuretype;
                data.LineColor.Color = infoData.LineColor;
                data.FillColor.Color = infoData.BackColor;
                data.StyleMiddle = infoData.StyleMiddle;
                data.Thickness = infoData.Thickness;
                data.Opacity = infoData.Opacity;
                page.GetObjectControl(id).UpdateControl(data);

                page.UpdatePreview();
            }
            return data;
        }


        /// <summary>
        /// オブジェクト操作
        /// </summary>
        /// <param name="id">オブジェクトID</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        /// <returns>オブジェクトの画像の書式情報</returns>
        public ImageInfoData GetObjectImageProperty(ObjectId id)
        {
            try
            {
                if (IsDummyMode) return null;
                ImageData data = page.GetObjectControl(id).GetObjectData(true) as ImageData;
                if (data != null)
                {
                    return new ImageInfoData(data);
                }
                return null;
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// オブジェクト操作
        /// </summary>
        /// <param name="id">オブジェクトID</param>
        /// <param name="imageInfo">画像の書式情報</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        public void SetObjectImageProperty(ObjectId id, ImageInfoData imageInfo)
        {
            try
            {
                if (IsDummyMode) return;
                UpdateEraser();
                UndoManager.Page().StartOperation(GetPageId().ParentId, false);
                ImageData data = page.GetObjectControl(id).GetObjectData(true) as ImageData;
                if (data != null)
                {
                    // Rect, magnification and trim are copied into new values, and TrimedImage is
                    // cleared together with the new TrimedRect.
                    data.ObjectRect = new Rect(imageInfo.Rectangle.X, imageInfo.Rectangle.Y, imageInfo.Rectangle.Width, imageInfo.Rectangle.Height);
                    data.Magnification = new Dimension(imageInfo.ScaleX, imageInfo.ScaleY);
                    data.TrimedRect = new Rect(imageInfo.TrimedRect.X, imageInfo.TrimedRect.Y, imageInfo.TrimedRect.Width, imageInfo.TrimedRect.Height);
                    data.TrimedImage = null;
                    page.GetObjectControl(id).SetObjectData(data, false);
                    page.UpdatePreview();
                }
                UndoManager.Page().EndOperation();
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// プロパティの変更をキャンセルする
        /// </summary>
        /// <returns>プロパティ変更の適応前に戻す</returns>
        public void CancelPropertyChange(Collection<ObjectId> ids)
        {
            try
            {
                if (IsDummyMode) return;
                foreach (ObjectId id in ids)
                {
                    // Redraws each control, or each descendant of a group, from its stored data,
                    // which drops any look applied by the Draw...PropertyChange methods.
                    IObjectControl control = page.GetObjectControl(id);
                    if (control.GetChildren() != null)
                    {
                        foreach (IObjectControl ctrl in control.GetAllChildrenWithoutParentControl())
                        {
                            ctrl.UpdateControl(ctrl.GetObjectData(true));
                        }
                    }
                    else
                    {
                        control.UpdateControl(control.GetObjectData(true));
                    }
                }
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// オブジェクトを見えないようにする
        /// </summary>
        /// <param name="id">オブジェクトID</param>
        /// <param name="visibility">変更する見え方</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        public void SetObjectVisibility(ObjectId id, Visibility visibility)
        {
            try
            {
                if (IsDummyMode) return;
                // Changes only the UI element's visibility; the object data and undo history are
                // left untouched.
                page.GetObjectControl(id).GetUIElement().Visibility = visibility;
                page.UpdatePreview();
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        #endregion

        #region Operation

        /// <summary>
        /// 描画領域の指定した位置にオブジェクトが存在するかを返す
        /// </summary>
        /// <param name="point">検索したい位置</param>
        /// <param name="diameter">当り判定の直径値</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        /// <returns>検索した位置の最表面にあるオブジェクト情報を返す</returns>
        public OperationObjects GetHitObject(Point point, double diameter)
        {
            try
            {
                if (IsDummyMode) return null;
                // The diameter has to be a positive number.
                if (double.IsNaN(diameter) || diameter <= 0) throw new SHPenException(SHPenException.Errors.Parameter);
                // A square hit area centered on the point: point (100,100) with diameter 60 gives
                // (70,70,60,60) in display coordinates.
                Rect rect = new Rect(point.X - (diameter / 2), point.Y - (diameter / 2), diameter, diameter);
                // hitObjectList is shared state: it is cleared here and filled by HitTestResult
                // during the HitTest call.
                hitObjectList.Clear();
                rect = GetPageCanvasRect(rect);
                point = GetPageCanvasPoint(point);
                // In point mode HitTestResult adds every object touched, without the intersection
                // filter used for rect and lasso tests.
                hitTestType = HitTestType.Point;
                RectangleGeometry circle = new RectangleGeometry(rect);
                VisualTreeHelper.HitTest(editCanvas, null, new HitTestResultCallback(HitTestResult), new GeometryHitTestParameters(circle));
                hitTestType = HitTestType.None;

                // Pens are then tested again against their strokes, using the page-space point and
                // the same diameter.
                OperationObjects ret = DoHitTestForPen(point, diameter);

                // When there is more than one hit, the list is reordered by object order.
                if (ret.Count > 1) { ret = new OperationObjects(ret.SortedObjectOrder()); }
                return ret;
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// 領域の中にあるオブジェクトを調べる
        /// </summary>
        /// <param name="area">検索したい領域</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        /// <returns>検索した領域と接するオブジェクトの情報を返す</returns>
        public OperationObjects GetHitObject(Rect area)
        {
            try
            {
                if (IsDummyMode) return null;
                hitObjectList.Clear();
                area = GetPageCanvasRect(area);
                // In rect mode a non-pen object crossed by the area's edge is kept only when it is
                // thinner than its line thickness; pens have to lie fully inside.
                hitTestType = HitTestType.Rect;
                RectangleGeometry roundRect = new RectangleGeometry(area);
                VisualTreeHelper.HitTest(editCanvas, null, new HitTestResultCallback(HitTestResult), new GeometryHitTestParameters(roundRect));
                hitTestType = HitTestType.None;
                OperationObjects ret = DoHitTestForPen(area);

                if (ret.Count > 1) { ret = new OperationObjects(ret.SortedObjectOrder()); }
                return ret;
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// 投げ縄の中にあるオブジェクトを調べる
        /// </summary>
        /// <param name="area">検索したストローク範囲</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        /// <returns>検索したストローク範囲と接するオブジェクトの情報を返す</returns>
        public OperationObjects GetHitObject(Stroke area)
        {
            try
            {
                if (IsDummyMode) return null;
                if (area == null) throw new SHPenException(SHPenException.Errors.Parameter);
                hitObjectList.Clear();
                area = GetPageCanvasStroke(area);
                // A lasso needs at least three points; with fewer, the visual hit test is skipped
                // and the result is empty.
                if (area.StylusPoints.Count >= 3)
                {
                    // The lasso points are joined by quadratic Bezier segments into a closed
                    // figure that starts at the first point.
                    PolyQuadraticBezierSegment pqbs = new PolyQuadraticBezierSegment(convertStylusPointCollectionToPointCollection(area.StylusPoints), false);
                    PathSegmentCollection psc = new PathSegmentCollection();
                    psc.Add(pqbs);
                    PathFigure pf = new PathFigure(pqbs.Points[0], psc, true);
                    PathGeometry pg = new PathGeometry(new PathFigureCollection() { pf });
                    hitTestType = HitTestType.Lasso;
                    VisualTreeHelper.HitTest(editCanvas, null, new HitTestResultCallback(HitTestResult), new GeometryHitTestParameters(pg));
                    hitTestType = HitTestType.None;
                }

                OperationObjects ret = DoHitTestForPen(area);

                if (ret.Count > 1) { ret = new OperationObjects(ret.SortedObjectOrder()); }
                return ret;
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// オブジェクトへの範囲外にある操作を直接行う
        /// </summary>
        /// <param name="operation">操作情報</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        public void Operate(OperationObjects operation)
        {
            try
            {
                if (IsDummyMode) return;
                if (operation == null) throw new SHPenException(SHPenException.Errors.Parameter);
                UpdateEraser();
                UndoManager.Page().StartOperation(GetPageId().ParentId, false);
                foreach (ObjectInfoData info in operation)
                {
                    // A zero scale on either axis rejects the whole operation and cancels
                    // everything already applied.
                    if (info.ScaleX == 0 || info.ScaleY == 0) throw new SHPenException(SHPenException.Errors.Parameter);
                    double w = SHPenController.GetInstance().GetBasicInfoData().MinObjectSize.Width;
                    double h = SHPenController.GetInstance().GetBasicInfoData().MinObjectSize.Height;
                    double f = SHPenController.GetInstance().GetBasicInfoData().MinFontSize;
                    // page.CheckScaleValue receives the minimum object size and minimum font size
                    // before the operation is applied.
                    page.CheckScaleValue(info, w, h, f);
                    page.OperateObject(info);
                }
                page.UpdatePreview();
                UndoManager.Page().EndOperation();
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// 表示モードへの切り替え
        /// </summary>
        public void ChangeViewMode(bool toViewMode)
        {
            if (IsDummyMode) return;
            try
            {
                // Every instance shares this semaphore; releasing it in finally keeps it usable
                // after an exception.
                semaphore.WaitOne();
                ChangeViewModeSub(toViewMode);
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
            finally
            {
                semaphore.Release();
            }
        }

        private void ChangeViewModeSub(bool toViewMode)
        {
            if (toViewMode)
            {
                // Already in view mode means there is nothing to do. Otherwise the live page is
                // replaced by a snapshot rendered at the current scale and position.
                if (!Children.Contains(viewModeImage))
                {
                    Children.Clear();
                    viewModeImage.Source = null;
                    viewModeImage.Source = GetCanvasPreview();
                    Children.Add(viewModeImage);
                }
            }
            else
            {
                // Back in edit mode the page canvas is attached again, and scale and scroll
                // position are reapplied so it appears as before.
                if (!Children.Contains(pageCanvas))
                {
                    Children.Clear();
                    viewModeImage.Source = null;
                    Children.Add(pageCanvas);

                    page.ChangeScale(scale);
                    InkCanvas.SetLeft(pageCanvas, pagePosition.X);
                    InkCanvas.SetTop(pageCanvas, pagePosition.Y);
                }
            }
        }

        #endregion

        #region CanvasMethod

        /// <summary>
        /// ハイライト操作
        /// </summary>
        //　first Dictionary key param is the target object id
        //　second Dictionary value param is target object's rear(alternative) color.
        public void HighlightObject(Dictionary<ObjectId, System.Windows.Media.Brush> highlights)
        {
            try
            {
                if (IsDummyMode) return;
                if (highlights == null) throw new SHPenException(SHPenException.Errors.Parameter);
                // Each id maps to the brush used as that object's rear color while it is
                // highlighted.
                page.SetHighlight(true, highlights);
                page.UpdatePreview();
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// ハイライトをキャンセル
        /// </summary>
        public void CancelHighlightObject(Collection<ObjectId> objectId)
        {
            try
            {
                if (IsDummyMode) return;
                if (objectId == null) throw new SHPenException(SHPenException.Errors.Parameter);

                //Rear color should not affect hilight turn off. So Brush would be null.
                Dictionary<ObjectId, System.Windows.Media.Brush> highlights = new Dictionary<ObjectId, System.Windows.Media.Brush>();
                foreach (var item in objectId)
                { highlights.Add(item, null); }

                page.SetHighlight(false, highlights);
                page.UpdatePreview();
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// ハイライトをキャンセル
        /// </summary>
        public void CancelAllHighlightObject()
        {
            try
            {
                if (IsDummyMode) return;
                // Unlike the two methods above, no preview refresh follows.
                page.CancelAllHighlight();
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// ページのビットマップイメージを取得
        /// </summary>
        /// <returns></returns>
        public BitmapSource GetPagePreview()
        {
            try
            {
                if (IsDummyMode) return null;
                return page.GetDrawBitmapWithHighlight();
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// ページのプレビューを設定する
        /// </summary>
        /// <param name="pagePreview"></param>
        public void SetPagePreview(BitmapSource bitmapSource)
        {
            try
            {
                page.SetDrawBitmap(bitmapSource);
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// ＰageCanvasの描画ビットマップ、消しゴム操作用ビットマップを破棄する
        /// </summary>
        public void ClearPagePreview()
        {
            try
            {
                // Does nothing when no page is open.
                if (page != null)
                {
                    page.ClearPreview();
                }
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// 消しゴムに反応しないオブジェクト以外のビットマップイメージを取得
        /// </summary>
        /// <returns>ビットマップイメージ</returns>
        public BitmapSource GetPagePreviewWithoutErasableObject()
        {
            try
            {
                if (IsDummyMode) return null;
                return page.GetPreviewWithoutErasableObject();
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        //ページの非消去対象のビットマップイメージを取得
        public BitmapSource GetPagePreviewWithoutErasableObjectForOverlayMode()
        {
            try
            {
                if (IsDummyMode) return null;
                return page.GetPreviewWithoutErasableObject();
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// 消しゴムの影響を受けないオブジェクトのビットマップが書き換わったか
        /// </summary>
        /// <returns></returns>
        public int IsPageNonErasableUpdated()
        {
            if (IsDummyMode) return -1; //値を戻せないので別途対応
            return page.IsUpdateEraserImageInt;
        }

        /// <summary>
        /// キャンバスのプレビューを取得する
        /// </summary>
        /// <returns></returns>
        public BitmapSource GetCanvasPreview()
        {
            if (IsDummyMode) return null;
            BitmapSource ret = null;
            Exception ex = null;
            // Up to three attempts; the first success ends the loop.
            for (int count = 0; count < 3; count++)
            {
                try
                {
                    ret = GetCanvasPreviewSub();
                }
                catch (Exception e)
                {
                    SHPenException.Get(e);
                    ex = e;
                    continue;
                }
                break;
            }
            // The last error is thrown only when every attempt failed.
            if ((ex != null) && (ret == null)) { throw SHPenException.Get(ex); }
            return ret;
        }

        /// <summary>
        /// キャンバスのプレビューを取得する (実処理)
        /// </summary>
        /// <returns></returns>
        private BitmapSource GetCanvasPreviewSub()
        {
            try
            {
                // Builds an offscreen InkCanvas that mirrors the live layout: a clone of the page
                // bitmap, scaled by scale and placed at pagePosition.
                InkCanvas preview = new InkCanvas();
                preview.Background = backgroundColor;
                Image newpage = new Image();
                newpage.Source = GetPagePreview().Clone() as BitmapSource;
                preview.Children.Add(newpage);
                newpage.RenderTransform = new ScaleTransform(scale, scale);
                InkCanvas.SetLeft(newpage, pagePosition.X);
                InkCanvas.SetTop(newpage, pagePosition.Y);
                // Arranging an element that is not in any window gives it a layout, so Render can
                // draw it at the canvas size.
                preview.Arrange(new Rect(0, 0, Width, Height));

                // Bitmap size is the canvas Width and Height truncated to integers, at the DPI
                // that DotsPerInch reports.
                RenderTargetBitmap rtb =
                new RenderTargetBitmap((int)Width, (int)Height,
                    DotsPerInch.X, DotsPerInch.Y, PixelFormats.Pbgra32);
                rtb.Render(preview);
                // Frozen, so the bitmap cannot change and can be used from other threads.
                rtb.Freeze();
                // Detaches the page image from the temporary canvas once rendering is done.
                preview.Children.Remove(newpage);
                return rtb;
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// サイズを変更する
        /// </summary>
        /// <param name="size">指定するサイズ</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        public void Resize(Size size)
        {
            if (IsDummyMode) return;
            // Rejects NaN, double.MaxValue and sizes that are zero or negative.
            if (Double.IsNaN(size.Width) || Double.IsNaN(size.Height) || size.Width == Double.MaxValue || size.Height == Double.MaxValue || size.Width <= 0 || size.Height <= 0) throw new SHPenException(SHPenException.Errors.Parameter);
            Width = size.Width;
            Height = size.Height;
        }

        /// <summary>
        /// 拡大・縮小する
        /// </summary>
        /// <param name="scale">拡大・縮小する倍率</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        public void SetScale(double scale)
        {
            if (IsDummyMode) return;
            if (Double.IsNaN(scale) || scale == Double.MaxValue || scale <= 0) throw new SHPenException(SHPenException.Errors.Parameter);
            // The page is rescaled before the field changes, so a failure leaves scale at its old
            // value.
            page.ChangeScale(scale);
            this.scale = scale;
        }

        /// <summary>
        /// 移動する
        /// </summary>
        /// <param name="lefttop">移動したいマージン</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        public void Move(System.Drawing.Point lefttop)
        {
            if (IsDummyMode) return;
            // Positions the canvas through its left and top margin.
            Margin = new Thickness(lefttop.X, lefttop.Y, 0, 0);
        }

        /// <summary>
        /// オブジェクトをクリップボードに渡してコピーする
        /// </summary>
        /// <param name="ids">オブジェクトＩＤ</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        public void CopyObject(Collection<ObjectId> ids)
        {
            try
            {
                if (IsDummyMode) return;
                // A null or empty list does nothing.
                if ((ids != null) && (ids.Count() > 0))
                {
                    Collection<IObjectControl> items = new Collection<IObjectControl>();
                    foreach (ObjectId id in ids)
                    {
                        items.Add(page.GetObjectControl(id));
                    }
                    // Object data, a bitmap on a white background, a PNG image and text are all
                    // staged before SetClipboard writes them together.
                    ClipboardController.GetInstance().SetObjectData(items);
                    ClipboardController.GetInstance().SetImageData(GetObjectsImageWithBGWhite(ids));
                    ClipboardController.GetInstance().SetPngImageData(GetObjectsImage(ids));
                    ClipboardController.GetInstance().SetTextData(items);
                    ClipboardController.GetInstance().SetClipboard();
                }
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// オブジェクトをクリップボードに渡して切り取る
        /// </summary>
        /// <param name="ids">オブジェクトＩＤ</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        public void CutObject(Collection<ObjectId> ids)
        {
            try
            {
                if (IsDummyMode) return;
                if (ids == null) throw new SHPenException(SHPenException.Errors.Parameter);
                UpdateEraser();
                // Copies first, then calls RemoveObject, which has its own undo operation.
                CopyObject(ids);
                RemoveObject(ids);
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// クリップボードからオブジェクトを張り付ける
        /// </summary>
        /// <param name="point">張り付ける場所</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        public Collection<ObjectId> PasteObject(Point point)
        {
            try
            {
                if (IsDummyMode) return null;
                if (Double.IsNaN(point.X) || Double.IsNaN(point.Y)) throw new SHPenException(SHPenException.Errors.Parameter);
                UpdateEraser();
                // The paste point is mapped to page coordinates before it is used.
                point = GetPageCanvasPoint(point);
                Collection<ObjectId> ret = new Collection<ObjectId>();
                Types.ClipboardDataTypes type = ClipboardController.GetInstance().GetClipboardDataType();
                // Only object data is pasted; any other clipboard type returns an empty
                // collection.
                switch (type)
                {
                    case Types.ClipboardDataTypes.Object:
                        Collection<ObjectValue> datalist = ClipboardController.GetInstance().GetData() as Collection<ObjectValue>;
                        if (MonitorManager.IsLimitedMemory(datalist))
                        {
                            throw new SHPenException(SHPenException.Errors.OutOfMemory);
                        }
                        ret = PasteObject(datalist, point);
                        break;
                    default:
                        break;
                }
                return ret;
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// コレクションからオブジェクトを張り付ける
        /// </summary>
        /// <param name="datalist">オブジェクト情報コレクション</param>
        /// <param name="point">張り付ける場所</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        private Collection<ObjectId> PasteObject(Collection<ObjectValue> values, Point point)
        {
            try
            {
                Collection<ObjectId> ret = new Collection<ObjectId>();
                if (values != null)
                {
                    int objectNum = 0;
                    int imageObjectNum = 0;
                    foreach (ObjectValue value in values)
                    {
                        // Counts leaf objects and image objects across all values, so both limits
                        // are checked before anything is created.
                        objectNum += value.GetChildCountWithoutGroup();
                        imageObjectNum += value.GetImageChildCount();
                    }
                    if (!CanCreateObject(objectNum)) throw new SHPenException(SHPenException.Errors.ObjectCountOver);
                    if (!CanCreateImageObject(imageObjectNum)) throw new SHPenException(SHPenException.Errors.ImageObjectCountOver);
                    UpdateEraser();
                    Collection<IObjectControl> controls = new Collection<IObjectControl>();

                    UndoManager.Page().StartOperation(GetPageId().ParentId, false);
                    // Pasted in ascending original order, each taking the next free order, so the
                    // relative stacking is kept and everything lands on top.
                    foreach (ObjectValue value in values.OrderBy(x => x.Data.Order))
                    {
                        // Works on a clone, so the values stay unchanged for later pastes.
                        ObjectValue newval = value.Clone() as ObjectValue;
                        if (newval != null)
                        {
                            newval.Data.Order = this.GetNextOrder();
                            ObjectId id = page.CreateObjectFromObjectValue(newval, true, true);
                            if (id != null)
                                ret.Add(id);
                            controls.Add(page.GetObjectControl(id));
                        }
                    }

                    //数値誤差が出ないように再描画されたものから、Rectバウンディングボックスを計算する(なので最後に算出している)
                    Rect rect = ObjectControlUtility.GetRect(controls);
                    // The offset moves the bounding box's top-left to the paste point: a box at
                    // (200,100) and a point (50,60) give (-150,-40).
                    double xOffset = point.X - rect.X;
                    double yOffset = point.Y - rect.Y;

                    foreach (IObjectControl control in controls)
                    {
                        //保持したRectからだとズレが生じるためちゃんと更新する
                        Rect ctrlRect = control.GetObjectRect();
                        ctrlRect.Offset(xOffset, yOffset);
                        // Every control moves by the same offset, which keeps the layout of the
                        // pasted set.
                        control.Move(ctrlRect, false);
                    }

                    page.UpdatePreview();
                    UndoManager.Page().EndOperation();
                }
                return ret;
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// オブジェクトの複製を作る(クリップボードは使わない)
        /// </summary>
        /// <param name="ids">オブジェクトＩＤ</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        public Collection<ObjectId> DuplicateObject(Point point, Collection<ObjectId> ids)
        {
            try
            {
                if (IsDummyMode) return null;
                if (ids == null) throw new SHPenException(SHPenException.Errors.Parameter);
                if (ids.Where(x => x == null).Count() != 0) throw new SHPenException(SHPenException.Errors.Parameter);
                if (ids.Count() == 0) throw new SHPenException(SHPenException.Errors.Parameter);
                if (Double.IsNaN(point.X) || Double.IsNaN(point.Y)) throw new SHPenException(SHPenException.Errors.Parameter);
                
                UpdateEraser();
                point = GetPageCanvasPoint(point);
                Collection<ObjectId> ret = new Collection<ObjectId>();
                if ((ids != null) && (ids.Count() > 0))
                {
                    int byteNum = 0;
                    Collection<IObjectControl> items = new Collection<IObjectControl>();
                    foreach (ObjectId id in ids)
                    {
                        IObjectControl control = page.GetObjectControl(id);
                        byteNum = control.GetObjectByte();
                        items.Add(control);
                    }
                    // Memory is checked before anything is copied.
                    if (MonitorManager.IsLimitedMemory(MonitorManager.GetMByte(byteNum)))
                    {
                        throw new SHPenException(SHPenException.Errors.OutOfMemory);
                    }
                    // Copies go straight through CreateCopyData and PasteObject without using the
                    // clipboard.
                    Collection<ObjectValue> copyItems = ClipboardController.CreateCopyData(items);
                    ret = PasteObject(copyItems, point);
                }
                return ret;
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }
        

        #endregion

        #region GetMethod

        /// <summary>
        /// オブジェクト選択時の操作効果範囲を取得する
        /// </summary>
        /// <param name="ids">オブジェクトID</param>
        /// <returns>オブジェクト操作範囲の情報を返す</returns>
        public OperationObjects GetOperationObject(Collection<ObjectId> ids)
        {
            try
            {
                if (IsDummyMode) return null;
                if (ids == null)
                {
                    // Null means every object on the page, in ascending order.
                    ids = page.GetObjectIds(Types.SortTypes.Ascending);
                }
                OperationObjects ret = new OperationObjects();
                foreach (ObjectId id in ids)
                {
                    ObjectInfoData data = page.GetObjectInfoData(id);
                    // Duplicates and ids without info are skipped.
                    if (data != null && !ret.Contains(data))
                    {
                        ret.Add(data);
                    }
                }
                return ret;
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        public Collection<SearchResultData> GetSortedSearchResultData(Collection<SearchResultData> data)
        {
            if (IsDummyMode) return null;
            return page.GetSortedSearchResultData(data);
        }

        #endregion

        #region 内部処理部分
        /// <summary>
        /// 消しゴムの反応をするか
        /// </summary>
        private void UpdateEraser()
        {
            //消しゴムに反応しないオブジェクトを管理するクラスのフラグ
            //消しゴムと反応するかしないかチェックし、違った場合は
            //消しゴムのプレビューを更新する
            if (page != null)
            {
                page.IsUpdateEraserImage = true;
            }
        }

        /// <summary>
        /// ストローク情報に変更があったか
        /// </summary>
        /// <param name="src">比較元</param>
        /// <param name="dst">比較先</param>
        /// <returns>ポイント情報に一致しないものがあったら true</returns>
        private bool IsStrokeCollectionChangeed(StrokeCollection src, StrokeCollection dst)
        {
            bool ret = false;
            // Different stroke counts mean a change. Otherwise strokes are compared pairwise by
            // index: point counts first, then each point's X and Y. Pressure and drawing
            // attributes are not compared.
            if (src.Count == dst.Count)
            {
                for (int i = 0; i < src.Count; i++)
                {
                    StylusPointCollection a = src[i].StylusPoints;
                    StylusPointCollection b = dst[i].StylusPoints;
                    if (a.Count != b.Count)
                    {
                        ret = true;
                    }
                    else
                    {
                        for (int j = 0; j < a.Count; j++)
                        {
                            StylusPoint x = a[j];
                            StylusPoint y = b[j];
                            if (x.X != y.X || x.Y != y.Y)
                            {
                                ret = true;
                                break;
                            }
                        }
                    }
                    if (ret == true) break;
                }
            }
            else
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// 次のオーダー値を返す
        /// </summary>
        /// <returns>次のオーダー値</returns>
        private int GetNextOrder()
        {
            try
            {
                return page.GetNextOrder();
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// スタイラス制御情報点の集合を点の集合に変換する
        /// </summary>
        /// <param name="spc">スタイラス制御情報点の集合</param>
        /// <returns>点の集合</returns>
        private PointCollection convertStylusPointCollectionToPointCollection(StylusPointCollection spc)
        {
            try
            {
                PointCollection ret = new PointCollection();
                foreach (StylusPoint sp in spc)
                {
                    ret.Add(sp.ToPoint());
                }
                return ret;
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// ペンデータを作成
        /// </summary>
        /// <param name="strokes">ストローク情報</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        /// <returns>ペンデータ情報</returns>
        private PenData CreatePenData(DrawingStrokeCollection strokes)
        {
            try
            {
                PenData penData = CreatePenData(strokes, GetNextOrder());
                // Uses the next free order. An empty stroke set becomes a Parameter error here,
                // while the overload below returns null for it.
                if (penData != null)
                {
                    return penData;
                }
                else
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// ペンデータを作成
        /// </summary>
        /// <param name="strokes">ストローク情報</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        /// <returns>ペンデータ情報</returns>
        private PenData CreatePenData(DrawingStrokeCollection strokes, int order)
        {
            try
            {
                //インクストローク要素の調べ
                if (strokes.strokes.Count <= 0)
                {
                    // Null tells callers such as the eraser that no ink remains.
                    return null;
                }
                //マーカーの調整
                if (strokes.PenType.Equals(Types.PenTypes.Marker))
                {
                    // Marker strokes are reduced to straight segments from their first to their
                    // last point. A single-point stroke keeps that point, and a stroke with no
                    // points is dropped.
                    StrokeCollection markers = new StrokeCollection();
                    foreach (var item in strokes.strokes)
                    {
                        StylusPointCollection stylusPoints = new StylusPointCollection();
                        if (item.StylusPoints.Count >= 1)
                        {
                            if (item.StylusPoints.Count < 2)
                            {
                                StylusPoint pen = item.StylusPoints.First();
                                stylusPoints.Add(pen);
                            }
                            else
                            {
                                StylusPoint pen = item.StylusPoints.First();
                                StylusPoint last = item.StylusPoints.Last();
                                stylusPoints.Add(pen);
                                stylusPoints.Add(last);
                            }
                            //Removeされている場合があるので代入を行う
                            Stroke marker = new System.Windows.Ink.Stroke(stylusPoints, item.DrawingAttributes);
                            markers.Add(marker);
                        }
                    }
                    //ストローク要素を更新
                    strokes.strokes.Clear();
                    // Replaces the caller's collection, so the caller's DrawingStrokeCollection
                    // now holds the reduced strokes.
                    strokes.strokes = markers;
                }

                // The first stroke's attributes define the whole pen. Opacity is its alpha over
                // 255, so A=128 gives about 0.5, and color and width come from it too.
                DrawingAttributes attribute = strokes.strokes[0].DrawingAttributes;
                PenData penData = new PenData(strokes.strokes.GetBounds(), new Dimension(1, 1), 0, attribute.Color.A / (double)255,
                                              order, DateTime.UtcNow.Ticks, strokes.PenType, new ColorData(attribute.Color),
                                              attribute.Width, String.Empty, new StrokeData(strokes.strokes), attribute.FitToCurve);
                penData.SetStylusTip();
                // After SetStylusTip the rect is reset to the bounds of the stored strokes.
                penData.ObjectRect = penData.Strokes.GetBounds();
                return penData;
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }
        
        /// <summary>
        /// 更新情報からオブジェクトを更新を行う
        /// </summary>
        /// <param name="updateDatas">更新するデータ</param>
        /// <exception cref="SHPenException">実行中に例外が発生した時</exception>
        /// <returns>削除したオブジェクトのID</returns>
        private Collection<ObjectId> UpdateObject(Dictionary<ObjectId, BaseData> updateDatas)
        {
            Collection<ObjectId> ret = new Collection<ObjectId>();
            try
            {
                // Null data means the object lost all its ink and is deleted; other entries are
                // updated in place. Only the deleted ids are returned.
                foreach (ObjectId o in updateDatas.Keys)
                {
                    BaseData data;
                    if (updateDatas.TryGetValue(o, out data))
                    {
                        if (data == null)
                        {
                            ret.Add(o);
                        }
                        else
                        {
                            page.UpdateObject(o, data);
                        }
                    }
                }
                page.DeleteObject(ret);
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
            return ret;
        }

        /// <summary>
        /// ヒットテスト時のコールバック
        /// </summary>
        /// <param name="result">ヒットテスト時の結果</param>
        /// <returns>処理続行・中止を戻り値として返す</returns>
        private HitTestResultBehavior HitTestResult(HitTestResult result)
        {
            try
            {
                // Stops the walk when no hit test is in progress.
                if (hitTestType == HitTestType.None)
                {
                    return HitTestResultBehavior.Stop;
                }
                // Walks up from the hit visual to the object it belongs to.
                ObjectInfoData data = GetHitObjectInfoData(result);
                if (data != null)
                {
                    GeometryHitTestResult geo = result as GeometryHitTestResult;
                    // Pens and point tests skip the filter below; pens are checked later by
                    // DoHitTestForPen.
                    if (geo != null && hitTestType != HitTestType.Point && data.Id.ObjectType != Types.ObjectTypes.Pen)
                    {
                        switch (geo.IntersectionDetail)
                        {
                            // The object lies fully inside the area and is added.
                            case IntersectionDetail.FullyInside:
                                break;
                            case IntersectionDetail.Intersects:
                                // ヒットしている図形、線の枠線のサイズ
                                double strokeThicknessWidth = SHPenController.GetInstance().GetBasicInfoData().MinObjectSize.Width;
                                double strokeThicknessHeight = SHPenController.GetInstance().GetBasicInfoData().MinObjectSize.Height;

                                // The defaults above are the minimum object size. A figure
                                // replaces both with its outline thickness, and a line replaces
                                // only the height with its thickness.
                                if (data.Id.ObjectType == Types.ObjectTypes.Figure)
                                {
                                    var figureData = page.GetObjectControl(data.Id).GetObjectData(true) as FigureData;
                                    if (figureData != null)
                                    {
                                        strokeThicknessWidth = figureData.Thickness;
                                        strokeThicknessHeight = figureData.Thickness;
                                    }
                                }
                                if (data.Id.ObjectType == Types.ObjectTypes.Line)
                                {
                                    var lineData = page.GetObjectControl(data.Id).GetObjectData(true) as LineData;
                                    if (lineData != null)
                                    {
                                        //線の横幅はないため、strokeThicknessHeightのみ設定する
                                        strokeThicknessHeight = lineData.Thickness;
                                    }
                                }
                            
                                // Figureオブジェクト、Lineオブジェクトの枠線が、Rectの面積より大きい場合はオブジェクトに含める
                                // 判定を上記の設定値を利用するようにした
                                if ( ((data.Rectangle.Width >= strokeThicknessWidth)&&(data.Rectangle.Height >= strokeThicknessHeight)))
                                {                                    
                                    // Reached when the rect is at least the threshold in both
                                    // directions: an object that the area's edge only crosses is
                                    // left out. Thinner ones, such as a line whose rect is 3 high
                                    // with thickness 5, fall through and are added.
                                    return HitTestResultBehavior.Continue;
                                }
                                break;
                            // Any other intersection detail, such as the area lying inside the
                            // object, is ignored.
                            default:
                                return HitTestResultBehavior.Continue;
                        }
                    }
                    hitObjectList.Add(data);
                }
            }
            catch (Exception e)
            {
                // An error inside the callback is passed to SHPenException.Get and the walk
                // continues.
                SHPenException.Get(e);
            }
            return HitTestResultBehavior.Continue;
        }

        /// <summary>
        /// 消しゴムヒットテスト時のコールバック
        /// </summary>
        /// <param name="result">ヒットテスト時の結果</param>
        /// <returns>処理続行・中止を戻り値として返す</returns>
        private HitTestResultBehavior EraseHitTestResult(HitTestResult result)
        {
            try
            {
                ObjectId oId = null;
                UIElement uie = null;

                //子供、子のglandに属するか
                var visualHit = result.VisualHit;
                // Climbs from the hit visual toward the edit layer until it reaches an InkCanvas,
                // which is how pen objects are drawn. A hit outside any InkCanvas yields no id.
                do
                {
                    uie = visualHit as UIElement;
                    if ((uie == null) || (visualHit.Equals(editCanvas))) { break; }
                    if (uie as InkCanvas != null)
                    {
                        oId = page.GetObjectId(uie);
                        break;
                    }
                    visualHit = VisualTreeHelper.GetParent(visualHit);
                    if (visualHit == null) { break; }
                }while (visualHit != null);

                //hiteraseList[key]注意
                if ((oId != null) && !hitEraseList.ContainsKey(oId))
                {
                    // Each pen is recorded once with its InkCanvas, however many visuals inside it
                    // were hit.
                    hitEraseList.Add(oId, uie);
                }
            }
            catch (Exception e)
            {
                SHPenException.Get(e);
            }
            return HitTestResultBehavior.Continue;
        }

        /// <summary>
        /// ヒットテスト結果から情報を抜き出す
        /// </summary>
        /// <param name="result">ヒットテスト時の結果</param>
        /// <returns>ヒットテスト結果の情報</returns>
        private ObjectInfoData GetHitObjectInfoData(HitTestResult result)
        {
            ObjectInfoData ret = null;
            try
            {
                var visualHit = result.VisualHit;
                
                do
                {                                               
                    UIElement uie = visualHit as UIElement;
                    // Reaching the edit layer, or a visual that is not a UIElement, ends the walk
                    // with no object.
                    if ((uie == null) || (visualHit.Equals(editCanvas))) {  return null; }

                    ret = page.GetObjectInfoDataWithoutImage(uie);
                    
                    // Stops at the first ancestor the page knows that is not already listed, so an
                    // object that was already hit is not added again.
                    if (ret != null && !hitObjectList.ContainsObject(ret.Id)) { break; }
                    visualHit = VisualTreeHelper.GetParent(visualHit);                    
                } while (visualHit != null);
            }
            catch (Exception e)
            {
                SHPenException.Get(e);
                return ret;
            }
            return ret;
        }
                
        /// <summary>
        /// Pen Data 作成
        /// </summary>
        /// <param name="area">判定するエリア</param>
        /// <returns>データ作成にヒットしたデータ</returns>
        private OperationObjects DoHitTestForPen(object area, double diameter = double.NaN)
        {
            //pen（ペン）以外のものはそのまま加える
            //ペンの場合は全範囲外に何か出ていたら登録しない
            OperationObjects ret = new OperationObjects();
            // Non-pen objects from the visual hit test are kept as they are; pens also have to
            // pass the stroke test that matches the area's type.
            foreach (ObjectInfoData data in hitObjectList)
            {
                bool isadd = false;
                if (data.Id.ObjectType == Types.ObjectTypes.Pen)
                {
                    PenControl pen = page.GetObjectControl(data.Id) as PenControl;
                    if (area is Point) { isadd = IsHitInPenObject(pen, (Point)area, diameter); }
                    else if (area is Rect) { isadd = IsHitInPenObject(pen, (Rect)area); }
                    else if (area is Stroke) { isadd = IsHitInPenObject(pen, (Stroke)area); }
                }
                else { isadd = true; }

                if (isadd)
                {
                    // Info is fetched again with page.GetObjectInfoData, the variant that includes
                    // image data, for the returned list.
                    ObjectInfoData addInfoData = page.GetObjectInfoData(data.Id);
                    ret.Add(addInfoData);
                }
            }
            return ret;
        }

        /// <summary>
        /// Pen Objectに ヒット情報があるか
        /// </summary>
        /// <param name="penControl">判定する pen Control</param>
        /// <param name="area">判定するエリア</param>
        /// <param name="diameter">判定の直径値</param>
        /// <returns>データ作成にヒットしたならTrue</returns>
        private bool IsHitInPenObject(PenControl penControl, Point p, double diameter)
        {
            InkCanvas temp = penControl.GetUIElement() as InkCanvas;
            // Converts to the InkCanvas's local space by subtracting its Canvas left and top.
            Point pos = new Point(p.X - Canvas.GetLeft(temp), p.Y - Canvas.GetTop(temp));
            StrokeCollection strokes = GetStrokes(temp);
            // A NaN diameter means an exact point test; otherwise any stroke within the diameter
            // counts.
            if (double.IsNaN(diameter))
            {
                if (strokes.HitTest(pos).Count > 0) return true;
            }
            else
            {
                if ((strokes.HitTest(pos, diameter)).Count > 0) return true;
            }
            return false;
        }

        /// <summary>
        /// Pen Objectに ヒット情報があるか
        /// </summary>
        /// <param name="penControl">判定する pen Control</param>
        /// <param name="area">判定するエリア</param>
        /// <returns>データ作成にヒットしたならTrue</returns>
        private bool IsHitInPenObject(PenControl penControl, Rect area)
        {
            InkCanvas temp = penControl.GetUIElement() as InkCanvas;
            Rect rect = new Rect(area.Left - Canvas.GetLeft(temp), area.Top - Canvas.GetTop(temp), area.Width, area.Height);
            // The 100 percent threshold means every stroke of the pen has to lie fully inside the
            // rect; a single stroke outside excludes the pen.
            return (GetStrokes(temp).HitTest(rect, 100).Count == temp.Strokes.Count);                
        }

        /// <summary>
        /// Pen Objectに ヒット情報があるか
        /// </summary>
        /// <param name="penControl">判定する pen Control</param>
        /// <param name="area">判定するエリア</param>
        /// <returns>データ作成にヒットしたならTrue</returns>
        private bool IsHitInPenObject(PenControl penControl, Stroke area)
        {
            InkCanvas temp = penControl.GetUIElement() as InkCanvas;
            //ヒットテスト用のStrokeCollectionを作成
            PointCollection pc = new PointCollection();
            foreach (StylusPoint sp in area.StylusPoints)
            {
                Point p = new Point(sp.X - Canvas.GetLeft(temp), sp.Y - Canvas.GetTop(temp));
                pc.Add(p);
            }
            // The same rule applies to a lasso: every stroke has to lie entirely inside the lasso
            // points.
            return (GetStrokes(temp).HitTest(pc, 100).Count == temp.Strokes.Count);

        }

        /// <summary>
        /// InkCanvas の描画変換を適用したストロークを取得
        /// </summary>
        /// <param name="target">入力パラメータ</param>
        /// <returns>変換後のストローク</returns>
        private StrokeCollection GetStrokes(InkCanvas target)
        {
            StrokeCollection ret = target.Strokes.Clone();
            foreach (System.Windows.Ink.Stroke stroke in ret)
            {
                // Applies the InkCanvas render transform to clones, so hit tests use the strokes
                // as drawn, scaling included, while the live strokes stay untouched.
                stroke.Transform(target.RenderTransform.Value, true);
            }
            return ret;
        }

        #region CreateObjects
        /// <summary>
        /// 入力されたオブジェクト情報の追加を行う
        /// </summary>
        /// <param name="component">オブジェクト情報</param>
        /// <exception cref="SHPenException">引数にnullが指定された時</exception>
        /// <returns>オブジェクトのID</returns>
        private ObjectId CreateObject(BaseData data, bool disableUndoSplitStroke = false)
        {
            try
            {

                // Groups are exempt from the limit check; any other object needs room for one
                // more.
                if (!(data is GroupData) && !CanCreateObject(1)) throw new SHPenException(SHPenException.Errors.ObjectCountOver);
                ObjectId id = page.CreateObject(data, disableUndoSplitStroke).GetObjectId();
                // Layout is updated right away so the new control has its size before the next
                // step.
                this.UpdateLayout();
                page.ClearPreview();

                // The counter and the queued message debounce preview refreshes. After three quick
                // creations the counter is 3; if the queued calls run after all three, they see 2,
                // 1 and 0 in turn, and only the last refreshes the preview and runs a garbage
                // collection.
                UpdateCount++;
                DataRequestThread.GetTask().SendMessage(() =>
                {
                    try
                    {
                        UpdateCount--;
                        // Skips the refresh if the page was closed before the message ran.
                        if (page == null) { return; }
                        if (UpdateCount <= 0)
                        {
                            page.UpdatePreview(null, id);
                            System.GC.Collect();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors in the queued step go to NoteManager's error dispatcher, because
                        // the caller has already returned.
                        NoteManager.GetInstance().ErrorDispatcher(ex);
                        return;
                    }
                });
                return id;
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }
        #endregion

        /// <summary>
        /// ペンのストローク情報に隙間がないように変換する
        /// </summary>
        /// <param name="penData">変換したいデータ</param>
        private static void ConvertPenStrokes(PenData penData)
        {
            double offsetX = penData.ObjectRect.X;
            double offsetY = penData.ObjectRect.Y;
            // Objects smaller than the minimum are widened around their center. With X=100, width
            // 10 and minimum 30, the offset and rect X become 90 and the width 30, so a point at
            // x=105 ends at 15, centered in the new width.
            double width = SHPenController.GetInstance().GetBasicInfoData().MinObjectSize.Width;
            double height = SHPenController.GetInstance().GetBasicInfoData().MinObjectSize.Height;
            if (penData.ObjectRect.Width < width)
            {
                offsetX -= (width - penData.ObjectRect.Width) / 2;
                penData.ObjectRect.X -= (width - penData.ObjectRect.Width) / 2;
                penData.ObjectRect.Width = width;
            }
            if (penData.ObjectRect.Height < height)
            {
                offsetY -= (height - penData.ObjectRect.Height) / 2;
                penData.ObjectRect.Y -= (height - penData.ObjectRect.Height) / 2;
                penData.ObjectRect.Height = height;
            }
            // The strokes are then shifted so the rect's top-left becomes their origin.
            StrokeCollection strokes = ConvertPenStroke(penData.Strokes, offsetX, offsetY);
            // Refills the existing stroke collection instead of replacing it.
            penData.Strokes.Clear();
            foreach (Stroke stroke in strokes)
            {
                penData.Strokes.Add(stroke);
            }
        }

        /// <summary>
        /// ペンのストローク情報に隙間がないように変換する
        /// </summary>
        /// <param name="strokes">変換したいストローク</param>
        /// <param name="offsetX">ページの原点から何ｐｘ右の領域に指定範囲の左上があるか</param>
        /// <param name="offsetY">ページの原点から何ｐｘ下の領域に指定範囲の左上があるか</param>
        /// <returns>変換後のストローク</returns>
        public static StrokeCollection ConvertPenStroke(StrokeCollection strokes, double offsetX, double offsetY)
        {
            try
            {
                if (strokes == null) throw new SHPenException(SHPenException.Errors.Parameter);
                StrokeCollection ret = new StrokeCollection();
                foreach (Stroke stroke in strokes)
                {
                    // Builds new strokes with the same point description and attributes, each
                    // point moved by minus the offsets: (120,40) with offsets (100,30) becomes
                    // (20,10). The input strokes are not changed.
                    StylusPointCollection spc = new StylusPointCollection(stroke.StylusPoints.Description);
                    for (int i = 0; i < stroke.StylusPoints.Count; i++)
                    {
                        StylusPoint p = stroke.StylusPoints[i];
                        p.X -= offsetX;
                        p.Y -= offsetY;
                        spc.Add(p);
                    }
                    ret.Add(new Stroke(spc, stroke.DrawingAttributes));
                }
                return ret;
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }
        #endregion

        #region Event
        private void SHPenCanvasUpdated()
        {
            try
            {
                if (OnSHPenCanvasUpdated != null)
                {
                    OnSHPenCanvasUpdated(this, null);
                }
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        private void OnObjectCanvavsUpdated(Object sender, PageEventArg e)
        {
            // Only updates from the page that this canvas has open are handled.
            if (sender is Page && ((sender as Page).GetPageId() == page.GetPageId()))
            {
                Point? offset = e.offset;
                // Page events can arrive on another thread, so the scroll runs on the UI thread,
                // synchronously through Invoke.
                if (this.Dispatcher.CheckAccess())
                {
                    ObjectCanvasUpdate(offset);
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(() => { ObjectCanvasUpdate(offset); }));
                }
                SHPenCanvasUpdated();
            }
        }

        private void ObjectCanvasUpdate(Point? offset)
        {
            // Ignored while the canvas shows a view-mode snapshot.
            if (!Children.Contains(viewModeImage))
            {
                if (offset != null)
                {
                    Point point = (Point)offset;
                    if (point.X != 0 || point.Y != 0)
                    {
                        // ScrollPage subtracts its argument, so passing the negated offset moves
                        // the page by offset: an offset of (20,0) moves it 20 to the right.
                        ScrollPage(new Point(-point.X, -point.Y));
                    }
                }
            }
        }
        #endregion

        #region ScaleMethod
        /// <summary>
        /// 表示位置から編集領域位置を換算する
        /// </summary>
        /// <param name="point">表示位置</param>
        /// <returns>編集領域位置</returns>
        private Point GetPageCanvasPoint(Point point)
        {
            // Uses the visual transforms between this canvas and the page canvas, so the scroll
            // position and any transform on the page canvas are taken into account.
            return TranslatePoint(point, pageCanvas);
        }

        /// <summary>
        /// 表示位置から編集領域領域を換算する
        /// </summary>
        /// <param name="src">、表示領域</param>
        /// <returns>編集領域</returns>
        private Rect GetPageCanvasRect(Rect src)
        {
            Point point = GetPageCanvasPoint(src.TopLeft);
            // The size is divided by scale separately: at scale 2 a 100x50 display rect becomes
            // 50x25.
            Size size = new Size(src.Width / scale, src.Height / scale);
            return new Rect(point, size);
        }

        /// <summary>
        /// 表示位置から編集領域ストロークを換算する
        /// </summary>
        /// <returns>編集領域位置</returns>
        private Stroke GetPageCanvasStroke(Stroke src)
        {
            StylusPointCollection spc = new StylusPointCollection(src.StylusPoints.Description);
            foreach (StylusPoint p1 in src.StylusPoints)
            {
                // Each point keeps its pressure and other properties; only X and Y are remapped.
                StylusPoint p2 = p1;
                Point p = GetPageCanvasPoint(p1.ToPoint());
                p2.X = p.X;
                p2.Y = p.Y;
                spc.Add(p2);
            }
            return new Stroke(spc, src.DrawingAttributes);
        }
        #endregion


        private ObjectId CreateTextObjectSub(TextInfoData text, Rect rect, int order)
        {
            // Font sizes of zero or below are rejected.
            if (text.FontSize <= 0) throw new SHPenException(SHPenException.Errors.Parameter);
            // A negative order means the next free order is taken.
            int objectOrder = order < 0 ? GetNextOrder() : order;
            double minFontSize = SHPenController.GetInstance().GetBasicInfoData().MinFontSize;
            // Text below the minimum font size is enlarged to it, and its rect grows by the same
            // factor: with minimum 8 and size 4, a 100x20 rect doubles to 200x40. The caller's
            // text.FontSize is changed as well.
            if (text.FontSize < minFontSize)
            {
                rect.Width *= minFontSize / text.FontSize;
                rect.Height *= minFontSize / text.FontSize;
                text.FontSize = minFontSize;
            }
            // Every new text gets horizontal alignment, magnification 1 and rotation 0.
            TextData textData = new TextData(rect, new Dimension(1, 1), 0, text.Opacity, objectOrder,
                                             DateTime.UtcNow.Ticks, text.FontName, text.FontSize,
                                             new ColorData(text.FontColor), text.FontBold, text.FontItalic,
                                             text.FontUnderline, new ColorData(text.BackgroundColor),
                                             Types.AlignTypes.Horizontal, text.Text);
            return CreateObject(textData);
        }

        public ObjectId MergePenObject(Collection<ObjectId> ids)
        {
            try
            {
                if (IsDummyMode) return null;
                // All ids have to be mergeable pens; this is checked before the undo operation
                // opens.
                if (!IsMergePenObject(ids)) throw new SHPenException(SHPenException.Errors.Parameter);
                ObjectId ret = null;
                UndoManager.Page().StartOperation(GetPageId().ParentId, false);
                // Fewer than two ids merge nothing and return null.
                if (ids.Count >= 2)
                {
                    Collection<IObjectControl> controls = new Collection<IObjectControl>();
                    foreach (ObjectId oid in ids)
                    {
                        controls.Add(page.GetObjectControl(oid));
                    }
                    var boundingRect = ObjectControlUtility.GetRect(new Collection<IObjectControl>(controls.ToList()));

                    PenData newPenData = null;
                    int order = -1;
                    // Strokes are collected in ascending order, and order receives the lowest
                    // order among them.
                    addMergePenStrokes(controls.OrderBy(x => x.GetOrder()), ref newPenData, ref order, boundingRect);
                    // The originals are deleted before the merged pen is created, within the same
                    // undo operation.
                    page.DeleteObject(ids);
                    if (newPenData != null)
                    {
                        //order値が-1になる不具合
                        newPenData.Order =  order;
                        // The merged pen takes the lowest original order and the bounding box of
                        // all originals.
                        newPenData.ObjectRect = boundingRect;
                        // true is passed as disableUndoSplitStroke to page.CreateObject.
                        ret = CreateObject(newPenData, true);
                    }
                    page.UpdatePreview();
                }
                UndoManager.Page().EndOperation();
                return ret;
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
        }

        private void addMergePenStrokes(IOrderedEnumerable<IObjectControl> orderedEnumerable,
                                        ref PenData newPenData, ref int order, Rect boundingRect)
        {
            foreach (IObjectControl control in orderedEnumerable)
            {
                // The first control in order sets the merged order.
                if (order < 0) { order = control.GetOrder(); }
                PenControl pc = control as PenControl;
                if (pc != null)
                {
                    //保存されていたデータを Clone する。

                    PenData src = (pc.GetObjectData(true) as PenData).Clone() as PenData;
                    // Setting the rect to the bounding-box left minus the control's absolute
                    // position makes ConvertPenStrokes move each point by that difference. A pen
                    // at x=120 with a point at 5 and a box left of 100 ends at 25, its place
                    // inside the merged box.
                    src.ObjectRect.X = boundingRect.Left - pc.GetAbsoluteMove().Location.X;
                    src.ObjectRect.Y = boundingRect.Top - pc.GetAbsoluteMove().Location.Y;
                    ConvertPenStrokes(src);
                    // The first pen supplies every property of the merged pen; its strokes are
                    // emptied and its text cleared before strokes are added.
                    if (newPenData == null)
                    {
                        newPenData = src.Clone() as PenData;
                        newPenData.Strokes = new StrokeData();
                        newPenData.Text = String.Empty;
                    }
                    foreach (Stroke stroke in src.Strokes)
                    {
                        newPenData.Strokes.Add(stroke);
                    }
                }
                else if (control.GetChildren() != null)
                {
                    // Groups are descended into in child order.
                    addMergePenStrokes(control.GetChildren().Values.OrderBy(x => x.GetOrder()), ref newPenData, ref order, boundingRect);
                }
            }
        }

        public bool IsMergePenObject(Collection<ObjectId> ids)
        {
            if (IsDummyMode) return false;
            Collection<IObjectControl> controls = new Collection<IObjectControl>();
            foreach (ObjectId oid in ids)
            {
                controls.Add(page.GetObjectControl(oid));
            }
            // Controls are checked in ascending order.
            return isMergePossible(controls.OrderBy(x => x.GetOrder()));
        }

        private bool isMergePossible(IOrderedEnumerable<IObjectControl> orderedEnumerable, IObjectControl basisPenControl = null)
        {
            PenData src = null;
            foreach (IObjectControl control in orderedEnumerable)
            {
                if (control is PenControl)
                {
                    // The first pen found becomes the reference that every later pen is compared
                    // with.
                    if (basisPenControl == null) { basisPenControl = control; }
                    if (src == null) { src = basisPenControl.GetObjectData(true) as PenData; }
                    //itemのMagnificationを... 1.0以外の何かだった場合 false
                    if (control.GetMagnification().X != 1 || control.GetMagnification().Y != 1) { return false; }
                    //itemのRatationを... 0以外の何かだった場合 false
                    if (control.GetRotation() != 0) { return false; }


                    // Pens have to be unscaled and unrotated and match the reference in pen type,
                    // opacity, color, FitToCurve and thickness rounded to whole units: 2.4 and 1.6
                    // both round to 2, while 2.5 rounds away from zero to 3.
                    PenData penData = control.GetObjectData(true) as PenData;
                    if (penData != null)
                    {
                        
                        if (src.PenType != penData.PenType) { return false; }
                        if (src.Opacity != penData.Opacity) { return false; }   //Control.Opacity = Data.Opacity
                        if (src.LineColor.Color != penData.LineColor.Color) { return false; }
                        if (src.FitToCurve != penData.FitToCurve) { return false; }
                        if (Math.Round(src.Thickness, 0, MidpointRounding.AwayFromZero) != Math.Round(penData.Thickness, 0, MidpointRounding.AwayFromZero)) { return false; }
                    }
                    else { return false; }
                }
                else if (control.GetChildren() != null)
                {
                    // Any group in the list makes the result false.
                    isMergePossible(control.GetChildren().Values.OrderBy(x => x.GetOrder()), basisPenControl);
                    return false;
                }
                else
                {
                    // Any other object type makes the result false.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// ライティングエリアの背景を 透明色化
        /// </summary>
        public void SetTransparentBoard()
        {
            try
            {
                if (IsDummyMode) return;
                UpdateEraser();
                // A transparent background color is set first, then the transparent background
                // setting.
                SetBackgroundColor(Colors.Transparent);
                page.SetBackground(new BackgroundSettingTransparent());
                page.UpdatePreview();
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }
        /// <summary>
        /// ライティングエリアの背景を Ｗｈｉｔｅ化
        /// </summary>
        /// <param name="background">色 + オプション画像</param>
        public void SetWhiteBoard(BackgroundSettingWhite background)
        {
            try
            {
                if (IsDummyMode) return;
                if (background == null) throw new SHPenException(SHPenException.Errors.Parameter);
                if (background.GetColor() == null) throw new SHPenException(SHPenException.Errors.Parameter);
                // An image is required unless the fit type is NONE.
                if (background.BgFitType != Types.FitTypes.NONE && background.BgImage == null) throw new SHPenException(SHPenException.Errors.Parameter);
                if (MonitorManager.IsLimitedMemory(background)) throw new SHPenException(SHPenException.Errors.OutOfMemory);
                UpdateEraser();
                //ページの設定情報を設定
                page.SetBackground(background);
                //描画キャンバスを作成してPageCanvasに設定
                page.UpdatePreview();
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }
        
        /// <summary>
        /// ライティングエリアの背景色 色変更
        /// </summary>
        public void SetBackgroundColor(Color color)
        {
            try
            {
                if (IsDummyMode) return;
                UpdateEraser();
                page.SetBackgroundColor(new ColorData(color));
				// Rendering is flushed at Loaded priority so the new color is drawn before the
				// preview is taken.
				ThreadUtility.FlushWindowsRendering(DispatcherPriority.Loaded);
                page.UpdatePreview();
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// ライティングエリアの背景画像（イメージ）設定
        /// </summary>
        public void SetBackgroundImage(BitmapImage image, Types.FitTypes type)
        {
            try
            {
                if (IsDummyMode) return;
                // A null image clears the background image; a non-null one has to pass the memory
                // check.
                if (image != null && MonitorManager.IsLimitedMemory(image)) throw new SHPenException(SHPenException.Errors.OutOfMemory);
                UpdateEraser();
                page.SetBackgroundImage(image == null ? null : new BitmapEntity(image), type);
                // Flush and refresh run twice, as in the file-path overload below.
                ThreadUtility.FlushWindowsRendering(DispatcherPriority.Loaded);
                page.UpdatePreview();
                ThreadUtility.FlushWindowsRendering(DispatcherPriority.Loaded);
                page.UpdatePreview();
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        public void SetBackgroundImage(Types.FitTypes type,string filePath)
        {
            try
            {
                if (IsDummyMode) return;
                // A null path, passed on below, clears the background image.
                UpdateEraser();
                //ページ毎の背景情報データを設定
                //  -メモリの解放
                //  -ページ背景情報 未取得の修正
                page.SetBackgroundImage(filePath == null ? null : new BitmapReference(filePath), type);

                ThreadUtility.FlushWindowsRendering(DispatcherPriority.Loaded);
                //描画キャンバスを作成してPageCanvasに設定
                //処理余裕有りの時、背景画像が貼られない問題が再発する事が観測できた為
                //処理を2度流し込む事としました、１度目は設定値をページデータに設定する処理、
                //２度目でBitmapを生成処理
                page.UpdatePreview();
                ThreadUtility.FlushWindowsRendering(DispatcherPriority.Loaded);
                page.UpdatePreview();
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// 描画キャンバスのページ上での幅、高さを取得
        /// </summary>
        public Size GetPageSize()
        {
            // Size.Empty in dummy mode.
            if (IsDummyMode) return Size.Empty;
            return page.GetPageSize();
        }

        /// <summary>
        /// 描画キャンバスのページ上での開始位置、幅、高さを変更する
        /// </summary>
        /// 
        public void SetPageSize(Point offset, Size size)
        {
            try
            {
                if (IsDummyMode) return;
                // The offset has to be numbers, and the size positive and below double.MaxValue.
                if (Double.IsNaN(offset.X) || Double.IsNaN(offset.Y)) throw new SHPenException(SHPenException.Errors.Parameter);
                if (Double.IsNaN(size.Width) || Double.IsNaN(size.Height) ||
                    size.Width == Double.MaxValue || size.Height == Double.MaxValue ||
                    size.Width <= 0 || size.Height <= 0) throw new SHPenException(SHPenException.Errors.Parameter);
                UpdateEraser();
                UndoManager.Page().StartOperation(GetPageId().ParentId, false);
                // Offset and size form the new page rect, which is changed inside an undo
                // operation.
                page.SetPageSize(new Rect(offset, size));
                ThreadUtility.FlushWindowsRendering(DispatcherPriority.Loaded);
                page.UpdatePreview();
                UndoManager.Page().EndOperation();
            }
            catch (Exception e)
            {
                UndoManager.Page().CancelOperation();
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// スクロール
        /// </summary>
        /// <param name="offset">スクロール量</param>
        public void ScrollPage(Point offset)
        {
            try
            {
                if (IsDummyMode) return;
                if (Double.IsNaN(offset.X) || Double.IsNaN(offset.Y)) throw new SHPenException(SHPenException.Errors.Parameter);
                PageCanvas pageCanvas = page.GetUIElement() as PageCanvas;
                // Scrolling is relative: the offset is subtracted from the current position, so
                // left 0 and offset (30,-10) give left -30 and top 10.
                double left = InkCanvas.GetLeft(pageCanvas) - offset.X;
                double top = InkCanvas.GetTop(pageCanvas) - offset.Y;
                // Stored in pagePosition so that view-mode snapshots and the return to edit mode
                // use it.
                pagePosition = new Point(left, top);
                pageCanvas.SetPosition(pagePosition);
                InkCanvas.SetLeft(pageCanvas, left);
                InkCanvas.SetTop(pageCanvas, top);
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// スクロールを初期化
        /// </summary>
        public void ScrollPage()
        {
            try
            {
                if (IsDummyMode) return;
                PageCanvas pageCanvas = page.GetUIElement() as PageCanvas;
                // Puts the page canvas back at the origin; pagePosition keeps its value.
                InkCanvas.SetLeft(pageCanvas, 0);
                InkCanvas.SetTop(pageCanvas, 0);
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// スクロール量を取得
        /// </summary>
        /// <returns>スクロール量</returns>
        public Point GetPageSrollPoint()
        {
            try
            {
                if (IsDummyMode) return new Point(0,0);
                PageCanvas pageCanvas = page.GetUIElement() as PageCanvas;
                // The current left and top of the page canvas.
                return new Point(InkCanvas.GetLeft(pageCanvas), InkCanvas.GetTop(pageCanvas));
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// イメージのオリジナル画像を取得
        /// </summary>
        /// <param name="controlId">ControlId</param>
        /// <returns>画像データ</returns>
        public BitmapImage GetImageObjectOriginalImage(ObjectId id)
        {
            if (IsDummyMode) return null;
            return page.GetImageObjectOriginalImage(id);
        }

        #region Utility
        public PageId GetPageId()
        {
            if (IsDummyMode) return null;
            return page.GetPageId();
        }

        public PageData GetPageData()
        {
            if (IsDummyMode) return null;
            return page.GetPageData(true);
        }

        private int GetCurrentPageIndex()
        {
            // One-based index of the page among the note's pages in ascending order; 0 when the
            // page is not found, since FindIndex then returns -1.
            return NoteManager.GetInstance().GetNote(page.GetPageId().ParentId).GetSortedPages(Types.SortTypes.Ascending).ToList().FindIndex(pageIdItem => pageIdItem.Equals(page.GetPageId())) + 1;
        }

        public int GetPageIndex()
        {
            if (IsDummyMode) return -1;
            return page.GetPageIndex();
        }

        /// <summary>
        /// 選択したオブジェクトだけ表示されたビットマップイメージを返す
        /// </summary>
        /// <param name="objectIds">選択したオブジェクトのオブジェクトID</param>
        /// <returns></returns>
        private BitmapSource GetObjectsImage(Collection<ObjectId> objectIds)
        {
            return page.GetObjectsImage(objectIds);
        }

        /// <summary>
        /// 指定したオブジェクトIDのビットマップイメージを背景を白く塗りつぶして返す
        /// </summary>
        /// <param name="objectIds">選択したオブジェクトのオブジェクトID</param>
        /// <returns></returns>
        private BitmapSource GetObjectsImageWithBGWhite(Collection<ObjectId> objectIds)
        {
            return page.GetObjectsImageWithBGWhite(objectIds);
        }

        /// <summary>
        /// オブジェクトを転記画付できるか調査する
        /// </summary>
        /// <param name="objectCount">転記予定のオブジェクトの個数</param>
        /// <returns></returns>
        private bool CanCreateObject(int objectCount)
        {
            // Counts objects including those inside groups: with a maximum of 100 and 99 present,
            // one more fits and two do not.
            return (page.GetObjectCountWithGroup() + objectCount) <= SHPenController.GetInstance().GetBasicInfoData().MaxObjectCount;
        }

        public bool CanCreateImageObject(int objectCount)
        {
            if (IsDummyMode) return false;
            int imageCount = 0;
            // Counts top-level images plus images at any depth inside groups against
            // MaxImageObjectCount.
            foreach (ObjectId id in page.GetObjectIds(Types.SortTypes.None))
            {
                if (id.ObjectType.Equals(Types.ObjectTypes.Group))
                {
                    IObjectControl group = page.GetObjectControl(id);
                    Collection<IObjectControl> controls = new Collection<IObjectControl>();
                    group.GetAllObjects(ref controls);
                    imageCount += controls.Where(x => x.GetObjectId().ObjectType.Equals(Types.ObjectTypes.Image)).Count();
                }
                else if (id.ObjectType.Equals(Types.ObjectTypes.Image))
                {
                    imageCount++;
                }

            }
            return (imageCount + objectCount) <= SHPenController.GetInstance().GetBasicInfoData().MaxImageObjectCount;
        }

        public Types.ObjectTypes? GetTypeInSelectObject(Collection<ObjectId> ids)
        {
            if (IsDummyMode) return null;
            if ((ids == null) || (ids.Count <= 0)) { return null; }
            Collection<ObjectId> allIds = new Collection<ObjectId>();
            foreach (ObjectId id in ids)
            {
                if (id != null)
                {
                    IObjectControl control = page.GetObjectControl(id);
                    // A group is replaced by its descendant leaf ids.
                    if (control.GetChildren() != null)
                    {
                        IEnumerable<ObjectId> temp = control.GetAllChildrenWithoutParentControl().Select(x => x.GetObjectId());
                        allIds = new Collection<ObjectId>(allIds.Concat(temp).ToList<ObjectId>());
                    }
                    else
                    {
                        allIds.Add(id);
                    }
                }
            }

            // Returns the single type all ids share, or null when types are mixed, such as a pen
            // and a text.
            if (allIds.Where(x => (x.ObjectType == allIds.First().ObjectType)).Count() < allIds.Count()) { return null; }
                return allIds.First().ObjectType;
        }

        public void UpdateAnalyzedText(IEnumerable<ObjectId> ids)
        {
            try
            {
                if (IsDummyMode) return;
                UndoManager.Page().StartOperation(GetPageId().ParentId, true);
                page.UpdateAnalyzedText(ids);
                UndoManager.Page().EndOperation();
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        public void SetPageData(double scalefactor, Point displayPosition, int pageType, int zindex, bool isToUpdate = false)
        {
            try
            {
                page.SetPageData(scalefactor, displayPosition, pageType, zindex, isToUpdate);
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }
        #endregion
    }
}
