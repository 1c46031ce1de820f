/*
 * A WPF panel that hosts one SHDrawingCanvas together with that canvas's objectCanvas, and passes
 * pen, eraser, page and object-editing calls through to the drawing canvas. The constructor
 * creates the drawing canvas and adds both children. Unloaded clears them; Loaded re-adds them if
 * they are missing, reruns InitilizeSHCanvas with this panel and makes both backgrounds
 * transparent. Some members skip the drawing canvas. Area-selection rectangles and a few hit-test
 * and property calls go straight to objectCanvas, grid lines go to the SHPenController singleton,
 * and erasable-image flags go to the NoteManager singleton. The SetOutputControl* group edits
 * per-pen output controls on the input renderer. The only state kept here is the isTransparent
 * flag and the UpdateCanvasChanges event, which CanvasUpdate raises on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using System.Windows.Ink;
using System.Windows.Shapes;
using System.Windows.Media.Effects;
namespace Sharp.RenbeTix.ElnoVo.Note
{
    /// <summary>
    /// Owns drawingCanvas for its lifetime: it is created in the constructor and released through
    /// Dispose.
    /// </summary>
    public class SHCanvas : Canvas, IDisposable
    {
        /// <summary>
        /// Holds the last value passed to SetCanvasTransparency or to the IsTransparent setter;
        /// only the IsTransparent getter reads it here.
        /// </summary>
        private bool isTransparent;
        /// <summary>
        /// Created once in the constructor and dereferenced by nearly every member; it also carries
        /// objectCanvas, the sibling panel that AddControls places beneath it.
        /// </summary>
        public SHDrawingCanvas drawingCanvas;

        /// <summary>
        /// Unlike SetCanvasTransparency, the setter only records the flag and does not pass it on
        /// to drawingCanvas.
        /// </summary>
        public bool IsTransparent
        {
            get { return isTransparent; }
            set { isTransparent = value; }
        }

        /// <summary>
        /// Input renderer that paints stylus points with current settings
        /// </summary>
        public InputRenderer InputdynamicRenderer
        {
            // Reads and writes drawingCanvas.inputdynamicRenderer directly, so IsDigitizerPen and
            // the SetOutputControl* methods work with whatever renderer was last assigned here or
            // by AddStylusPlugin's target.
            get { return drawingCanvas.inputdynamicRenderer; }
            set { drawingCanvas.inputdynamicRenderer = value; }
        }

        /// <summary>
        /// Output control for the mouse
        /// </summary>
        public OutputControl MouseOutputControl
        {
            get { return drawingCanvas.MouseOutputControl; }
            set { drawingCanvas.MouseOutputControl = value; }
        }

        /// <summary>
        /// Output control for the mouse eraser
        /// </summary>
        public OutputControl MouseOutputControlForEraser
        {
            get { return drawingCanvas.MouseOutputControlForEraser; }
            set { drawingCanvas.MouseOutputControlForEraser = value; }
        }
        /// <summary>
        /// use for BIGPAD1
        /// AreaEraserFlag is 0 -> do not erase
        ///					1 -> ignore size
        ///					2 -> use size
        /// </summary>
        public int AreaEraserFlag
        {
            get { return drawingCanvas.AreaEraserFlag; }
            set { drawingCanvas.AreaEraserFlag = value; }
        }

        /// <summary>
        /// use for BIGPAD1 
        /// ignore
        /// </summary>
        public int AreaEraserHeight
        {
            get { return drawingCanvas.AreaEraserHeight; }
            set { drawingCanvas.AreaEraserHeight = value; }
        }

        /// <summary>
        /// use for BIGPAD1 
        /// ignore
        /// </summary>
        public int AreaEraserWidth
        {
            get { return drawingCanvas.AreaEraserWidth; }
            set { drawingCanvas.AreaEraserWidth = value; }
        }

        /// <summary>
        /// Read-only and evaluated on every access through the current renderer, so it follows any
        /// later change of renderer.
        /// </summary>
        public bool IsDigitizerPen
        {
            get { return InputdynamicRenderer.IsPenDigitizer; }
        }

        public void InitilaizeEventHandlers()
        {
            drawingCanvas.InitilaizeEventHandlers();
        }

        public SHCanvas()
        {
            // Must exist before AddControls runs, because AddControls adds both drawingCanvas and
            // its objectCanvas.
            drawingCanvas = new SHDrawingCanvas();
            AddControls();
            // Removing before adding keeps at most one subscription per handler.
            Loaded -= SHCanvas_Loaded;
            Loaded += SHCanvas_Loaded;
            Unloaded -= SHCanvas_Unloaded;
            Unloaded += SHCanvas_Unloaded;
        }

        private void SHCanvas_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes the drawing canvas and the object canvas from this panel on unload;
            // SHCanvas_Loaded adds them back when the instance is loaded again.
            Children.Clear();
        }

        /// <summary>
        /// Passes the flag straight through; the Loaded sequence calls InitilizeSHCanvas rather
        /// than this method, so callers decide when this runs.
        /// </summary>
        public void InitializeCanvas(bool fingerOrOtherMode)
        {
            drawingCanvas.InitializeDrawingCanvas(fingerOrOtherMode);
        }

        /// <summary>
        /// Stores the flag locally for IsTransparent and then passes it on, which keeps the two in
        /// step.
        /// </summary>
        public void SetCanvasTransparency(bool transparency)
        {
            isTransparent = transparency;
            drawingCanvas.SetCanvasTransparency(transparency);
        }

        private void SHCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires again after an Unloaded (control moved, tab switched), which cleared
            // the children, so they are put back here.
            if (!Children.Contains(drawingCanvas))
            {
                // Adding a child that is already present would throw, so AddControls runs only
                // after Unloaded has emptied Children.
                AddControls();
            }
            // Runs on every Loaded, not only the first, so drawingCanvas is given this panel again
            // after each reload.
            InitializeDefaultSettings();
            // A Transparent brush, unlike a null Background, keeps both panels hit-testable for
            // mouse and stylus input while content behind them still shows through.
            Background = new SolidColorBrush(Colors.Transparent);
            drawingCanvas.Background = new SolidColorBrush(Colors.Transparent);
        }

        private void AddControls()
        {
            // Inserting at index 0 afterwards puts objectCanvas ahead of drawingCanvas in
            // Children; with equal ZIndex, WPF renders later children on top, so strokes on
            // drawingCanvas appear above objects. Children.Insert rejects a null element, so
            // drawingCanvas.objectCanvas must be set when this runs.
            Children.Add(drawingCanvas);
            Children.Insert(0, drawingCanvas.objectCanvas);
        }

        private void InitializeDefaultSettings()
        {
            // Called only from SHCanvas_Loaded, after both children are in place.
            drawingCanvas.InitilizeSHCanvas(this);
        }

        public void ReSize(Size size)
        {
            // Rejects sizes that cannot be laid out: NaN, double.MaxValue, or zero or negative in
            // either dimension. For example, Size(800, 0) returns here and leaves Width, Height
            // and drawingCanvas unchanged. Size(800, 600) sets this panel to 800 by 600 and then
            // resizes drawingCanvas.
            if (double.IsNaN(size.Width) || double.IsNaN(size.Height) || size.Width == double.MaxValue || size.Height == double.MaxValue || size.Width<= 0 || size.Height <= 0)
            {
                return;
            }
            Width = size.Width;
            Height = size.Height;
            drawingCanvas.ReSize(size);
        }

        public Point PointToScreenThreadSafe(System.Windows.Point clientPoint)
        {
            return drawingCanvas.PointToScreenThreadSafe(clientPoint);
        }

        public void AddStylusPlugin(InputRenderer inputdynamicRenderer)
        {
            drawingCanvas.AddStylusPlugin(inputdynamicRenderer);
        }

        public void RecalculateCurrentScreenToClientOffset()
        {
            drawingCanvas.RecalculateCurrentScreenToClientOffset();
        }

        public void RecalculateTransformation()
        {
            drawingCanvas.RecalculateTransformation();
        }

        public void SetIsDualTouchOn(bool isDualTouchOn)
        {
            drawingCanvas.SetIsDualTouchOn(isDualTouchOn);
        }

        public void SetIsMultitouchOn(bool isMultitouchOn)
        {
            drawingCanvas.SetIsMultitouchOn(isMultitouchOn);
        }

        public void SetDualTouch(bool isDualTouch)
        {
            drawingCanvas.SetDualTouch(isDualTouch);
        }
        public void setCaptureInterval(int captureInterval)
        {
            drawingCanvas.SetCaptureInterval(captureInterval);
        }

        public void SetEraserSize(double eraserSize, int penId)
        {
            drawingCanvas.SetEraserSize(eraserSize, penId);
        }

        /// <summary>
        /// penid defaults to -1 and is passed through unchanged; the other per-pen setters and
        /// getters below do the same.
        /// </summary>
        public void SetOperationalMode(OperationalMode operationalmode, int penid = -1)
        {
            drawingCanvas.SetOperationalMode(operationalmode, penid);
        }

        public void SetPenColor(Color colorValue, int penid = -1)
        {
            drawingCanvas.SetPenColor(colorValue, penid);
        }

        public void SetIsFingerOrOther(bool isFingerorOther)
        {
            drawingCanvas.SetIsFingerOrOther(isFingerorOther);
        }

        public void SetIsBigpad2On(bool isBigpad2)
        {
            drawingCanvas.SetIsBigpad2On(isBigpad2);
        }

        public void SetIsDigitizerModeOn(bool isDigitizerMode)
        {
            drawingCanvas.SetIsDigitizerModeOn(isDigitizerMode);
        }

        public void SetForceAreaEraserBIGPAD1Mode(bool isAreaEraserBIGPAD1Mode)
        {
            drawingCanvas.SetForceAreaEraserBIGPAD1Mode(isAreaEraserBIGPAD1Mode);
        }

        public void SetBIGPAD1EraserThreshold(double BIGPAD1EraserThreshold)
        {
            drawingCanvas.SetBIGPAD1EraserThreshold(BIGPAD1EraserThreshold);
        }

        public void SetIsSelectWithFinger(bool isselectwithFinger)
        {
            drawingCanvas.SetIsSelectWithFinger(isselectwithFinger);
        }

        public void SetIsAreaEraserEnabled(bool isAreaEraser)
        {
            drawingCanvas.SetIsAreaEraserEnabled(isAreaEraser);
        }

        public void SetFitToCurve(bool fitToCurve, int penid = -1)
        {
            drawingCanvas.SetFitToCurve(fitToCurve, penid);
        }

        public void SetHeight(double heightValue, int penid = -1)
        {
            drawingCanvas.SetHeight(heightValue, penid);
        }

        public void SetWidth(double widthValue, int penid = -1)
        {
            drawingCanvas.SetWidth(widthValue, penid);
        }

        public void SetIgnorePressure(bool ignorePressure, int penid = -1)
        {
            drawingCanvas.SetIgnorePressure(ignorePressure, penid);
        }

        public void SetIsHighLighter(bool isHighLighter, int penid = -1)
        {
            drawingCanvas.SetIsHighLighter(isHighLighter, penid);
        }

        public void SetStylusTip(StylusTip stylusTipValue, int penid = -1)
        {
            drawingCanvas.SetStylusTip(stylusTipValue, penid);
        }

        public void SetLEDPenColor(int penid, Color colorValue)
        {
            drawingCanvas.SetLEDPenColor(penid, colorValue);
        }

        public void SetPenType(string typeOfpen, int penid = -1)
        {
            // Starts from PenType.Normal, so null or empty input selects Normal. For a non-empty
            // string, this Enum.TryParse overload matches case-sensitively and sets penType to the
            // parsed member, such as "Marker", or to the enum's zero value when parsing fails; its
            // bool result is discarded.
            PenType penType = PenType.Normal;
            if (!string.IsNullOrEmpty(typeOfpen))
            {
                Enum.TryParse(typeOfpen, out penType);
            }
            drawingCanvas.SetPenType(penType, penid);
        }

        public void SetPenThickness(double penThicknessValue, int penid = -1)
        {
            drawingCanvas.SetPenThickness(penThicknessValue, penid);
        }

        public void SetIsTranslucent(bool isTranslucent, int penid = -1)
        {
            drawingCanvas.SetIsTranslucent(isTranslucent, penid);
        }

        public void SetIsSmoothing(bool isSmoothingValue, int penid = -1)
        {
            drawingCanvas.SetIsSmoothing(isSmoothingValue, penid);
        }

        public void SetGridLines(bool showGridLinesStatus, int gridLineSpacing = 0)
        {
            // Grid settings go to the SHPenController singleton, not to drawingCanvas, so they are
            // not tied to this canvas instance.
            SHPenController penController = SHPenController.GetInstance();
            List<double> margin = new List<double>();

            // When shown, SetGridLines(true, 20) calls SetBackgroundGrid(20, empty list). When
            // hidden, the spacing argument is ignored: SetGridLines(false, 20) calls
            // SetBackgroundGrid(0, a list holding one 0).
            if (showGridLinesStatus)
            {
               penController.SetBackgroundGrid(gridLineSpacing, margin);
            }
            else
            {
                margin.Add(0);
                penController.SetBackgroundGrid(0, margin);              
            }
        }

        public void SetDefaultPenSettings(Color penColor, string penType, double strokeWidth,
                                          bool isSmoothing, bool isTranslucent, bool isIgnorePressure,
                                          double eraserSize)
        {
            // penType stays a string here; unlike SetPenType, parsing is left to drawingCanvas.
            drawingCanvas.SetDefaultPenSettings(penColor, penType, strokeWidth, isSmoothing, isTranslucent, isIgnorePressure, eraserSize);
        }

        public void SetAutomaticallyFindEraser(bool value)
        {
            drawingCanvas.SetAutomaticallyFindEraser(value);
        }

        public BitmapSource CreateCacheWithoutErasableImage()
        {
            return drawingCanvas.CreateCacheWithoutErasableImage();
        }
        public void SetScalingFactor(Point scalingfactor)
        {
            // Point is a value type, so drawingCanvas keeps its own copy, and later changes to the
            // caller's variable do not reach it.
            drawingCanvas.Scalingfactor = new Point(scalingfactor.X, scalingfactor.Y);
        }
        public OperationalMode GetOperationalMode(int penid = -1)
        {
           return drawingCanvas.GetOperationalMode(penid);
        }

        public Color GetPenColor(int penId = -1)
        {
            return drawingCanvas.GetPenColor(penId);
        }

        public PenType GetPenType(int penId = -1)
        {
            return drawingCanvas.GetPenType(penId);
        }

        public bool GetIsFingerOrOther()
        {
            return drawingCanvas.GetIsFingerOrOther();
        }

        public bool GetIsSelectWithFinger()
        {
            return drawingCanvas.GetIsSelectWithFinger();
        }

        public bool GetIsAreaEraserEnable()
        {
            return drawingCanvas.GetIsAreaEraserEnable();
        }

        public bool GetIsPenTranslucent(int penId)
        {
            return drawingCanvas.GetIsPenTranslucent(penId);

        }

        public byte GetAlphaValue(int penId)
        {
            return drawingCanvas.GetAlphaValue(penId);
        }

        public double GetPenThickness(int penId)
        {
            return drawingCanvas.GetPenThickness(penId);
        }

        public bool GetIgnorePressureValue(int penId)
        {
            return drawingCanvas.GetIgnorePressureValue(penId);
        }
        public bool GetIsPenSmoothing(int penId)
        {
            return drawingCanvas.GetIsPenSmoothing(penId);
        }

        public double GetEraserSize(int penId)
        {
            return drawingCanvas.GetEraserSize(penId);
        }

        public bool GetIsAreaEraserOn()
        {
            return drawingCanvas.GetIsAreaEraserOn();
        }

        #region Object Control Methods

        /// <summary>
        /// This method is called after changing pen type.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="attribute"></param>

        public void SetObjectPenProperty(ObjectId id, DrawingAttributes attribute)
        {
            // Goes straight to objectCanvas, while the collection overload below goes through
            // drawingCanvas; this overload needs objectCanvas to be non-null.
            drawingCanvas.objectCanvas.SetObjectPenProperty(id, attribute);
        }

        public void SetObjectPenProperty(Collection<ObjectId> ids, NullableDrawingAttributes attribute)
        {
                drawingCanvas.SetObjectPenProperty(ids, attribute);
        }

        public void DrawPenPropertyChange(Collection<ObjectId> ids, NullableDrawingAttributes attribute)
        {
            drawingCanvas.DrawPenPropertyChange(ids, attribute);
        }

        /// <summary>
        /// This method is called after changing line width or color of figure.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="infoData"></param>
        public void SetObjectFigureProperty(ObjectId id, FigureInfoData infoData)
        {
            drawingCanvas.SetObjectFigureProperty(id, infoData);
        }

        public void DrawLinePropertyChange(ObjectId id, LineInfoData infoData)
        {
            drawingCanvas.DrawLinePropertyChange(id, infoData);
        }

        public void CutObject(Collection<ObjectId> ids)
        {
            drawingCanvas.CutObject(ids);
        }

        public Collection<ObjectId> DuplicateObject(Point point, Collection<ObjectId> ids)
        {
            return drawingCanvas.DuplicateObject(point, ids);
        }

        public void SetBackgroundImage(FitTypes type, string filePath)
        {
            drawingCanvas.SetBackgroundImage(type, filePath);
        }

        public void DrawTextPropertyChange(ObjectId id, TextInfoData infoData)
        {
            drawingCanvas.DrawTextPropertyChange(id, infoData);
        }

        /// <summary>
        /// This method will only be called after undo,redo and select.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public FigureInfoData GetObjectFigureProperty(ObjectId id)
        {
            return drawingCanvas.GetObjectFigureProperty(id);
        }

        /// <summary>
        /// After undo, redo Image
        /// </summary>
        /// <param name="id"></param>
        /// <param name="imageInfo"></param>
        public void SetObjectImageProperty(ObjectId id, ImageInfoData imageInfo)
        {
            drawingCanvas.SetObjectImageProperty(id, imageInfo);
        }


        public BitmapImage GetImageObjectOriginalImage(ObjectId id)
        {
            return drawingCanvas.GetImageObjectOriginalImage(id);
        }

        /// <summary>
        /// Select operation.pentype is not used.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Dictionary<ObjectId, PenInfoData> GetObjectPenPropertys(ObjectId id)
        {
            return drawingCanvas.GetObjectPenPropertys(id);
        }

        public ImageInfoData GetObjectImageProperty(ObjectId id)
        {
            return drawingCanvas.GetObjectImageProperty(id);
        }


        public int GetObjectCount()
        {
            return drawingCanvas.GetObjectCount();
        }

        public TextInfoData GetObjectTextProperty(ObjectId id)
        {
            return drawingCanvas.GetObjectTextProperty(id);
        }
        /// <summary>
        /// Set object visibility
        /// </summary>
        /// <param name="id"></param>
        /// <param name="visibility"></param>
        public void SetObjectVisibility(ObjectId id, Visibility visibility)
        {
            drawingCanvas.SetObjectVisibility(id, visibility);
        }
        /// <summary>
        /// This method is called after changing text setting.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="infoData"></param>
        public void SetObjectTextProperty(ObjectId id, TextInfoData infoData)
        {
            drawingCanvas.SetObjectTextProperty(id, infoData);
        }
        #region AreaSelection
        public void AddChildren(Rectangle selectAreaShape)
        {
            // Area-selection rectangles live in objectCanvas, so with default ZIndex they draw
            // beneath drawingCanvas, following the order AddControls sets.
            drawingCanvas.objectCanvas.Children.Add(selectAreaShape);
        }

        public bool ContainsChildren(Rectangle selectAreaShape)
        {
            // A reference check: a different Rectangle with identical geometry is not found.
            if (drawingCanvas.objectCanvas.Children.Contains(selectAreaShape))
                return true;
            return false;
        }


        public void RemoveChildren(Rectangle removeAreaShape)
        {
            // Removes by reference, so a caller must pass the same instance it gave AddChildren.
            drawingCanvas.objectCanvas.Children.Remove(removeAreaShape);
        }

        public void RemoveShapeRectangle()
        {
            // The only objectCanvas user in this class that tolerates DisposeObjectCanvas having
            // cleared the reference; in that case it does nothing.
            if (drawingCanvas.objectCanvas != null)
            {
                // ToList takes a snapshot because RemoveChildren changes Children during the loop;
                // enumerating the live collection while removing would throw.
                drawingCanvas.objectCanvas.Children.OfType<Rectangle>().ToList().ForEach((p) =>
                        {
                            // A culture-aware, case-sensitive name match. Every Rectangle named
                            // exactly ShapeRectangle is removed, so two such rectangles both go,
                            // while one named shapeRectangle stays.
                            if (string.Compare("ShapeRectangle", p.Name, false) == 0)
                            {
                                RemoveChildren(p);
                            }
                        });
            }
        }
        #endregion


        public void SetRenderTransformOrigin(Point pointToSet)
        {
            // Acts on objectCanvas only. The origin is relative to the element's size, so (0.5,
            // 0.5) is its centre.
            drawingCanvas.objectCanvas.RenderTransformOrigin = new Point(pointToSet.X, pointToSet.Y);
        }
        /// <summary>
        /// This method is used after call SHDrawingCanvas.myCanvas.eraseStroke().when cursor starts to erase object. 
        /// </summary>
        /// <param name="eraserStrokes"></param>
        /// <returns></returns>
        public Collection<ObjectId> EraseStroke(DrawingStrokeCollection eraserStrokes)
        {
            return drawingCanvas.EraseStroke(eraserStrokes);
        }

        public void DisposeObjectCanvas()
        {
            // Only drops the reference; the object canvas stays in Children until Unloaded clears
            // them. Afterwards, members that dereference objectCanvas throw, and so does
            // AddControls on the next Loaded, until the field is set again.
            drawingCanvas.objectCanvas = null;
        }

        public Collection<ObjectId> EraseStroke(Collection<Rect> rects)
        {
            return drawingCanvas.EraseStroke(rects);
        }

        public int IsPageNonErasableUpdated()
        {
            return drawingCanvas.IsPageNonErasableUpdated();
        }

        public BitmapSource GetPagePreviewWithoutErasableObjectForOverlayMode()
        {
            return drawingCanvas.GetPagePreviewWithoutErasableObjectForOverlayMode();
        }

        #endregion

        #region pygui

        public double SetObjectCanvasWidth
        {
            get { return drawingCanvas.objectCanvas.Width; }
            // Resizes drawingCanvas and objectCanvas together so they keep the same width, but
            // leaves this panel's own Width alone; unlike ReSize, no value is rejected. The getter
            // reports objectCanvas only.
            set { drawingCanvas.Width = value; drawingCanvas.objectCanvas.Width = value; }
        }

        public double SetObjectCanvasHeight
        {
            get { return drawingCanvas.objectCanvas.Height; }
            // Height counterpart of SetObjectCanvasWidth, with the same pairing of both canvases
            // and the same getter behaviour.
            set { drawingCanvas.Height = value; drawingCanvas.objectCanvas.Height = value; }
        }
        /// <summary>
        /// Cancel object highlight.
        /// </summary>
        /// <param name="objectId"></param>
        public void CancelHighlightObject(Collection<ObjectId> objectId)
        {
            drawingCanvas.CancelHighlightObject(objectId);
        }
        /// <summary>
        /// Highlight Object
        /// </summary>
        /// <param name="highlights"></param>
        public void HighlightObject(Dictionary<ObjectId, Brush> highlights)
        {
            drawingCanvas.HighlightObject(highlights);
        }

        /// <summary>
        /// Get hit objects.
        /// </summary>
        /// <param name="area"></param>
        /// <returns></returns>
        public OperationObjects GetHitObject(Rect area)
        {
            // The Rect hit test goes straight to objectCanvas; the Stroke and point overloads go
            // through drawingCanvas.
            return drawingCanvas.objectCanvas.GetHitObject(area);
        }

        public OperationObjects GetHitObject(Stroke area)
        {
            return drawingCanvas.GetHitObject(area);
        }

        public OperationObjects GetHitObject(Point point, double diameter)
        {
            return drawingCanvas.GetHitObject(point, diameter);
        }

        public void CancelAllHighlightObject()
        {
            drawingCanvas.CancelAllHighlightObject();
        }

        public Collection<ObjectId> PasteObject(Point point)
        {
            return drawingCanvas.PasteObject(point);
        }

        public Size GetPageSize()
        {
            return drawingCanvas.GetPageSize();
        }

        public ObjectId CreateTextObject(TextInfoData text, Rect rect)
        {
            return drawingCanvas.CreateTextObject(text, rect);
        }

        public void SetWhiteBoard(BackgroundSettingWhite background)
        {
            drawingCanvas.SetWhiteBoard(background);
        }

        public void SetBackgroundImage(BitmapImage image, FitTypes type)
        {
            drawingCanvas.SetBackgroundImage(image, type);
        }

        public void SetBackgroundColor(Color color)
        {
            drawingCanvas.SetBackgroundColor(color);
        }

        public void RemoveAllObject()
        {
            drawingCanvas.RemoveAllObject();
        }

        public void SetPageSize(Point offset, Size size)
        {
            drawingCanvas.SetPageSize(offset, size);
        }

        public BitmapSource GetPagePreview()
        {
            return drawingCanvas.GetPagePreview();
        }

        public void SetPagePreview(BitmapSource bitmapSource)
        {
            drawingCanvas.SetPagePreview(bitmapSource);
        }

        public void ClearPagePreview()
        {
            drawingCanvas.ClearPagePreview();
        }

        public ObjectId CreateLineObject(DecoratedLine line)
        {
            return drawingCanvas.CreateLineObject(line);
        }

        public Collection<ObjectId> CreateObject(string xmlPath)
        {
            return drawingCanvas.CreateObject(xmlPath);
        }

        public Collection<ObjectId> CreatePenObject(DrawingStrokeCollection strokes)
        {
            return drawingCanvas.CreatePenObject(strokes);
        }

        public PenInfoData GetObjectPenProperty(ObjectId id)
        {
            return drawingCanvas.GetObjectPenProperty(id);
        }

        public string GetRecognizedText(ObjectId id)
        {
            return drawingCanvas.GetRecognizedText(id);
        }

        public void RemoveObject(Collection<ObjectId> ids)
        {
            drawingCanvas.RemoveObject(ids);
        }

        public void Operate(OperationObjects operation)
        {
            drawingCanvas.Operate(operation);
        }

        public void ReorderObject(Collection<ObjectId> ids, OrderTypes orderType)
        {
            drawingCanvas.ReorderObject(ids, orderType);
        }

        public LineInfoData GetObjectLineProperty(ObjectId id)
        {
            return drawingCanvas.GetObjectLineProperty(id);
        }

        public void SetObjectLineProperty(ObjectId id, LineInfoData infoData)
        {
            drawingCanvas.SetObjectLineProperty(id, infoData);
        }

        public void DrawFigurePropertyChange(ObjectId id, FigureInfoData infoData)
        {
            drawingCanvas.DrawFigurePropertyChange(id, infoData);
        }

        public PageId GetPageId()
        {
            return drawingCanvas.GetPageId();
        }

        public Point  RendertransformOrigin
        {
            // Same value that SetRenderTransformOrigin writes; both act on objectCanvas and never
            // on drawingCanvas.
            get { return drawingCanvas.objectCanvas.RenderTransformOrigin; }
            set { drawingCanvas.objectCanvas.RenderTransformOrigin = value; }
        }

        public bool IsOpenedPage
        {
            get { return drawingCanvas.IsOpenedPage; }
            set { drawingCanvas.IsOpenedPage = value; }
        }

        public void OpenPage(PageId pageId)
        {
            drawingCanvas.OpenPage(pageId);
        }

        public void ClosePage(bool createThumbnail = true)
        {
            drawingCanvas.ClosePage(createThumbnail);
        }

        public Collection<ObjectId> CancelGroupObject(Collection<ObjectId> ids)
        {
            return drawingCanvas.CancelGroupObject(ids);  
        }

        public bool CanCreateImageObject(int objectCount)
        {
            return drawingCanvas.CanCreateImageObject(objectCount);
        }

        public void UpdateAnalyzedText(IEnumerable<ObjectId> ids)
        {
            drawingCanvas.UpdateAnalyzedText(ids);
        }

        public void CopyObject(Collection<ObjectId> ids)
        {
            drawingCanvas.CopyObject(ids);  
        }

        public Collection<ObjectId> ConvertTextObjects(Dictionary<ObjectId, TextConvertInfo> data)
        {
            return drawingCanvas.ConvertTextObjects(data);  
        }

        public ObjectId CreateFigureObject(Rect rect, FigureInfoData figureInfo, StrokeData strokes = null)
        {
            return drawingCanvas.CreateFigureObject(rect,figureInfo,strokes);  
        }

        public ObjectId CreateGroupObject(Collection<ObjectId> ids)
        {
            return drawingCanvas.CreateGroupObject(ids);
        }

        public ObjectId CreateImageObject(ImageInfoData imageInfo, BitmapImage image, bool IsUndo = true, bool isRescalingNeeded = true)
        {
            return drawingCanvas.CreateImageObject(imageInfo, image, IsUndo, isRescalingNeeded);
        }

        public ObjectId CreateImageObject(string filePath, Size currentPageSize, bool IsUndo = true, bool isRescalingNeeded = true)
        {
            return drawingCanvas.CreateImageObject(filePath, currentPageSize, IsUndo, isRescalingNeeded);
        }



        /// <summary>
        /// Create Images Object
        /// </summary>
        /// <param name="imageItems"></param>
        /// <param name="IsUndo"></param>
        /// <param name="isRescalingNeeded"></param>
        /// <returns></returns>
        public Collection<ObjectId> CreateImageObjects(IDictionary<string, ImageInfoData> imageItems, bool IsUndo = true, bool isRescalingNeeded = true)
        {
            return drawingCanvas.CreateImageObjects(imageItems, IsUndo, isRescalingNeeded);
        }

        /// <summary>
        /// Get operation object
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public OperationObjects GetOperationObject(Collection<ObjectId> ids)
        {
            return drawingCanvas.GetOperationObject(ids);
        }

        public int GetPageIndex()
        {
            return drawingCanvas.GetPageIndex();
        }

        public double GetScale()
        {
            return drawingCanvas.GetScale();
        }

        public BitmapSource GetPagePreviewWithoutErasableObject()
        {
            return drawingCanvas.GetPagePreviewWithoutErasableObject();
        }

        public void Dispose()
        {
            // Disposal is handed to drawingCanvas; this class holds no other disposable field of
            // its own.
            drawingCanvas.Dispose();
        }

        /// <summary>
        /// Parameterless handler type; subscribers learn only that an update was requested, not
        /// what changed.
        /// </summary>
        public delegate void UpdateCanvas();
        public event UpdateCanvas UpdateCanvasChanges;

        /// <summary>
        /// A public delegate field rather than an event, so outside code can assign or invoke it
        /// directly; CanvasUpdate does not raise it.
        /// </summary>
        public EventHandler<EventArgs> OnSHPenCanvasUpdated;

        public void CanvasUpdate()
        {
            // Skipped when there are no subscribers, because invoking a null delegate would throw.
            if (UpdateCanvasChanges != null)
            {
                UpdateCanvasChanges();
            }
        }

         

        public void SetOutputControlStylusTip(int penID, string penType)
        {
            // Changes only the renderer's output control for penID, not the pen settings in
            // drawingCanvas that SetPenType changes. Parsing matches SetPenType: "Marker" maps to
            // StylusTip.Rectangle, while null or empty gives Normal and so Ellipse.
            PenType typeOfPen = PenType.Normal;
            if (!string.IsNullOrEmpty(penType))
            {
                Enum.TryParse(penType, out typeOfPen);
            }

            OutputControl oc = drawingCanvas.inputdynamicRenderer.GetOutputControl(penID);
            // A pen id with no output control is ignored silently, here and in each sibling
            // SetOutputControl* method.
            if (oc != null)
            {
                oc.da.StylusTip = GetStylusTip(typeOfPen);
            }
        }

        public void SetOutputControlColor(int penID, Color penColor)
        {
            OutputControl oc = drawingCanvas.inputdynamicRenderer.GetOutputControl(penID);
            if (oc != null)
            {
                oc.da.Color = penColor;
            }
        }

        public void SetOutputControlThickness(int penID, double penThickness)
        {
            OutputControl oc = drawingCanvas.inputdynamicRenderer.GetOutputControl(penID);
            if (oc != null)
            {
                // Width and height get the same value, so 3.5 gives a 3.5 by 3.5 tip whatever
                // shape StylusTip sets.
                oc.da.Width = penThickness;
                oc.da.Height = penThickness;
            }
        }

        public void SetOutputControlFitToCurve(int penID, bool fitToCurve)
        {
            OutputControl oc = drawingCanvas.inputdynamicRenderer.GetOutputControl(penID);
            if (oc != null)
            {
                oc.da.FitToCurve = fitToCurve;
            }
        }

        public void SetOutputControlIgnorePressure(int penID, bool ignorePressure)
        {
            OutputControl oc = drawingCanvas.inputdynamicRenderer.GetOutputControl(penID);
            if (oc != null)
            {
                oc.da.IgnorePressure = ignorePressure;
            }
        }

        public void SetOutputControlDrawingAttributes(int penID)
        {
            OutputControl oc = drawingCanvas.inputdynamicRenderer.GetOutputControl(penID);
            if (oc != null)
            {
                // The setters above change only oc.da; this copies a Clone() of it into
                // oc.dr.DrawingAttributes. dr therefore gets its own instance, and those edits
                // show in it only after this call.
                oc.dr.DrawingAttributes = oc.da.Clone();
            }
        }

        private static StylusTip GetStylusTip(PenType penType)
        {
            // Marker is the only type mapped to Rectangle; Normal and every other type get
            // Ellipse.
            return (penType == PenType.Marker) ? StylusTip.Rectangle : StylusTip.Ellipse;
        }

        public void SetPageData(double scalefactor, Point displayPosition, int pageType, int zindex, bool isToUpdate = false)
        {
            drawingCanvas.SetPageData(scalefactor, displayPosition, pageType, zindex, isToUpdate);
        }

        public void SetIsErasableImage(PageId pageId, bool iserasableImage)
        {
            // Looks up the stored page through the NoteManager singleton, finding its note by
            // pageId.ParentId. It therefore flags the page named by pageId, which need not be the
            // page open in this canvas, and touches no drawing state here.
            NoteManager.GetInstance().GetNote(pageId.ParentId).GetPage(pageId).IsUpdateEraserImage = iserasableImage;
        }

        public FileTypes GetEnumFileType(string filename)
        {
            // A mapping through EnumTypes alone; the result does not depend on this canvas's
            // state.
            return EnumTypes.ToFileTypes(filename);
        }
        #endregion
    }
}
