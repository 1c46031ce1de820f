using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Linq;
using System.Windows.Ink;
using System.Collections.Generic;
using Sharp.RenbeTix.ElnoVo.Note;
using System.Windows.Threading;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using System.Collections.ObjectModel;
using Sharp.RenbeTix.SHPenData.Types;

namespace Sharp.RenbeTix.ElnoVo.MisaZo
{
    /// <summary>
    /// Handles the delay between a stroke ending and its strokes being turned into stored pen
    /// objects.
    /// </summary>
    public static class PenTimer
    {
        /// <summary>
        /// Start or Restart the timer of the Dynamic Renderer of the Out Renderer
        /// </summary>
        /// <param name="outCtrl"></param>
        public static bool StartTimer(OutputControl outCtrl, SHCanvas objectCanvas, int penID)
        {
            // A control that forwards to a destination runs its timer on that destination, so the
            // pen type is carried over first.
            if (outCtrl.destinationControl != null)
            {
                PenType currentPenType = outCtrl.PenType;
                outCtrl = outCtrl.destinationControl;
                outCtrl.PenType = currentPenType;
            }

            // Stopping before the new interval is set restarts the countdown from zero on each new
            // stroke.
            if (outCtrl.dispatcherTimer != null)
            {
                outCtrl.dispatcherTimer.Stop();
            }

            // The timer is created lazily on first use for this control.
            if (outCtrl.dispatcherTimer == null)
                outCtrl.RegisterTimer(objectCanvas, penID);

            if (objectCanvas.drawingCanvas.GetIsLongPressStatus(penID))
            {
                // A long-pressed pen uses a zero interval so the strokes are settled on the next
                // dispatcher tick.
                outCtrl.dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 0);
            }
            else
            {
                outCtrl.dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, objectCanvas.drawingCanvas.GetCaptureInterval());
            }

            outCtrl.dispatcherTimer.Start();
            // Cleared as the countdown starts, marking the stroke as finished.
            outCtrl.IsDrawing = false;
            return true;
        }

        /// <summary>
        /// Stop the timer of the Dynamic Renderer Out Renderer
        /// </summary>
        /// <param name="outCtrl"></param>
        public static bool StopTimer(OutputControl outCtrl)
        {
            // Returns false when there is no control or no timer to stop.
            if (outCtrl == null) return false;
            if (outCtrl.destinationControl != null)
            {
                outCtrl = outCtrl.destinationControl;
            }

            if (outCtrl.dispatcherTimer == null)
            {
                //The dispatcher timer was not initialized for this OutputControl so we will just return.
                return false;
            }
            outCtrl.dispatcherTimer.Stop();

            return true;
        }

        /// <summary>
        /// Restart the timer of the Dynamic Renderer Out Renderer
        /// </summary>
        /// <param name="outCtrl"></param>
        private static bool RestartTimer(OutputControl outCtrl)
        {
            if (outCtrl.destinationControl != null)
            {
                outCtrl = outCtrl.destinationControl;
            }

            if (outCtrl.dispatcherTimer == null)
            {
                //The dispatcher timer was not initialized for this OutputControl so we will just return.
                return false;
            }
            outCtrl.dispatcherTimer.Stop();
            outCtrl.dispatcherTimer.Start();

            return true;
        }

        /// <summary>
        /// Stop the timer of the Dynamic Renderer Out Renderer.
        /// Add the unsettled temporary strokes to the object canvas.
        /// </summary>
        /// <param name="outCtrl"></param>
        /// <param name="objectCanvas"></param>
        public static bool StopTimerAndSetTemporaryStrokesToCanvas(OutputControl outCtrl, SHCanvas objectCanvas, int penID = -1)
        {
            // Strokes of the long-pressed pen whose X+Y spread is under this many units count as a
            // press, not a stroke.
            int Threshhold = 15;

            if (outCtrl == null) return false;
            if (outCtrl.destinationControl != null)
            {
                outCtrl.destinationControl.PenType = outCtrl.PenType;
                outCtrl = outCtrl.destinationControl;
            }

            // The timer is removed before settling so it cannot fire again on the same strokes.
            outCtrl.UnRegisterTimer();

            // With no temporary strokes there is nothing to store; the control is reset and false
            // is returned.
            if (outCtrl.tempinkpresenter.Strokes.Count == 0)
            {
                outCtrl.Reset();
                outCtrl.inputdynamicRenderer.ClearOutrendererDict();
                return false;
            }
            Collection<ObjectId> senpaiObjectList = new Collection<ObjectId>();
            StrokeCollection unsettledStrokes = outCtrl.GetUnSettledStrokes();

            // Only checked when a pen id is passed; the default of -1 skips the long-press filter.
            if (-1 != penID && objectCanvas.drawingCanvas.GetIsLongPressStatus(penID))
            {
                if (unsettledStrokes != null && 0 < unsettledStrokes.Count)
                {
                    // The spread of X+Y over the last stroke's points measures how far it moved;
                    // e.g. values from 100 to 110 give 10, under 15, so the stroke is dropped.
                    double max = unsettledStrokes[unsettledStrokes.Count - 1].StylusPoints.Max(p => p.X + p.Y);
                    double min = unsettledStrokes[unsettledStrokes.Count - 1].StylusPoints.Min(p => p.X + p.Y);
                    if (Threshhold > (int)(max - min))
                    {
                        unsettledStrokes.RemoveAt(unsettledStrokes.Count - 1);
                    }
                }
            }

            // While a sticky note's z-order is being set, a single stroke with a spread under 5 is
            // discarded.
            if (objectCanvas.drawingCanvas.isSettingStickyNoteZIndex)
            {
                if (unsettledStrokes != null && 1 == unsettledStrokes.Count)
                {
                    double max = unsettledStrokes[unsettledStrokes.Count - 1].StylusPoints.Max(p => p.X + p.Y);
                    double min = unsettledStrokes[unsettledStrokes.Count - 1].StylusPoints.Min(p => p.X + p.Y);
                    if (5 > (int)(max - min))
                    {
                        //This was an erroneous stroke, so remove it.
                        unsettledStrokes.RemoveAt(unsettledStrokes.Count - 1);
                    }
                }
            }

            // The sticky note flag holds only for one settle and is cleared whatever happened
            // above.
            objectCanvas.drawingCanvas.isSettingStickyNoteZIndex = false;

            //Create Pen Object, and send delta event to other shells.
            if (unsettledStrokes != null && unsettledStrokes.Count > 0)
            {
                switch (outCtrl.PenType)
                {
                    case PenType.Normal:
                        senpaiObjectList = objectCanvas.CreatePenObject(new DrawingStrokeCollection(unsettledStrokes, PenTypes.Normal));
                        break;
                    case PenType.Marker:
                        //Marker sometimes triggers an error when pressed without moving away from the panel.
                        if (unsettledStrokes[0].StylusPoints.Count >= 2)
                        {
                            senpaiObjectList = objectCanvas.CreatePenObject(new DrawingStrokeCollection(unsettledStrokes, PenTypes.Marker));
                        }
                        else
                        {
                            return true;
                        }
                        break;
                    case PenType.PressureSensitive:
                        senpaiObjectList = objectCanvas.CreatePenObject(new DrawingStrokeCollection(unsettledStrokes, PenTypes.Stylus));
                        break;
                    case PenType.Brush:
                        senpaiObjectList = objectCanvas.CreatePenObject(new DrawingStrokeCollection(unsettledStrokes, PenTypes.Brush));
                        break;
                    case PenType.Figure:
                        senpaiObjectList = objectCanvas.CreatePenObject(new DrawingStrokeCollection(unsettledStrokes, PenTypes.Figure));
                        break;
                }
            }
            // Called even when nothing was created, with an empty list in that case.
            objectCanvas.GetOperationObject(senpaiObjectList);

            //Clear the out renderer dictionary (it contains temporary strokes that could mess up the next dynamic renderer usage).
            outCtrl.inputdynamicRenderer.ClearOutrendererDict();
            return true;
        }

        /// <summary>
        /// Stop the timer of the Dynamic Renderer Out Renderer.
        /// Add the unsettled temporary strokes to the object canvas.
        /// </summary>
        /// <param name="outCtrl"></param>
        /// <param name="objectCanvas"></param>
        public static bool StopTimerAndSetTemporaryStrokesToCanvas(OutputControl outCtrl, SHDrawingCanvas objectCanvas, DispatcherTimer currentdt = null, bool ReplaceDynamicRenderer = true)
        {
            // Variant for a drawing canvas that can also stop an outside timer and rebuild the
            // renderers.
            if (outCtrl == null) return false;
            if (outCtrl.destinationControl != null)
            {
                outCtrl = outCtrl.destinationControl;
            }

            outCtrl.UnRegisterTimer();
            if (currentdt != null)
            {
                currentdt.Stop();
                currentdt.IsEnabled = false;
                // The control's timer reference is dropped so the next start creates a new one.
                outCtrl.dispatcherTimer = null;
            }

            if (outCtrl.tempinkpresenter.Strokes.Count == 0)
            {
                if (ReplaceDynamicRenderer)
                {
                    //Create a duplicate of the Dictionary inputDict so as to escape the "innerPointer" issue.
                    //The settled control is added: the canvas holds the mouse's apart from the dictionary.
                    List<OutputControl> outCtrlsList = outCtrl.inputdynamicRenderer.outrendererDict.Values.Concat(new[] { outCtrl }).ToList();

                    for (int i = 0; i < outCtrlsList.Count; i++)
                    {
                        outCtrlsList[i].Recreate(false);
                    }
                }
                outCtrl.Reset();
                outCtrl.inputdynamicRenderer.ClearOutrendererDict();
                return false;
            }
            Collection<ObjectId> senpaiObjectList = new Collection<ObjectId>();
            // No long-press, sticky note or short Marker filtering here, unlike the SHCanvas
            // variant.
            StrokeCollection unsettledStrokes = outCtrl.GetUnSettledStrokes();

            //Create Pen Object, and send delta event to other shells.
            if (unsettledStrokes.Count > 0)
            {
                switch (outCtrl.PenType)
                {
                    case PenType.Normal:
                        senpaiObjectList = objectCanvas.CreatePenObject(new DrawingStrokeCollection(unsettledStrokes, PenTypes.Normal));
                        break;
                    case PenType.Marker:
                        senpaiObjectList = objectCanvas.CreatePenObject(new DrawingStrokeCollection(unsettledStrokes, PenTypes.Marker));
                        break;
                    case PenType.PressureSensitive:
                        senpaiObjectList = objectCanvas.CreatePenObject(new DrawingStrokeCollection(unsettledStrokes, PenTypes.Stylus));
                        break;
                    case PenType.Brush:
                        senpaiObjectList = objectCanvas.CreatePenObject(new DrawingStrokeCollection(unsettledStrokes, PenTypes.Brush));
                        break;
                    case PenType.Figure:
                        senpaiObjectList = objectCanvas.CreatePenObject(new DrawingStrokeCollection(unsettledStrokes, PenTypes.Figure));
                        break;
                }
            }
            objectCanvas.GetOperationObject(senpaiObjectList);
            if (ReplaceDynamicRenderer)
            {
                //Create a duplicate of the Dictionary inputDict so as to escape the "innerPointer" issue.
                //The settled control is added: the canvas holds the mouse's apart from the dictionary.
                List<OutputControl> outCtrlsList = outCtrl.inputdynamicRenderer.outrendererDict.Values.Concat(new[] { outCtrl }).ToList();

                for (int i = 0; i < outCtrlsList.Count; i++)
                {
                    outCtrlsList[i].Recreate(false);
                }
            }
                //Clear the out renderer dictionary (it contains temporary strokes that could mess up the next dynamic renderer usage).
                outCtrl.inputdynamicRenderer.ClearOutrendererDict();
            
            return true;
        }
    }
}
