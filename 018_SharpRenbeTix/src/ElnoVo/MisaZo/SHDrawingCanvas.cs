/*
 * Keeps pen settings per pen id, builds the live-ink output controls that the input renderer draws
 * through, and forwards page and object work to objectCanvas. Settings live in a dictionary filled
 * lazily from a defaults record; pen id -1 writes to the defaults and to every pen already known,
 * so pens first seen later inherit the latest defaults. AddStylusPlugin registers one output
 * control per touch-panel slot in the renderer's four tables and adds its presenter and renderer
 * host as children of this canvas. When a stroke ends by pen-up or by the stylus leaving, the
 * stroke is moved to the control's unsettled strokes and a pen timer is started for the SHCanvas
 * given to InitilizeSHCanvas; without that canvas no timer starts. Screen conversion is cached
 * from the UI thread so the stylus thread can use it.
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
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;

namespace Sharp.RenbeTix.ElnoVo.MisaZo
{
    /// <summary>
    /// The ink surface of a SHCanvas. It keeps the pen settings per pen id (mode, colour,
    /// thickness, translucency, smoothing, pressure, eraser size), the live-ink output controls
    /// that InputRenderer draws through, the area eraser state, and the page canvas
    /// (objectCanvas, a SHPenCanvas) that stores objects. Object operations go to objectCanvas.
    /// Pen id -1 means every pen (and the default for pens seen later).
    /// </summary>
    public class SHDrawingCanvas : Canvas, IDisposable
    {
        /// <summary>
        /// Per-pen settings record; every field is a value type, so the shallow copy from
        /// MemberwiseClone gives each pen a fully independent copy of the defaults.
        /// </summary>
        private class PenSettings
        {
            public OperationalMode Mode = OperationalMode.Pen;
            public Color Color = Colors.Black;
            public PenType PenType = PenType.Normal;
            public double Thickness = 2;
            public double Width = 2;
            public double Height = 2;
            public bool IsTranslucent;
            public bool IsSmoothing = true;
            public bool IgnorePressure = true;
            public bool IsHighLighter;
            public StylusTip StylusTip = StylusTip.Ellipse;
            public double EraserSize = 30;
            public bool LongPress;

            public PenSettings Clone() { return (PenSettings)MemberwiseClone(); }
        }

        /// <summary>Alpha of a translucent pen.</summary>
        private const byte TranslucentAlpha = 0x80;

        /// <summary>
        /// Listeners get only the new state, not the id of the pen whose long-press changed.
        /// </summary>
        public delegate void SetLongPressStatus(bool status);
        /// <summary>Raised when a pen's long-press state changes.</summary>
        public event SetLongPressStatus SetLongPressStatusChanged;

        /// <summary>
        /// The first argument is the pen id passed to SetOperationalMode, so it is -1 when the
        /// change applied to every pen.
        /// </summary>
        public delegate void InitialiseDrawingCanvasSettings(int squaremenuId, OperationalMode operationalMode);
        /// <summary>Raised when a pen's operational mode changes (the square menu id is the pen id).</summary>
        public event InitialiseDrawingCanvasSettings DrawingCanvasSettingsChanged;

        public SHPenCanvas objectCanvas;
        public EraserCanvas erasercanvas;
        public InputRenderer inputdynamicRenderer;
        public GeneratePenID generatePenID;
        /// <summary>
        /// Created together with MouseOutputControlForEraser on the first AddStylusPlugin call
        /// only; later calls keep the existing pair.
        /// </summary>
        public OutputControl MouseOutputControl { get; set; }
        public OutputControl MouseOutputControlForEraser { get; set; }

        /// <summary>Area eraser (BIGPAD1): 0 off, 1 erasing.</summary>
        public int AreaEraserFlag;
        /// <summary>
        /// Set back to 1 whenever HandleAreaEraserBIGPAD1 starts the area eraser; stopping does not
        /// change it.
        /// </summary>
        public int AreaEraserReady = 1;
        public int IsStartedAreaEraserBIGPAD1;
        public int AreaEraserWidth;
        public int AreaEraserHeight;
        public bool isAreaEraserdown;
        public bool isSettingStickyNoteZIndex;
        /// <summary>0 a page, 1 a sticky note.</summary>
        public int PageCanvasType;
        public Point Scalingfactor { get; set; }

        /// <summary>
        /// Settings by pen id, filled lazily by Pen from a clone of defaults; entries are never
        /// removed, not even by RemovePenID.
        /// </summary>
        private readonly Dictionary<int, PenSettings> pens = new Dictionary<int, PenSettings>();
        /// <summary>
        /// Template for pens first seen later; Change with -1 and SetCurrentDefaultOperationalMode
        /// write here.
        /// </summary>
        private PenSettings defaults = new PenSettings();
        private OperationalMode defaultMode = OperationalMode.Pen;
        private OperationalMode currentDefaultMode = OperationalMode.Pen;
        /// <summary>
        /// Only AddNewPenID, RemovePenID and ResetMultiTouchCounterVars touch this set.
        /// </summary>
        private readonly HashSet<int> activePens = new HashSet<int>();
        private SHCanvas shCanvas;
        private bool isFingerOrOther;
        private bool isSelectWithFinger;
        private bool isDualTouchOn;
        private bool isMultitouchOn;
        private bool isDualTouch;
        private bool isBigpad2On;
        private bool isDigitizerModeOn;
        private bool isAreaEraserEnabled;
        private bool forceAreaEraserBIGPAD1;
        private double bigpad1EraserThreshold;
        private bool automaticallyFindEraser;
        private bool isTransparent;
        /// <summary>
        /// Stored and returned by the capture-interval accessors without any use here.
        /// </summary>
        private int captureInterval = 500;
        /// <summary>
        /// Holds the panel window only while the BIGPAD1 area eraser is started, and IntPtr.Zero
        /// otherwise.
        /// </summary>
        private IntPtr areaEraserWindow = IntPtr.Zero;
        /// <summary>
        /// Screen position of this canvas's origin, cached on the UI thread for
        /// PointToScreenThreadSafe.
        /// </summary>
        private Vector screenOffset;
        /// <summary>
        /// Checked first in GetOperationalMode, so it masks every pen's stored mode without
        /// changing it.
        /// </summary>
        private bool isOperationalModeDisabled;

        public SHDrawingCanvas()
        {
            // The page canvas starts at zero size; ReSize gives it the real size.
            objectCanvas = new SHPenCanvas(new Size(0, 0));
            // Identity scaling until RecalculateTransformation reads the display's transform.
            Scalingfactor = new Point(1, 1);
        }

        #region set up

        /// <summary>Finger-or-other mode, the eraser canvas and the input renderer that draws the live ink.</summary>
        public void InitializeDrawingCanvas(bool fingerOrOtherMode)
        {
            // Must be set before AddStylusPlugin runs, because the number of slots created depends
            // on it; a later call with another mode does not rebuild existing slots.
            isFingerOrOther = fingerOrOtherMode;
            // The eraser canvas is created only once, so repeated initialisation keeps the first
            // one.
            if (erasercanvas == null)
            {
                erasercanvas = new EraserCanvas(this);
                // The window hands the eraser its bitmap callback: the eraser draws on the
                // dynamic-renderer thread, and only the UI thread may render the page.
                Children.Add(erasercanvas);
            }
            if (inputdynamicRenderer == null)
            {
                // The renderer is created and installed only when none is present yet.
                AddStylusPlugin(new InputRenderer(Guid.NewGuid(), this));
            }
        }

        public void InitilizeSHCanvas(SHCanvas canvas)
        {
            shCanvas = canvas;
        }

        public void InitilaizeEventHandlers()
        {
            // Removing before adding leaves exactly one subscription however often this is called.
            SizeChanged -= OnSizeChanged;
            SizeChanged += OnSizeChanged;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RecalculateCurrentScreenToClientOffset();
        }

        /// <summary>
        /// Installs the stylus plug-in and its output controls: one per pen slot (10 with finger
        /// or other input, 5 with pens) indexed as the touch panel numbers them, plus the mouse
        /// pen and the mouse eraser.
        /// </summary>
        public void AddStylusPlugin(InputRenderer renderer)
        {
            // Only one input renderer is installed at a time; the previous one stops receiving
            // input.
            if (inputdynamicRenderer != null)
            {
                StylusPlugIns.Remove(inputdynamicRenderer);
            }
            // Assigned before any control is made, because NewOutputControl passes this field to
            // every new OutputControl.
            inputdynamicRenderer = renderer;
            StylusPlugIns.Add(renderer);

            // BigPad2 is checked before Sapphire; with neither panel connected the base numbering
            // is used.
            IIndex index = SHDeviceHelper.IsBigpad2TouchPanelConnected ? new BigPad2Index()
                : SHDeviceHelper.IsSapphireTouchPanelConnected ? (IIndex)new SapphireIndex() : new BaseIndex();
            // Finger or other input gives slots for i from 0 to 9; pen input gives 0 to 4.
            int count = isFingerOrOther ? 10 : 5;
            for (int i = 0; i < count; i++)
            {
                int slot = index.GenerateIndex(isFingerOrOther, i);
                // Slots already registered keep their control, so calling again only adds what is
                // missing.
                if (renderer.outrendererDict.ContainsKey(slot))
                {
                    continue;
                }
                var control = NewOutputControl();
                // Example: a BigPad2 placeholder slot of -3 gets UniqueID 3.
                control.UniqueID = Math.Abs(slot);
                // Every table holds the same key, so that a BigPad2 placeholder (a negative slot) can
                // be re-keyed to a real pen id in all four (InputRenderer.GetOutputControlFromAPI).
                renderer.outrendererDict[slot] = control;
                renderer.outrendererDictforAPIPenId[slot] = control;
                renderer.outrendererDictforStylusId[slot] = control;
                renderer.outrendererDictforUI[slot] = control;
            }
            // Mouse controls are made once and are not entered in the renderer's slot tables.
            if (MouseOutputControl == null)
            {
                MouseOutputControl = NewOutputControl();
                MouseOutputControlForEraser = NewOutputControl();
            }
        }

        private OutputControl NewOutputControl()
        {
            // New controls take colour, thickness, smoothing and pressure from the defaults, not
            // from any pen entry, and the colour carries no translucent alpha.
            var control = new OutputControl(inputdynamicRenderer, new DrawingAttributes() { Color = defaults.Color, Width = defaults.Thickness, Height = defaults.Thickness, FitToCurve = defaults.IsSmoothing, IgnorePressure = defaults.IgnorePressure });
            // Both children are needed: the presenter shows the unsettled strokes and the host
            // carries the renderer's stylus plug-in.
            Children.Add(control.tempinkpresenter);
            Children.Add(control.host);
            return control;
        }

        public void SetCanvasTransparency(bool transparency)
        {
            isTransparent = transparency;
            // Both brushes are non-null, so the canvas keeps taking hit tests either way; the
            // near-white brush has alpha 1 and is barely visible.
            Background = new SolidColorBrush(transparency ? Colors.Transparent : Color.FromArgb(1, 255, 255, 255));
        }

        public void ReSize(Size size)
        {
            // The page canvas is resized as well so both stay the same size, and the cached screen
            // offset is refreshed.
            Width = size.Width;
            Height = size.Height;
            objectCanvas.Resize(size);
            RecalculateCurrentScreenToClientOffset();
        }

        /// <summary>Screen position of a point of this canvas; works from the stylus thread.</summary>
        public Point PointToScreenThreadSafe(Point clientPoint)
        {
            // Off the UI thread, or before the canvas is in a presentation source, WPF's
            // PointToScreen cannot be used.
            if (Dispatcher.CheckAccess() && PresentationSource.FromVisual(this) != null)
            {
                return PointToScreen(clientPoint);
            }
            // Example: client point (100, 50) with scaling (1.5, 1.5) and offset (200, 100) gives
            // screen point (350, 175).
            return new Point(clientPoint.X * Scalingfactor.X + screenOffset.X, clientPoint.Y * Scalingfactor.Y + screenOffset.Y);
        }

        /// <summary>Remembers where the canvas's origin is on screen, for PointToScreenThreadSafe.</summary>
        public void RecalculateCurrentScreenToClientOffset()
        {
            // Without a presentation source the previous offset is kept.
            if (PresentationSource.FromVisual(this) != null)
            {
                Point origin = PointToScreen(new Point(0, 0));
                screenOffset = new Vector(origin.X, origin.Y);
            }
        }

        /// <summary>Takes the display scaling (device pixels per unit) from the current presentation source.</summary>
        public void RecalculateTransformation()
        {
            var source = PresentationSource.FromVisual(this);
            if (source != null && source.CompositionTarget != null)
            {
                // At 96 dpi the transform is identity; at 144 dpi M11 and M22 are 1.5.
                Matrix m = source.CompositionTarget.TransformToDevice;
                Scalingfactor = new Point(m.M11, m.M22);
            }
            RecalculateCurrentScreenToClientOffset();
        }

        #endregion

        #region pen settings

        /// <summary>
        /// A pen id seen for the first time gets a copy of the defaults as they are now; reading
        /// with -1 through here also creates a separate -1 entry.
        /// </summary>
        private PenSettings Pen(int penId)
        {
            PenSettings settings;
            if (!pens.TryGetValue(penId, out settings))
            {
                settings = defaults.Clone();
                pens[penId] = settings;
            }
            return settings;
        }

        /// <summary>Applies a change to one pen, or with -1 to every pen and the defaults.</summary>
        private void Change(int penId, Action<PenSettings> change)
        {
            // With -1 the change reaches the defaults and every existing entry, including any -1
            // entry made by Pen.
            if (penId == -1)
            {
                change(defaults);
                foreach (var settings in pens.Values)
                {
                    change(settings);
                }
            }
            else
            {
                change(Pen(penId));
            }
        }

        public void AddNewPenID(int penId)
        {
            activePens.Add(penId);
            // Creates the pen's settings now, so it keeps the defaults of this moment unless later
            // changed.
            Pen(penId);
        }

        public void RemovePenID(int penId)
        {
            // The pen's settings stay in the dictionary and come back if the id is used again.
            activePens.Remove(penId);
        }

        public void SetIsDualTouchOn(bool value) { isDualTouchOn = value; }
        public bool GetIsDualTouchOn() { return isDualTouchOn; }
        public void SetIsMultitouchOn(bool value) { isMultitouchOn = value; }
        public void SetDualTouch(bool value) { isDualTouch = value; }
        public void SetCaptureInterval(int interval) { captureInterval = interval; }
        public int GetCaptureInterval() { return captureInterval; }
        public void SetIsFingerOrOther(bool value) { isFingerOrOther = value; }
        public bool GetIsFingerOrOther() { return isFingerOrOther; }
        public void SetIsBigpad2On(bool value) { isBigpad2On = value; }
        public void SetIsDigitizerModeOn(bool value) { isDigitizerModeOn = value; }
        public void SetForceAreaEraserBIGPAD1Mode(bool value) { forceAreaEraserBIGPAD1 = value; }
        public void SetBIGPAD1EraserThreshold(double value) { bigpad1EraserThreshold = value; }
        public void SetIsSelectWithFinger(bool value) { isSelectWithFinger = value; }
        public bool GetIsSelectWithFinger() { return isSelectWithFinger; }
        public void SetIsAreaEraserEnabled(bool value) { isAreaEraserEnabled = value; }
        public bool GetIsAreaEraserEnable() { return isAreaEraserEnabled; }
        /// <summary>True while the area eraser is erasing.</summary>
        public bool GetIsAreaEraserOn() { return AreaEraserFlag == 1; }
        public void SetAutomaticallyFindEraser(bool value) { automaticallyFindEraser = value; }
        /// <summary>Whether an eraser stroke removes whole strokes (the eraser is found automatically) rather than erasing along its path.</summary>
        public bool GetIsEraseCompleteStroke() { return automaticallyFindEraser; }

        public void SetEraserSize(double eraserSize, int penId)
        {
            // With -1 every known pen and the defaults get the new size.
            Change(penId, p => p.EraserSize = eraserSize);
        }

        public double GetEraserSize(int penId)
        {
            return Pen(penId).EraserSize;
        }

        /// <summary>Sets the pen's mode and tells the listeners.</summary>
        public void SetOperationalMode(OperationalMode mode, int penId = -1)
        {
            // The event is raised even when the mode did not change.
            Change(penId, p => p.Mode = mode);
            // Copying the handler first keeps an unsubscribe between the null check and the call
            // from causing a null call.
            var handler = DrawingCanvasSettingsChanged;
            if (handler != null)
            {
                handler(penId, mode);
            }
        }

        public OperationalMode GetOperationalMode(int penId = -1)
        {
            if (isOperationalModeDisabled)
            {
                return OperationalMode.Other;
            }
            // With -1 the defaults are read directly, not the -1 entry that Pen would create.
            return penId == -1 ? defaults.Mode : Pen(penId).Mode;
        }

        /// <summary>
        /// While disabled every pen reads as OperationalMode.Other, so input draws and erases
        /// nothing (e.g. while a sticky note is dragged); the pens keep their own modes.
        /// </summary>
        public void DisableOperationalMode() { isOperationalModeDisabled = true; }
        /// <summary>
        /// Pens resume the modes they held before DisableOperationalMode, including changes made
        /// while disabled.
        /// </summary>
        public void EnabelOperationalMode() { isOperationalModeDisabled = false; }

        public int GetPenID(StylusEventArgs e) { return GetPenID(e.StylusDevice.Id); }

        /// <summary>The pen id of a stylus device: the pen the input renderer found for it, else the device id.</summary>
        public int GetPenID(int stylusDeviceId)
        {
            int penId;
            // Example: device 12 mapped to pen 3 gives 3; an unmapped device 7 gives 7.
            if (inputdynamicRenderer != null && inputdynamicRenderer.StylusIdtoPenIdforUI.TryGetValue(stylusDeviceId, out penId))
            {
                return penId;
            }
            return stylusDeviceId;
        }

        /// <summary>Forgets which pens are drawing at the moment.</summary>
        public void ResetMultiTouchCounterVars()
        {
            activePens.Clear();
        }

        /// <summary>The mode pens return to (set for every pen at once).</summary>
        public void SetDefaultOperationalMode(OperationalMode mode)
        {
            // Unlike SetCurrentDefaultOperationalMode, this overwrites every known pen and raises
            // DrawingCanvasSettingsChanged with -1.
            defaultMode = mode;
            SetOperationalMode(mode, -1);
        }

        /// <summary>The mode of the active square menu; pens not yet seen start in it.</summary>
        public void SetCurrentDefaultOperationalMode(OperationalMode mode)
        {
            // Only the defaults change: pens already in the dictionary keep their mode and no
            // event is raised.
            currentDefaultMode = mode;
            defaults.Mode = mode;
        }

        public void SetPenColor(Color color, int penId = -1) { Change(penId, p => p.Color = color); }
        public Color GetPenColor(int penId = -1) { return Pen(penId).Color; }
        public void SetLEDPenColor(int penId, Color color) { Change(penId, p => p.Color = color); }
        public void SetPenType(PenType type, int penId = -1)
        {
            Change(penId, p =>
            {
                p.PenType = type;
                // Changing the type also resets the tip, so a tip set earlier with SetStylusTip is
                // overwritten.
                p.StylusTip = type == PenType.Marker ? StylusTip.Rectangle : StylusTip.Ellipse;
            });
        }
        public PenType GetPenType(int penId = -1) { return Pen(penId).PenType; }
        /// <summary>
        /// Width and Height follow the thickness, so SetWidth or SetHeight must be called after
        /// this to keep a different size.
        /// </summary>
        public void SetPenThickness(double thickness, int penId = -1) { Change(penId, p => { p.Thickness = thickness; p.Width = thickness; p.Height = thickness; }); }
        public double GetPenThickness(int penId) { return Pen(penId).Thickness; }
        public void SetWidth(double width, int penId = -1) { Change(penId, p => p.Width = width); }
        public void SetHeight(double height, int penId = -1) { Change(penId, p => p.Height = height); }
        public void SetIsTranslucent(bool value, int penId = -1) { Change(penId, p => p.IsTranslucent = value); }
        public bool GetIsPenTranslucent(int penId) { return Pen(penId).IsTranslucent; }
        /// <summary>Alpha a pen's colour gets: half for a translucent pen, opaque otherwise.</summary>
        public byte GetAlphaValue(int penId) { return Pen(penId).IsTranslucent ? TranslucentAlpha : (byte)255; }
        public void SetIsSmoothing(bool value, int penId = -1) { Change(penId, p => p.IsSmoothing = value); }
        /// <summary>
        /// Same field as SetIsSmoothing; the two setters are interchangeable.
        /// </summary>
        public void SetFitToCurve(bool value, int penId = -1) { Change(penId, p => p.IsSmoothing = value); }
        public bool GetIsPenSmoothing(int penId) { return Pen(penId).IsSmoothing; }
        public void SetIgnorePressure(bool value, int penId = -1) { Change(penId, p => p.IgnorePressure = value); }
        public bool GetIgnorePressureValue(int penId) { return Pen(penId).IgnorePressure; }
        public void SetIsHighLighter(bool value, int penId = -1) { Change(penId, p => p.IsHighLighter = value); }
        public void SetStylusTip(StylusTip tip, int penId = -1) { Change(penId, p => p.StylusTip = tip); }

        /// <summary>Sets the pen settings every pen starts with.</summary>
        public void SetDefaultPenSettings(Color penColor, string penType, double strokeWidth, bool isSmoothing, bool isTranslucent, bool isIgnorePressure, double eraserSize)
        {
            // A null or empty name keeps Normal; otherwise the case-sensitive TryParse decides the
            // type.
            PenType type = PenType.Normal;
            if (!string.IsNullOrEmpty(penType))
            {
                Enum.TryParse(penType, out type);
            }
            // Each call uses -1, so the defaults and every pen already seen get these values.
            SetPenColor(penColor, -1);
            SetPenType(type, -1);
            SetPenThickness(strokeWidth, -1);
            SetIsSmoothing(isSmoothing, -1);
            SetIsTranslucent(isTranslucent, -1);
            SetIgnorePressure(isIgnorePressure, -1);
            SetEraserSize(eraserSize, -1);
        }

        public bool GetIsLongPressStatus(int penId)
        {
            return Pen(penId).LongPress;
        }

        /// <summary>Marks a pen as long-pressed (its strokes are settled at once) and tells the listeners on a change.</summary>
        public void SetIsLongPressStatus(int penId, bool status)
        {
            // Creates the pen's settings if the id is new, then returns early when the state is
            // unchanged so listeners hear only real changes.
            var pen = Pen(penId);
            if (pen.LongPress == status)
            {
                return;
            }
            pen.LongPress = status;
            var handler = SetLongPressStatusChanged;
            if (handler != null)
            {
                handler(status);
            }
        }

        #endregion

        #region area eraser

        /// <summary>Turns the BIGPAD1 area eraser on for the panel window, or off.</summary>
        public void HandleAreaEraserBIGPAD1(bool start, IntPtr window)
        {
            // The window is kept only while started; stopping clears it.
            areaEraserWindow = start ? window : IntPtr.Zero;
            if (start)
            {
                // Starting does not set AreaEraserFlag; stopping clears it together with the
                // eraser size.
                AreaEraserReady = 1;
                IsStartedAreaEraserBIGPAD1 = 1;
            }
            else
            {
                AreaEraserFlag = 0;
                AreaEraserWidth = AreaEraserHeight = 0;
                IsStartedAreaEraserBIGPAD1 = 0;
            }
        }

        /// <summary>A stylus leaving the canvas ends any eraser stroke of its output control.</summary>
        public void StylusLeave_ResetEraser(StylusEventArgs e)
        {
            if (inputdynamicRenderer == null || e == null || e.StylusDevice == null)
            {
                return;
            }
            // Only a control whose EraserFlag is 1 is touched; a pen stroke in progress is left
            // for CommitStrokes.
            OutputControl control = inputdynamicRenderer.GetOutputControl(e.StylusDevice.Id, true);
            if (control != null && control.EraserFlag == 1)
            {
                control.st.Clear();
                // Clearing the flag matters because BackupCurrentStroke stores no stroke while
                // EraserFlag is non-zero.
                control.EraserFlag = 0;
                control.EraserStarted = 0;
                // Replacing the renderer removes the eraser rectangle it drew for the cut-off
                // stroke.
                control.Recreate(false);
            }
        }

        /// <summary>
        /// A stylus leaving the canvas gets no pen-up here: its open stroke is ended now and
        /// settled on the page canvas by its timer.
        /// </summary>
        public void CommitStrokes(StylusEventArgs e)
        {
            if (inputdynamicRenderer == null || e == null || e.StylusDevice == null)
            {
                return;
            }
            // Falls back to the lookup without the flag when the first finds no control.
            OutputControl control = inputdynamicRenderer.GetOutputControl(e.StylusDevice.Id, true) ?? inputdynamicRenderer.GetOutputControl(e.StylusDevice.Id);
            // Eraser strokes and strokes with no points are not committed.
            if (control != null && control.EraserFlag == 0 && control.st.Count > 0)
            {
                // Recreate replaces the renderer, so only the presenter shows the moved stroke,
                // not the live drawing as well.
                control.SetCurrentStrokeToInkPresenter(true);
                // Without a SHCanvas the stroke stays unsettled in the presenter.
                if (shCanvas != null)
                {
                    PenTimer.StartTimer(control, shCanvas, GetPenID(e));
                }
            }
        }

        /// <summary>A stroke of the control ended (pen-up): its unsettled strokes are stored on the page by its pen timer.</summary>
        public void StartPenTimer(OutputControl control, int stylusDeviceId)
        {
            // Eraser strokes are never added to the presenter, so after one there is nothing to
            // settle and no timer starts.
            if (shCanvas != null && control.tempinkpresenter.Strokes.Count > 0)
            {
                PenTimer.StartTimer(control, shCanvas, GetPenID(stylusDeviceId));
            }
        }

        #endregion

        #region page

        public bool IsOpenedPage
        {
            // The open-page state lives only in objectCanvas; this property reads and writes it
            // there.
            get { return objectCanvas.IsOpenedPage; }
            set { objectCanvas.IsOpenedPage = value; }
        }

        public void OpenPage(PageId pageId) { objectCanvas.OpenPage(pageId); }
        public void ClosePage(bool createThumbnail = true) { objectCanvas.ClosePage(createThumbnail); }
        public PageId GetPageId() { return objectCanvas.GetPageId(); }
        public int GetPageIndex() { return objectCanvas.GetPageIndex(); }
        public Size GetPageSize() { return objectCanvas.GetPageSize(); }
        public void SetPageSize(Point offset, Size size) { objectCanvas.SetPageSize(offset, size); }
        public double GetScale() { return objectCanvas.GetScale(); }
        public BitmapSource GetPagePreview() { return objectCanvas.GetPagePreview(); }
        public void SetPagePreview(BitmapSource bitmapSource) { objectCanvas.SetPagePreview(bitmapSource); }
        public void ClearPagePreview() { objectCanvas.ClearPagePreview(); }
        public BitmapSource GetPagePreviewWithoutErasableObject() { return objectCanvas.GetPagePreviewWithoutErasableObject(); }
        public BitmapSource GetPagePreviewWithoutErasableObjectForOverlayMode() { return objectCanvas.GetPagePreviewWithoutErasableObjectForOverlayMode(); }
        /// <summary>The page without erasable objects, what the eraser shows under its rectangle.</summary>
        public BitmapSource CreateCacheWithoutErasableImage() { return objectCanvas.GetPagePreviewWithoutErasableObject(); }
        public int IsPageNonErasableUpdated() { return objectCanvas.IsPageNonErasableUpdated(); }
        public void SetWhiteBoard(BackgroundSettingWhite background) { objectCanvas.SetWhiteBoard(background); }
        public void SetBackgroundImage(BitmapImage image, FitTypes type) { objectCanvas.SetBackgroundImage(image, type); }
        public void SetBackgroundImage(FitTypes type, string filePath) { objectCanvas.SetBackgroundImage(type, filePath); }
        public void SetBackgroundColor(Color color) { objectCanvas.SetBackgroundColor(color); }
        public void SetPageData(double scalefactor, Point displayPosition, int pageType, int zindex, bool isToUpdate = false) { objectCanvas.SetPageData(scalefactor, displayPosition, pageType, zindex, isToUpdate); }

        #endregion

        #region objects

        public Collection<ObjectId> CreatePenObject(DrawingStrokeCollection strokes) { return objectCanvas.CreatePenObject(strokes); }
        public ObjectId CreateLineObject(DecoratedLine line) { return objectCanvas.CreateLineObject(line); }
        public ObjectId CreateTextObject(TextInfoData text, Rect rect) { return objectCanvas.CreateTextObject(text, rect); }
        public Collection<ObjectId> CreateObject(string xmlPath) { return objectCanvas.CreateObject(xmlPath); }
        public ObjectId CreateFigureObject(Rect rect, FigureInfoData figureInfo, StrokeData strokes = null) { return objectCanvas.CreateFigureObject(rect, figureInfo, strokes); }
        public ObjectId CreateGroupObject(Collection<ObjectId> ids) { return objectCanvas.CreateGroupObject(ids); }
        public ObjectId CreateImageObject(ImageInfoData imageInfo, BitmapImage image, bool IsUndo = true, bool isRescalingNeeded = true) { return objectCanvas.CreateImageObject(imageInfo, image, IsUndo, isRescalingNeeded); }
        public ObjectId CreateImageObject(string filePath, Size currentPageSize, bool IsUndo = true, bool isRescalingNeeded = true) { return objectCanvas.CreateImageObject(filePath, currentPageSize, IsUndo, isRescalingNeeded); }
        public Collection<ObjectId> CreateImageObjects(IDictionary<string, ImageInfoData> imageItems, bool IsUndo = true, bool isRescalingNeeded = true) { return objectCanvas.CreateImageObjects(imageItems, IsUndo, isRescalingNeeded); }
        public bool CanCreateImageObject(int objectCount) { return objectCanvas.CanCreateImageObject(objectCount); }
        public Collection<ObjectId> ConvertTextObjects(Dictionary<ObjectId, TextConvertInfo> data) { return objectCanvas.ConvertTextObjects(data); }
        public Collection<ObjectId> CancelGroupObject(Collection<ObjectId> ids) { return objectCanvas.CancelGroupObject(ids); }
        public void CopyObject(Collection<ObjectId> ids) { objectCanvas.CopyObject(ids); }
        public void CutObject(Collection<ObjectId> ids) { objectCanvas.CutObject(ids); }
        public Collection<ObjectId> PasteObject(Point point) { return objectCanvas.PasteObject(point); }
        public Collection<ObjectId> DuplicateObject(Point point, Collection<ObjectId> ids) { return objectCanvas.DuplicateObject(point, ids); }
        public void RemoveObject(Collection<ObjectId> ids) { objectCanvas.RemoveObject(ids); }
        public void RemoveAllObject() { objectCanvas.RemoveAllObject(); }
        public void ReorderObject(Collection<ObjectId> ids, OrderTypes orderType) { objectCanvas.ReorderObject(ids, orderType); }
        public void Operate(OperationObjects operation) { objectCanvas.Operate(operation); }
        public OperationObjects GetOperationObject(Collection<ObjectId> ids) { return objectCanvas.GetOperationObject(ids); }
        public OperationObjects GetHitObject(Stroke area) { return objectCanvas.GetHitObject(area); }
        public OperationObjects GetHitObject(Point point, double diameter) { return objectCanvas.GetHitObject(point, diameter); }
        public Collection<ObjectId> EraseStroke(DrawingStrokeCollection eraserStrokes) { return objectCanvas.EraseStroke(eraserStrokes); }
        public Collection<ObjectId> EraseStroke(Collection<Rect> rects) { return objectCanvas.EraseStroke(rects); }
        public int GetObjectCount() { return objectCanvas.GetObjectCount(); }
        public void HighlightObject(Dictionary<ObjectId, Brush> highlights) { objectCanvas.HighlightObject(highlights); }
        public void CancelHighlightObject(Collection<ObjectId> ids) { objectCanvas.CancelHighlightObject(ids); }
        public void CancelAllHighlightObject() { objectCanvas.CancelAllHighlightObject(); }
        public void SetObjectVisibility(ObjectId id, Visibility visibility) { objectCanvas.SetObjectVisibility(id, visibility); }
        public void SetObjectPenProperty(Collection<ObjectId> ids, NullableDrawingAttributes attribute) { objectCanvas.SetObjectPenProperty(ids, attribute); }
        public void DrawPenPropertyChange(Collection<ObjectId> ids, NullableDrawingAttributes attribute) { objectCanvas.DrawPenPropertyChange(ids, attribute); }
        public PenInfoData GetObjectPenProperty(ObjectId id) { return objectCanvas.GetObjectPenProperty(id); }
        public Dictionary<ObjectId, PenInfoData> GetObjectPenPropertys(ObjectId id) { return objectCanvas.GetObjectPenPropertys(id); }
        public void SetObjectFigureProperty(ObjectId id, FigureInfoData infoData) { objectCanvas.SetObjectFigureProperty(id, infoData); }
        public void DrawFigurePropertyChange(ObjectId id, FigureInfoData infoData) { objectCanvas.DrawFigurePropertyChange(id, infoData); }
        public FigureInfoData GetObjectFigureProperty(ObjectId id) { return objectCanvas.GetObjectFigureProperty(id); }
        public void SetObjectLineProperty(ObjectId id, LineInfoData infoData) { objectCanvas.SetObjectLineProperty(id, infoData); }
        public void DrawLinePropertyChange(ObjectId id, LineInfoData infoData) { objectCanvas.DrawLinePropertyChange(id, infoData); }
        public LineInfoData GetObjectLineProperty(ObjectId id) { return objectCanvas.GetObjectLineProperty(id); }
        public void SetObjectTextProperty(ObjectId id, TextInfoData infoData) { objectCanvas.SetObjectTextProperty(id, infoData); }
        public void DrawTextPropertyChange(ObjectId id, TextInfoData infoData) { objectCanvas.DrawTextPropertyChange(id, infoData); }
        public TextInfoData GetObjectTextProperty(ObjectId id) { return objectCanvas.GetObjectTextProperty(id); }
        public void SetObjectImageProperty(ObjectId id, ImageInfoData imageInfo) { objectCanvas.SetObjectImageProperty(id, imageInfo); }
        public ImageInfoData GetObjectImageProperty(ObjectId id) { return objectCanvas.GetObjectImageProperty(id); }
        public BitmapImage GetImageObjectOriginalImage(ObjectId id) { return objectCanvas.GetImageObjectOriginalImage(id); }
        public string GetRecognizedText(ObjectId id) { return objectCanvas.GetRecognizedText(id); }
        public void UpdateAnalyzedText(IEnumerable<ObjectId> ids) { objectCanvas.UpdateAnalyzedText(ids); }

        #endregion

        public void Dispose()
        {
            // Removing the plug-in first stops further input reaching the output controls while
            // they are torn down.
            if (inputdynamicRenderer != null)
            {
                StylusPlugIns.Remove(inputdynamicRenderer);
            }
            if (erasercanvas != null)
            {
                erasercanvas.Dispose();
                erasercanvas = null;
            }
            // Only the mouse controls are disposed here; the slot controls stay in the renderer's
            // tables.
            if (MouseOutputControl != null) MouseOutputControl.Dispose();
            if (MouseOutputControlForEraser != null) MouseOutputControlForEraser.Dispose();
            // Clears every presenter and renderer host added by NewOutputControl, along with the
            // eraser canvas.
            Children.Clear();
        }
    }
}
