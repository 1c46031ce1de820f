using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Media;
using System.Windows.Threading;
using Sharp.RenbeTix.ElnoVo.Note;

namespace Sharp.RenbeTix.ElnoVo.MisaZo
{
    /// <summary>
    /// The live-ink state of one pen: its drawing attributes (da), the renderer that draws the
    /// stroke in progress (dr), the points of that stroke (st), the finished strokes not yet
    /// stored (tempinkpresenter) and the timer that stores them (see PenTimer). A control can hand
    /// its work on to a destination control.
    /// </summary>
    public class OutputControl : IDisposable
    {
        /// <summary>
        /// Draws the stroke in progress of its OutputControl. InputRenderer feeds it the raw
        /// stylus input; the points are collected in the owner's st, and at the pen-up the stroke
        /// moves to the owner's presenter on the UI thread.
        /// </summary>
        public class OutputRenderer : DynamicRenderer
        {
            private readonly OutputControl owner;
            private bool erasing;

            public OutputRenderer(OutputControl owner)
            {
                this.owner = owner;
            }

            /// <summary>Starts a stroke; with isEraser 1 it is an eraser stroke eraserSize wide.</summary>
            public void CallOnStylusDown(RawStylusInput rawStylusInput, int isEraser, int eraserSize, int isMouse)
            {
                erasing = isEraser == 1;
                if (erasing)
                {
                    owner.EraserFlag = 1;
                    owner.EraserStarted = 1;
                    owner.EraserWidth = owner.EraserHeight = eraserSize;
                    var eraser = DrawingAttributes.Clone();
                    eraser.StylusTip = StylusTip.Rectangle;
                    eraser.Width = eraser.Height = Math.Max(eraserSize, 1);
                    eraser.Color = Color.FromArgb(0x40, 0x80, 0x80, 0x80);
                    DrawingAttributes = eraser;
                }
                owner.IsDrawing = true;
                owner.CurrentStylusDeviceId = rawStylusInput.StylusDeviceId;
                lock (owner.st)
                {
                    owner.st.Clear();
                    AddPoints(rawStylusInput);
                }
                // As in EraserDRend: a renderer being replaced on the UI thread (Recreate) may not
                // be hosted yet, and its start must not end the pen thread.
                try
                {
                    base.OnStylusDown(rawStylusInput);
                }
                catch
                {
                }
            }

            public void CallOnStylusMove(RawStylusInput rawStylusInput, int penId)
            {
                lock (owner.st)
                {
                    AddPoints(rawStylusInput);
                }
                base.OnStylusMove(rawStylusInput);
            }

            /// <summary>
            /// Ends the stroke: a pen stroke goes to the unsettled strokes on the UI thread, and the
            /// pen timer starts that stores them on the page.
            /// </summary>
            public void CallOnStylusUp(RawStylusInput rawStylusInput)
            {
                lock (owner.st)
                {
                    AddPoints(rawStylusInput);
                }
                base.OnStylusUp(rawStylusInput);
                owner.CurrentStylusDeviceId = -1;
                if (!erasing)
                {
                    int stylusDeviceId = rawStylusInput.StylusDeviceId;
                    owner.dispatcher.BeginInvoke(new Action(() =>
                    {
                        owner.BackupCurrentStroke(null);
                        owner.inputdynamicRenderer.drawingCanvas.StartPenTimer(owner, stylusDeviceId);
                    }));
                }
                erasing = false;
            }

            private void AddPoints(RawStylusInput rawStylusInput)
            {
                foreach (StylusPoint point in rawStylusInput.GetStylusPoints())
                {
                    owner.st.Add(point);
                }
            }
        }

        /// <summary>
        /// Zero-size element whose stylus plug-ins hold the control's renderer, as EraserCanvas
        /// hosts EraserDRend: only a hosted renderer is active for input and draws while a stroke
        /// is made.
        /// </summary>
        public class RendererHost : UserControl
        {
            public void Host(OutputRenderer renderer)
            {
                StylusPlugIns.Clear();
                if (renderer != null)
                {
                    StylusPlugIns.Add(renderer);
                }
            }
        }

        public DrawingAttributes da;
        public OutputRenderer dr;
        /// <summary>Points of the stroke in progress.</summary>
        public StylusPointCollection st = new StylusPointCollection();
        /// <summary>Finished strokes that are not stored yet; also shows them.</summary>
        public InkPresenter tempinkpresenter;
        /// <summary>Hosts the renderer; the drawing canvas holds it beside the presenter.</summary>
        public RendererHost host = new RendererHost() { Width = 0, Height = 0 };
        public DispatcherTimer dispatcherTimer;
        /// <summary>When set, this control's strokes are settled by that control.</summary>
        public OutputControl destinationControl;
        public InputRenderer inputdynamicRenderer;
        public PenType PenType = PenType.Normal;
        public bool IsDrawing;
        public bool Isusing;
        public int EraserFlag;
        public int EraserStarted;
        public int EraserWidth;
        public int EraserHeight;
        /// <summary>The stylus device whose stroke is in progress here; -1 while none is.</summary>
        public int CurrentStylusDeviceId = -1;
        /// <summary>The pen id this control draws for.</summary>
        public int UniqueID;

        private readonly Dispatcher dispatcher;
        private EventHandler tick;

        public OutputControl(InputRenderer renderer, DrawingAttributes attributes = null)
        {
            dispatcher = Dispatcher.CurrentDispatcher;
            inputdynamicRenderer = renderer;
            da = attributes ?? new DrawingAttributes();
            tempinkpresenter = new InkPresenter() { IsHitTestVisible = false };
            dr = new OutputRenderer(this) { DrawingAttributes = da.Clone() };
            tempinkpresenter.AttachVisuals(dr.RootVisual, dr.DrawingAttributes);
            host.Host(dr);
        }

        /// <summary>
        /// Creates the settle timer; when it fires the unsettled strokes become a pen object of the
        /// canvas and the renderer is replaced, so its live drawing of them goes.
        /// </summary>
        public void RegisterTimer(SHCanvas canvas, int penID)
        {
            UnRegisterTimer();
            dispatcherTimer = new DispatcherTimer(DispatcherPriority.Normal, canvas.Dispatcher);
            tick = (sender, e) =>
            {
                PenTimer.StopTimerAndSetTemporaryStrokesToCanvas(this, canvas, penID);
                Recreate(false);
            };
            dispatcherTimer.Tick += tick;
        }

        public void UnRegisterTimer()
        {
            if (dispatcherTimer != null)
            {
                dispatcherTimer.Stop();
                if (tick != null)
                {
                    dispatcherTimer.Tick -= tick;
                }
                dispatcherTimer = null;
                tick = null;
            }
        }

        /// <summary>Moves the stroke in progress (or the given points) to the unsettled strokes.</summary>
        public void BackupCurrentStroke(StylusPointCollection points = null)
        {
            StylusPointCollection stroke;
            lock (st)
            {
                stroke = points ?? st.Clone();
                st.Clear();
            }
            if (stroke.Count > 0 && EraserFlag == 0)
            {
                tempinkpresenter.Strokes.Add(new Stroke(stroke, da.Clone()));
            }
        }

        /// <summary>Takes the unsettled strokes (with any stroke still in progress) and clears them.</summary>
        public StrokeCollection GetUnSettledStrokes()
        {
            if (st.Count > 0)
            {
                BackupCurrentStroke(null);
            }
            var strokes = tempinkpresenter.Strokes.Clone();
            tempinkpresenter.Strokes.Clear();
            return strokes;
        }

        /// <summary>
        /// Ends the stroke in progress here and moves it to the unsettled strokes; with recreate
        /// the renderer is replaced so only the presenter shows the stroke.
        /// </summary>
        public void SetCurrentStrokeToInkPresenter(bool recreate)
        {
            BackupCurrentStroke(null);
            CurrentStylusDeviceId = -1;
            if (recreate)
            {
                Recreate(false);
            }
        }

        /// <summary>
        /// Ends the open stroke of the given stylus device at a point given in screen coordinates
        /// (the stylus left the canvas, so no pen-up will come) and moves it to its unsettled strokes.
        /// </summary>
        public void SetCurrentStrokeToInkPresenter(int stylusDeviceId, Point screenPoint, bool recreate)
        {
            OutputControl control = inputdynamicRenderer == null ? null : inputdynamicRenderer.GetOutputControl(stylusDeviceId, true);
            if (control == null)
            {
                control = this;
            }
            if (inputdynamicRenderer != null && inputdynamicRenderer.drawingCanvas != null && PresentationSource.FromVisual(inputdynamicRenderer.drawingCanvas) != null)
            {
                Point point = inputdynamicRenderer.drawingCanvas.PointFromScreen(screenPoint);
                lock (control.st)
                {
                    control.st.Add(new StylusPoint(point.X, point.Y));
                }
            }
            control.SetCurrentStrokeToInkPresenter(recreate);
        }

        /// <summary>Drops the stroke in progress: its points and what the renderer drew of it.</summary>
        public void CancelCurrentStroke()
        {
            lock (st)
            {
                st.Clear();
            }
            CurrentStylusDeviceId = -1;
            Recreate(false);
        }

        /// <summary>
        /// Sets the attributes the next strokes of the stylus device (the one this control serves)
        /// are drawn with; with recreate the renderer is replaced at once, so they apply to a
        /// stroke already begun.
        /// </summary>
        public void Changecolor(StylusDevice stylusDevice, Color color, double thickness, bool ignorePressure, bool isSmoothing, bool recreate)
        {
            da.Color = color;
            da.Width = thickness;
            da.Height = thickness;
            da.IgnorePressure = ignorePressure;
            da.FitToCurve = isSmoothing;
            if (recreate)
            {
                Recreate(false);
            }
            else
            {
                dr.DrawingAttributes = da.Clone();
            }
        }

        /// <summary>Forgets the strokes and the stroke in progress.</summary>
        public void Reset()
        {
            lock (st)
            {
                st.Clear();
            }
            tempinkpresenter.Strokes.Clear();
            IsDrawing = false;
            CurrentStylusDeviceId = -1;
            EraserFlag = 0;
            EraserStarted = 0;
        }

        /// <summary>
        /// Replaces the renderer so a stroke cut off mid-way leaves no trace; with reset the
        /// unsettled strokes go as well.
        /// </summary>
        public void Recreate(bool reset = false)
        {
            tempinkpresenter.DetachVisuals(dr.RootVisual);
            var renderer = new OutputRenderer(this) { DrawingAttributes = da.Clone() };
            dr = renderer;
            tempinkpresenter.AttachVisuals(dr.RootVisual, dr.DrawingAttributes);
            host.Host(dr);
            if (reset)
            {
                Reset();
            }
        }

        public void Dispose()
        {
            UnRegisterTimer();
            if (dr != null && tempinkpresenter != null)
            {
                tempinkpresenter.DetachVisuals(dr.RootVisual);
                host.Host(null);
            }
            destinationControl = null;
        }
    }
}
