/*
 * Turns stylus, touch and mouse input arriving on the pen thread into ink drawn by OutputControl
 * objects on an SHDrawingCanvas, plus an area-erase mode routed to the canvas's erasercanvas.
 * Outside that mode each event gets a pen id, often from Filter, which queries the native
 * GetMultiPenData and encodes the id into each point's pressure. It then gets a control, looked up
 * by pen id or stylus device id, and falls back to the canvas's mouse controls when there is none.
 * Objects handed to NotifyWhenProcessed return in the Processed overrides on the UI thread, which
 * mirror pairings into UI-side maps, finish erases and free pooled controls.
 */
using Sharp.RenbeTix.PenPressureLib;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenData.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using System.Runtime.InteropServices;

namespace Sharp.RenbeTix.ElnoVo.MisaZo
{
    /// <summary>
    /// This class receive RawstylusInput and create InkInput to draw on InkCanvas.
    /// </summary>
    public class InputRenderer : DynamicRenderer, IDisposable
    {
        #region Variables

        /// <summary>
        /// Signature of ClearStylusPoints, which OnStylusUpProcessed invokes after a point erase
        /// has gathered its points.
        /// </summary>
        delegate void ClearStylusPointsDelegate(ProcessedEraserEventArgs callBackData);
        /// <summary>
        /// Callback data for a point erase: the processed callbacks copy the X and Y of
        /// rawStylusInput's points into oc.st, and on up they erase along them.
        /// </summary>
        public struct ProcessedEraserEventArgs
        {
            public RawStylusInput rawStylusInput;
            public int IsMouse;
            public OutputControl oc;

            /// <summary>
            /// Drops the references to the control and the raw input so the callback data no longer
            /// holds them.
            /// </summary>
            public void Reset()
            {
                this.oc = null;
                this.rawStylusInput = null;
            }
        }
        /// <summary>
        /// Carries a stylus-to-pen-id pairing from the pen thread to OnStylusDownProcessed and
        /// OnStylusMoveProcessed, which copy it into the UI-side maps.
        /// </summary>
        private struct ProcessedEventArgs
        {
            public int StylusDeviceId;
            public int penid;            

        }	
	
        //Draw Variables
        public SHDrawingCanvas drawingCanvas;
        /// <summary>
        /// Starts as a no-op; RegisterClearStylusPoints swaps in ClearStylusPointsAPI, which clears
        /// the control's points once and then puts the no-op back.
        /// </summary>
        ClearStylusPointsDelegate ClearStylusPoints = new ClearStylusPointsDelegate((a) => { });

        //BigPad2 - NEW
        public static bool IsPenDigitizerMode = false;
        /// <summary>
        /// OnStylusDown and OnStylusMove assign the literal 11 to digitizer pens rather than
        /// reading this field, so the two values have to stay equal.
        /// </summary>
        public static int DigitizerPenID = 11;
        
        //BigPAD1 
        static int is_saphire_pen_2mm = 0;
        /// <summary>
        /// is_saphire_pen_2mm and is_saphire_pen_4mm hold the stylus device id that has claimed
        /// native pen number 9 and 10 respectively in Filter, or 0 when unclaimed. They are static,
        /// so every renderer shares the claims, which are released on up, on leave or by
        /// ResetSapphirePenValues.
        /// </summary>
        static int is_saphire_pen_4mm = 0;
 
        /// <summary>
        /// Pen id most recently returned by Filter, written on every call whatever the hardware.
        /// </summary>
        public static int BIGPAD1PENID = 0;
        /// <summary>
        /// When this is 1 and IsBigPad1PenOn is set, Filter reports pen 1 with raw pressure 2048
        /// and status 2 instead of querying the native library; any other value makes it report pen
        /// 0.
        /// </summary>
        public static int IsBigPad1PenDrawing = 0;
        /// <summary>
        /// Both flags are sampled from SHDeviceHelper in the constructor and decide which lookup
        /// path every event takes.
        /// </summary>
        public bool IsBigPad2PenOn;
        public bool IsBigPad1PenOn;
        /// <summary>
        /// Reads the canvas on each access, so it needs drawingCanvas to be set.
        /// </summary>
        public bool IsDualTouchOn
        {
            get
            {

                return this.drawingCanvas.GetIsDualTouchOn();
            }
        }
        public bool IsFingerOrOther;
        /// <summary>
        /// Set by a down or move when the tablet is in PenDigitizerIdList, and cleared at the start
        /// of each down; OnStylusUp reads it to drop pen-0 ups in pen-digitizer mode.
        /// </summary>
        public bool IsPenDigitizer;
        const bool IsPenBMouseOn = false;
        /// <summary>
        /// Local copy of the tablet device ids in SHDeviceHelper.PenDigIdList; CheckForDigitizerPen
        /// replaces it whenever the helper's list is a different instance.
        /// </summary>
        public List<int> PenDigitizerIdList;
        /// <summary>
        /// Holds 0 or 1 and is changed with Interlocked: it becomes 1 once a device has begun area
        /// erasing in OnStylusMove and returns to 0 in AreaEraserUp or on an area-erase up.
        /// </summary>
        public int AreaEraserStarted = 0;

        /// <summary>
        /// True only when the UI-side map has the stylus id with a non-null control. Null entries
        /// come from SetStylusIdtoPenIdForUIThread for pen ids that have no registered control.
        /// Takes outrendererLock, as the writer does.
        /// </summary>
        public bool ContainsValue(int keyValue)
        {
            bool IsContains = true;
            lock (this.outrendererLock)
            {
                IsContains = outrendererDictforUI.Keys.Contains(keyValue);
                if (IsContains && outrendererDictforUI[keyValue] == null)
                {
                    IsContains = false;
                }
            }
            return IsContains;
        }

        /// <summary>
        /// Controls registered per pen id. Negative keys are placeholders that
        /// GetOutputControlFromAPI hands to the first unknown pen id. SetStylusIdtoPenId reads this
        /// map to resolve a device's control.
        /// </summary>
        public Dictionary<int, OutputControl> outrendererDictforAPIPenId = new Dictionary<int, OutputControl>();

        /// <summary>
        /// Pen-thread map from stylus device id to the control of the pen the device was last
        /// paired with; values may be null.
        /// </summary>
        public Dictionary<int, OutputControl> outrendererDictforStylusId = new Dictionary<int, OutputControl>();

        /// <summary>
        /// Pool of controls keyed by stylus device id: GetOutputControl re-keys free controls to
        /// new devices, and OnStylusUpProcessed marks them free again.
        /// </summary>
        public Dictionary<int, OutputControl> outrendererDict = new Dictionary<int, OutputControl>();
        /// <summary>
        /// Guards writes to outrendererDictforUI, the re-keying of outrendererDict and the lookup
        /// in OnStylusUpProcessed; the other dictionaries are used without it.
        /// </summary>
        private readonly object outrendererLock = new object();
        /// <summary>
        /// Pen-thread pairing of stylus device id to pen id, read by move, up and leave to recover
        /// the id found earlier in the stroke.
        /// </summary>
        public Dictionary<int, int> StylusIdtoPenId = new Dictionary<int, int>();
                /// <summary>
                /// UI-thread copy of the same pairing, filled from the processed callbacks.
                /// </summary>
                public Dictionary<int, int> StylusIdtoPenIdforUI = new Dictionary<int, int>();
        /// <summary>
        /// UI-thread map from stylus id to control, always written under outrendererLock.
        /// </summary>
        public Dictionary<int, OutputControl> outrendererDictforUI = new Dictionary<int, OutputControl>();
        public Guid currentWindowGuid = Guid.Empty;

        public int EraserUsedBy = -1;
        /// <summary>
        /// Points gathered for the current area erase by the processed callbacks and AreaEraserUp.
        /// It holds only X and Y and is cleared when the erase finishes.
        /// </summary>
        public StylusPointCollection st = new StylusPointCollection();
        /// <summary>
        /// Stylus device id that owns the running area erase, or -1 when none; while it is set,
        /// OnStylusDown ignores every area-erase down.
        /// </summary>
        private int currenteraser = -1;
        /// <summary>
        /// Mode of pen 0 saved before an area erase so that AreaEraserUp can restore it.
        /// </summary>
        OperationalMode previousMode = OperationalMode.Other;
        /// <summary>
        /// Last raw pressure per pen id, which Filter reuses for points on which the native query
        /// reports no pen; an up removes the entry.
        /// </summary>
        public Dictionary<int, ushort> PenIdToLastPressure = new Dictionary<int, ushort>();
        #endregion

        #region Constructors
        /// <summary>
        /// Chooses the canvas's pen-id generator: the BigPad2 one by default, replaced by the
        /// BigPad1 one when IsBigPad1PenOn is set, so BigPad1 wins if both flags are true.
        /// </summary>
        public InputRenderer(Guid guid, SHDrawingCanvas shdrawingCanvas)
        {
            this.IsBigPad2PenOn = SHDeviceHelper.IsBigpad2TouchPanelConnected;
            this.IsBigPad1PenOn = SHDeviceHelper.IsBigpad1TouchPanelConnected;
            InputRenderer.IsPenDigitizerMode = SHDeviceHelper.IsPenDigitizerMode;
            this.currentWindowGuid = guid;
            this.drawingCanvas = shdrawingCanvas;
            this.drawingCanvas.generatePenID = new GeneratePenIDForBigpad2(shdrawingCanvas);
            if (this.IsBigPad1PenOn)
                this.drawingCanvas.generatePenID = new GeneratePenIDForBigPad1(shdrawingCanvas);
            if (IsPenDigitizerMode)
            {
                // When the helper's list exists, a copy is taken. Otherwise, because
                // PenDigitizerIdList is still null in a new instance, a device recheck is queued
                // on the application dispatcher and the list is copied when it runs.
                if (SHDeviceHelper.PenDigIdList != null)
                    this.PenDigitizerIdList = new List<int>(SHDeviceHelper.PenDigIdList);
                else if (this.PenDigitizerIdList == null || this.PenDigitizerIdList.Count == 0 || this.PenDigitizerIdList.Equals(SHDeviceHelper.PenDigIdList))
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            SHDeviceHelper.CheckForTouchPanelDevices();
                            this.PenDigitizerIdList = new List<int>(SHDeviceHelper.PenDigIdList);
                        }));
            }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Disposes only the pooled controls in outrendererDict; the other maps are only cleared.
        /// It also detaches the canvas's erasercanvas, so area erasing is no longer reachable
        /// through this canvas.
        /// </summary>
        public void Dispose()
        {
            this.outrendererDictforAPIPenId.Clear();
            this.outrendererDictforStylusId.Clear();
            foreach (var item in this.outrendererDict.Values)
            {
                item.Dispose();
            }
            this.outrendererDict.Clear();
            this.StylusIdtoPenId.Clear();
            this.StylusIdtoPenIdforUI.Clear();
            this.outrendererDictforUI.Clear();
            this.drawingCanvas.erasercanvas = null;
            this.st.Clear();
        }
        #endregion

        #region overriden Functions


        /// <summary>
        /// Returns whether the caller should go on handling the event. Device 0 yields no control
        /// and returns true only on the canvas thread, which callers take as the cue to use the
        /// canvas's mouse controls; off that thread it returns false. With either BigPad flag the
        /// lookup is by pen id through GetOutputControlFromAPI, and that id is always 1 on BigPad1.
        /// Other hardware uses the stylus-id pool.
        /// </summary>
        private bool GetOutputControlByInputmethod(int penid, RawStylusInput rawStylusInput, out OutputControl outCtrl)
        {
            outCtrl = null;
            if (rawStylusInput.StylusDeviceId == 0)
                return this.drawingCanvas.Dispatcher.CheckAccess();
            if (this.IsBigPad2PenOn || IsBigPad1PenOn)
            {
                if (IsBigPad1PenOn)
                    penid = 1;
                outCtrl = GetOutputControlFromAPI(penid);
            }
            else
                outCtrl = GetOutputControl(rawStylusInput.StylusDeviceId);


            if (outCtrl == null)
            {
                return false;
            }
            return true;
        }

        public OutputControl GetOutputControl(int StylusDeviceId)
        {
            // Device 0 on the canvas thread is the mouse, which draws with the canvas's mouse control.
            if (StylusDeviceId == 0 && this.drawingCanvas.Dispatcher.CheckAccess())
                return this.drawingCanvas.MouseOutputControl;
            // BigPad paths first look in the stylus-id map, folding BigPad1 to id 1 and a negative
            // id to its absolute value. With IsBigPad2PenOn, any nonzero id returns that lookup,
            // even null, without touching the pool.
            if (this.IsBigPad2PenOn || IsBigPad1PenOn)
            {
                if (IsBigPad1PenOn)
                    StylusDeviceId = 1;
                OutputControl outCtrl = null;
                if (StylusDeviceId < 0)
                    StylusDeviceId *= -1;
                outrendererDictforStylusId.TryGetValue(StylusDeviceId, out outCtrl);
                if (IsBigPad2PenOn && StylusDeviceId != 0)
                    return outCtrl;
            }
            OutputControl outputCtrl = null;
            // Pool path: an existing entry is reused and marked in use. Example: with pool {5: A
            // free, 7: B in use}, device 9 arrives, A is removed from key 5 and added under 9,
            // giving {7: B, 9: A}.
            if (outrendererDict.TryGetValue(StylusDeviceId, out outputCtrl))
            {
                outputCtrl.Isusing = true;
            }
            else
            {
                if (IsBigPad2PenOn == false)
                {
                    // Changing the dictionary inside this foreach works only because the loop
                    // breaks right after the change.
                    foreach (int key in outrendererDict.Keys)
                    {
                        OutputControl outputCtrl2;
                        if (outrendererDict.TryGetValue(key, out outputCtrl2))
                        {
                            if (outputCtrl2.Isusing == false)
                            {
                                outputCtrl = outputCtrl2;
                                outputCtrl.Isusing = true;
                                lock (this.outrendererLock)
                                {
                                    outrendererDict.Remove(key);
                                    outrendererDict.Add(StylusDeviceId, outputCtrl2);
                                }
                                break;
                            }

                        }

                    }
                    // Every control is in use, so the first one whose IsDrawing is false is taken
                    // over and marked drawing. Exceptions from reading a control are swallowed and
                    // the scan moves on.
                    if (outputCtrl == null)
                    {
                        OutputControl tempoutput = null;
                        int tempstylusId = -1;
                        foreach (int key1 in outrendererDict.Keys)
                        {
                            if (outrendererDict.TryGetValue(key1, out tempoutput))
                            {
                                try
                                {
                                    if (!tempoutput.IsDrawing)
                                    {
                                        tempoutput.IsDrawing = true;
                                        tempstylusId = key1;
                                        break;
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        // The control is re-keyed only if one was found; otherwise null is
                        // returned.
                        if (tempstylusId != -1)
                        {
                            lock (this.outrendererLock)
                            {
                                outrendererDict.Remove(tempstylusId);
                                outrendererDict.Add(StylusDeviceId, tempoutput);
                            }
                            outputCtrl = tempoutput;
                        }
                    }
                }
                else
                {
                    // With IsBigPad2PenOn this is reached only for device 0 off the canvas thread.
                    // The free control is added under the new id without removing its old key, so
                    // afterwards it sits under both.
                    foreach (int key in outrendererDict.Keys)
                    {
                        OutputControl outputCtrl2;
                        if (outrendererDict.TryGetValue(key, out outputCtrl2))
                        {
                            if (outputCtrl2.Isusing == false)
                            {
                                outputCtrl = outputCtrl2;
                                outputCtrl.Isusing = true;
                                lock (this.outrendererLock)
                                {
                                    outrendererDict[StylusDeviceId] = outputCtrl2;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            return outputCtrl;
        }
        /// <summary>
        /// Looks the control up by pen id. On a miss it claims the first placeholder with a
        /// negative key, moves it to the pen id in all four maps and sets its UniqueID. Example:
        /// with -1 mapped to C, pen 4 arrives and C ends up stored under 4 everywhere, with
        /// UniqueID 4. With no negative key left, null is returned.
        /// </summary>
        public OutputControl GetOutputControlFromAPI(int penid)
        {
            OutputControl outputCtrl = null;
            this.outrendererDictforAPIPenId.TryGetValue(penid, out outputCtrl);
            if (outputCtrl == null)
            {
                foreach (var item in this.outrendererDictforAPIPenId)
                {
                    if (item.Key < 0)
                    {
                        int oldpenid = item.Key;
                        OutputControl tempoutopCtrl = item.Value;
                        // Each placeholder key must also be present in outrendererDictforStylusId,
                        // outrendererDictforUI and outrendererDict, or the indexers below throw
                        // KeyNotFoundException. Removing inside the foreach works only because of
                        // the break.
                        this.outrendererDictforAPIPenId.Remove(oldpenid);
                        this.outrendererDictforAPIPenId[penid] = tempoutopCtrl;

                        var tempoutopCtrlStylusId = this.outrendererDictforStylusId[oldpenid];
                        this.outrendererDictforStylusId.Remove(oldpenid);
                        this.outrendererDictforStylusId[penid] = tempoutopCtrlStylusId;
                        
                        lock (this.outrendererLock)
                        {
                            var temoutputCtrlUI = this.outrendererDictforUI[oldpenid];
                            this.outrendererDictforUI.Remove(oldpenid);
                            this.outrendererDictforUI[penid] = temoutputCtrlUI;

                            var tempoutputControl = this.outrendererDict[oldpenid];
                            this.outrendererDict.Remove(oldpenid);
                            this.outrendererDict[penid] = tempoutputControl;
                        }

                        outputCtrl = tempoutopCtrl;
                        outputCtrl.UniqueID = penid;
                        break;
                    }
                }

            }
            return outputCtrl;
        }

        /// <summary>
        /// In Pen mode it applies the pen's color, with alpha from GetAlphaValue when the pen is
        /// translucent and 255 otherwise, and writes that color back to the canvas. It then copies
        /// the thickness to both width and height, along with the pressure, smoothing and pen-type
        /// settings, using an elliptical tip. Any other mode only makes the color transparent and
        /// leaves the rest as the previous stroke set it.
        /// </summary>
        private void SetOutputControlDrawingAttributes(OutputControl outCtrl, int StylusDeviceId)
        {
            if (drawingCanvas.GetOperationalMode(StylusDeviceId) == OperationalMode.Pen)
                {
                    Color tempcolor = drawingCanvas.GetPenColor(StylusDeviceId);
                    if (drawingCanvas.GetIsPenTranslucent(StylusDeviceId) ==true)
                        { tempcolor.A = drawingCanvas.GetAlphaValue(StylusDeviceId);}
                    else
                        { tempcolor.A = (byte)255;}
                    drawingCanvas.SetPenColor(tempcolor, StylusDeviceId);

                    outCtrl.da.Color = tempcolor;
                    outCtrl.da.Width = outCtrl.da.Height = drawingCanvas.GetPenThickness(StylusDeviceId);
                    outCtrl.da.IgnorePressure = drawingCanvas.GetIgnorePressureValue(StylusDeviceId);
                    outCtrl.da.FitToCurve = drawingCanvas.GetIsPenSmoothing(StylusDeviceId);                    
                    outCtrl.da.StylusTip = StylusTip.Ellipse;
                    outCtrl.PenType = drawingCanvas.GetPenType(StylusDeviceId);

                }
            else
                outCtrl.da.Color = Colors.Transparent;
            // In either mode da is then assigned to dr's DrawingAttributes.
            outCtrl.dr.DrawingAttributes = outCtrl.da;
        }
        /// <summary>
        /// Runs on the pen thread. In area-erase mode a single device starts the erase, and its raw
        /// input goes back to OnStylusDownProcessed so that its points are collected into st.
        /// Otherwise it resolves a pen id and starts a stroke on the chosen control, or on the
        /// canvas's mouse or mouse-eraser control when the lookup yields none.
        /// </summary>
        protected override void OnStylusDown(RawStylusInput rawStylusInput)
        {
            this.IsPenDigitizer = false;
            int penid = -1;
            ProcessedEventArgs processedEventArgs = new ProcessedEventArgs();
		      
            if (drawingCanvas.AreaEraserFlag == 1)
            {
                // A down from any device while an area erase is already running is ignored.
                if (currenteraser != -1)
                {
                    return;
                }
                currenteraser = rawStylusInput.StylusDeviceId;
                rawStylusInput.NotifyWhenProcessed(rawStylusInput);
                drawingCanvas.erasercanvas.edr.CallOnStylusDown(rawStylusInput);
            }
            else
            {
                // With IsBigPad2PenOn the pen id comes from Filter. In pen-digitizer mode it is
                // instead 11 for a listed tablet and 0 for anything else. The pairing is sent to
                // the UI thread through ProcessedEventArgs, and pen id 0 is recorded before the
                // down stops without drawing.
                if (IsBigPad2PenOn)
                {
                    if (IsPenDigitizerMode == false)
                        penid = Filter(rawStylusInput, 0, PenActivity.DOWN);
                    else if (CheckForDigitizerPen(rawStylusInput))
                    {
                        this.IsPenDigitizer = true;
                        penid = 11;
                    }
                    else
                        penid = 0;
                    processedEventArgs.StylusDeviceId = rawStylusInput.StylusDeviceId;
                    processedEventArgs.penid = penid;
                    rawStylusInput.NotifyWhenProcessed(processedEventArgs);
                    if (penid != 0)
                        this.SetStylusIdtoPenId(rawStylusInput.StylusDeviceId, penid);
                    else
                    {
                        this.previousMode = OperationalMode.Pen;
                        this.SetStylusIdtoPenId(rawStylusInput.StylusDeviceId, 0);
                        return;
                    }
                }
                else
                {
                    // Other hardware pairs the device with pen 0. The penid of 1 set here is reset
                    // to 0 just below, so these devices always draw with pen 0's settings.
                    this.SetStylusIdtoPenId(rawStylusInput.StylusDeviceId, 0);
                    penid = 1;
                }
                if (this.IsBigPad2PenOn == false)
                    penid = 0;
                // This is reached with penid 0 only on non-BigPad2 hardware. In pen-digitizer mode
                // such a down is dropped unless the canvas is in finger-or-other mode or pen 0 is
                // in Other mode.
                if (!drawingCanvas.GetIsFingerOrOther() && OperationalMode.Other != drawingCanvas.GetOperationalMode(penid) && penid == 0)
                {
                    if (IsPenDigitizerMode)
                        //IF PENID IS 0 WITH OPERATIONAL MODE IS NOT OTHER (FINGER) 
                        return;
                }

                // Other mode means this pen does not draw.
                if (OperationalMode.Other == drawingCanvas.GetOperationalMode(penid))
                    return;
                drawingCanvas.AddNewPenID(penid);

                // Saved so that AreaEraserUp can restore pen 0's mode if an area erase follows.
                previousMode = drawingCanvas.GetOperationalMode(0);
                OutputControl outCtrl = null;
                if (OperationalMode.Other != drawingCanvas.GetOperationalMode(penid))
                {
                    // On BigPad2 a real pen id is looked up by pen id; everything else is looked
                    // up by stylus device id. A false result, such as device 0 off the canvas
                    // thread or no free control, drops the down.
                    if ((this.IsBigPad2PenOn && penid != 0) ? GetOutputControlByInputmethod(penid, rawStylusInput, out outCtrl) : 
                    GetOutputControlByInputmethod(rawStylusInput.StylusDeviceId, rawStylusInput, out outCtrl))
                    {
                        // Keeps the BigPad1 control's EraserFlag in step with pen 1's current
                        // mode: 1 for Eraser and 0 for Pen.
                        if (outCtrl != null && this.IsBigPad1PenOn && 1 == penid)
                        {
                            if (drawingCanvas.GetOperationalMode(penid) == OperationalMode.Pen && 1 == outCtrl.EraserFlag)
                            {
                                outCtrl.EraserFlag = 0;
                            }
                            else if (OperationalMode.Eraser == drawingCanvas.GetOperationalMode(penid) && outCtrl.EraserFlag == 0)
                            {
                                outCtrl.EraserFlag = 1;
                            }
                        }

                        // A null control here means device 0 on the canvas thread. Eraser mode
                        // draws with the mouse eraser control at the pen's eraser size; any other
                        // mode uses the mouse pen control with the pen's color and thickness.
                        if (outCtrl == null)
                            if (OperationalMode.Eraser == drawingCanvas.GetOperationalMode(penid))
                                drawingCanvas.MouseOutputControlForEraser.dr.CallOnStylusDown(rawStylusInput,
                                    (OperationalMode.Eraser == drawingCanvas.GetOperationalMode(penid) ? 1 : 0),
                                        (int)drawingCanvas.GetEraserSize(penid), (int)drawingCanvas.GetEraserSize(penid));
                            else
                            {
                                drawingCanvas.MouseOutputControl.da.Color = drawingCanvas.GetPenColor(penid);
                                drawingCanvas.MouseOutputControl.da.Width = drawingCanvas.MouseOutputControl.da.Height = drawingCanvas.GetPenThickness(penid);
                                drawingCanvas.MouseOutputControl.dr.CallOnStylusDown(rawStylusInput, 0, 0, 1);
                            }
                        else
                        {
                            // Drawing settings come from the pen id on BigPad2 and from the stylus
                            // device id otherwise. The stroke starts with flag 1 in eraser mode
                            // and 0 otherwise, along with the eraser size.
                            if (this.IsBigPad2PenOn)
                                SetOutputControlDrawingAttributes(outCtrl, penid);
                            else
                                SetOutputControlDrawingAttributes(outCtrl, rawStylusInput.StylusDeviceId);
                            outCtrl.dr.CallOnStylusDown(rawStylusInput, (OperationalMode.Eraser == drawingCanvas.GetOperationalMode(penid) ? 1 : 0), (int)drawingCanvas.GetEraserSize(penid), 0);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Refreshes the local list when the helper's list is another instance (List.Equals
        /// compares references), then reports whether the input's TabletDeviceId is in it. Returns
        /// false when there is no list.
        /// </summary>
        private bool CheckForDigitizerPen(RawStylusInput rawStylusInput)
        {
            if (SHDeviceHelper.PenDigIdList != null && SHDeviceHelper.PenDigIdList.Equals(this.PenDigitizerIdList) == false)
                this.PenDigitizerIdList = new List<int>(SHDeviceHelper.PenDigIdList);
            if (this.PenDigitizerIdList != null)
            {
                foreach (int item in this.PenDigitizerIdList)
                {
                    if (item == rawStylusInput.TabletDeviceId)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Runs on the pen thread. In area-erase mode it feeds the owning device's moves to the
        /// eraser canvas, or starts the erase when the mode was switched on after the device went
        /// down; all other input returns. Otherwise it resolves the pen id as OnStylusDown does and
        /// extends the stroke, or starts it when the pen is first recognised on this move.
        /// </summary>
        protected override void OnStylusMove(RawStylusInput rawStylusInput)
        {
            bool isnewpenid = false;
            int penid = -1;
            ProcessedEventArgs processedEventArgs = new ProcessedEventArgs();
            OutputControl tempoutputCtrl;
			
            
            if (drawingCanvas.AreaEraserFlag == 1)
            {
                // A CompareExchange whose value equals its comparand acts as an atomic read: it
                // leaves the field unchanged and returns it.
                if (Interlocked.CompareExchange(ref this.AreaEraserStarted, 1, 1) ==1)
                {
                    if (currenteraser == rawStylusInput.StylusDeviceId)
                    {
                        drawingCanvas.erasercanvas.edr.CallOnStylusMove(rawStylusInput);
                        if (this.IsBigPad2PenOn == false)
                        {
                            // While area erasing, any normal stroke already begun by this device
                            // is dropped, not ended: ending it would store its points as ink.
                            // The window replaced its renderer when the area erase began.
                            GetOutputControlByInputmethod(rawStylusInput.StylusDeviceId, rawStylusInput, out tempoutputCtrl);
                            if (tempoutputCtrl != null)
                            {
                                lock (tempoutputCtrl.st)
                                {
                                    tempoutputCtrl.st.Clear();
                                }
                                tempoutputCtrl.CurrentStylusDeviceId = -1;
                            }
                        }
                    }
                }
                else
                {
                    // First move after the mode was switched on: this device becomes the owner,
                    // and the eraser canvas receives a down. The raw input is returned to the UI
                    // thread so that its points are collected.
                    Interlocked.Exchange(ref this.AreaEraserStarted, 1);
                    currenteraser = rawStylusInput.StylusDeviceId;
                    rawStylusInput.NotifyWhenProcessed(rawStylusInput);
                    drawingCanvas.erasercanvas.edr.CallOnStylusDown(rawStylusInput);
                }
                return;
            }
            if (IsBigPad2PenOn)
            {
                int oldpenid;
                // Pen id recorded for this device earlier in the stroke, or 0 when there is none.
                this.StylusIdtoPenId.TryGetValue(rawStylusInput.StylusDeviceId, out oldpenid);
                if (IsPenDigitizerMode == false)
                    penid = Filter(rawStylusInput, oldpenid, PenActivity.MOVE);
                else if (CheckForDigitizerPen(rawStylusInput))
                {
                    this.IsPenDigitizer = true;
                    penid = 11;
                }
                else
                    penid = 0;
                processedEventArgs.StylusDeviceId = rawStylusInput.StylusDeviceId;
                processedEventArgs.penid = penid;
                rawStylusInput.NotifyWhenProcessed(processedEventArgs);
                // A pen recognised for the first time mid-stroke, after earlier events had pen 0,
                // is paired now. It is flagged so that the stroke starts below instead of
                // receiving a move.
                if (penid != 0)
                {
                    if (oldpenid == 0)
                    {
                        this.SetStylusIdtoPenId(rawStylusInput.StylusDeviceId, penid);
                        isnewpenid = true;
                    }
                }
                else
                {
                    // A move without a fresh pen id falls back to the pen id stored for the
                    // device; a device that never had one is ignored.
                    this.StylusIdtoPenId.TryGetValue(rawStylusInput.StylusDeviceId, out penid);
                    if (penid == 0)
                        return;
                }
            }
            else
                penid = 1;
            if (!drawingCanvas.GetIsFingerOrOther() && OperationalMode.Other != drawingCanvas.GetOperationalMode(penid) && penid == 0)
            {
                if (drawingCanvas.GetIsSelectWithFinger() || IsPenDigitizerMode)
                    return;
            }

            // Other hardware uses pen 0's settings, as in OnStylusDown.
            if (IsBigPad2PenOn == false)
                penid = 0;
            if (OperationalMode.Other == drawingCanvas.GetOperationalMode(penid))
                return;

            OutputControl outCtrl = null;
            if (OperationalMode.Other != drawingCanvas.GetOperationalMode(penid))
            {
                if ((this.IsBigPad2PenOn) ? GetOutputControlByInputmethod(penid, rawStylusInput, out outCtrl) :
                    GetOutputControlByInputmethod(rawStylusInput.StylusDeviceId, rawStylusInput, out outCtrl))
                {
                    if (outCtrl != null && this.IsBigPad1PenOn && 1 == penid)
                    {
                        if (drawingCanvas.GetOperationalMode(penid) == OperationalMode.Pen && 1 == outCtrl.EraserFlag)
                        {
                            outCtrl.EraserFlag = 0;
                        }
                        else if (OperationalMode.Eraser == drawingCanvas.GetOperationalMode(penid) && outCtrl.EraserFlag == 0)
                        {
                            outCtrl.EraserFlag = 1;
                        }
                    }

                    // No control means device 0 on the canvas thread. On non-BigPad2 hardware it
                    // moves the mouse eraser control or the mouse pen control, depending on pen
                    // 0's mode.
                    if (outCtrl == null)
                    {
                        if (this.IsBigPad2PenOn == false)
                        {
                                if (OperationalMode.Eraser == drawingCanvas.GetOperationalMode(penid))
                                    drawingCanvas.MouseOutputControlForEraser.dr.CallOnStylusMove(rawStylusInput, rawStylusInput.StylusDeviceId);
                                else
                                    drawingCanvas.MouseOutputControl.dr.CallOnStylusMove(rawStylusInput, rawStylusInput.StylusDeviceId);
                        }
                    }
                    else
                    {
                        // A newly recognised pen gets its drawing settings and a stroke start; a
                        // known pen receives the move together with its pen id.
                        if (isnewpenid)
                        {
                            SetOutputControlDrawingAttributes(outCtrl, penid);
                            outCtrl.dr.CallOnStylusDown(rawStylusInput, (OperationalMode.Eraser == drawingCanvas.GetOperationalMode(penid) ? 1 : 0), (int)drawingCanvas.GetEraserSize(penid), 0);

                        }
                        else
                        {
                            outCtrl.dr.CallOnStylusMove(rawStylusInput, penid);
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Finishes an area erase on the UI thread. The final points are appended to st with X and
        /// Y only. If st then has at least one point and the eraser width and height are both
        /// positive, a transparent stroke along st with a rectangular tip of that size is passed to
        /// objectCanvas.EraseStroke. Example: with width 40, height 20 and points (0,0) and
        /// (100,0), the stroke is those two points with a 40 by 20 tip.
        /// </summary>
        public void AreaEraserUp(StylusPointCollection stylusPoints)
        {
            if (stylusPoints != null)
                for (int i = 0; i < stylusPoints.Count; i++)
                {
                    st.Add(new StylusPoint(stylusPoints[i].X, stylusPoints[i].Y));
                }
            if (st.Count >= 1 && drawingCanvas.AreaEraserWidth > 0 && drawingCanvas.AreaEraserHeight > 0)
            {
                DrawingAttributes tempDA = new DrawingAttributes();
                tempDA.Color = Colors.Transparent;
                tempDA.Width = drawingCanvas.AreaEraserWidth;
                tempDA.Height = drawingCanvas.AreaEraserHeight;
                tempDA.StylusTip = StylusTip.Rectangle;

                // Cloning st lets it be cleared below while the stroke keeps its own points.
                Stroke minilateralStroke = new Stroke(st.Clone(), tempDA);
                StrokeCollection nishant = new StrokeCollection();
                nishant.Add(minilateralStroke);
                drawingCanvas.objectCanvas.EraseStroke(new DrawingStrokeCollection(nishant, PenTypes.Normal));

            }
            // Resets all area-erase state: clears points and the owner, sets the started and flag
            // fields to 0, sets AreaEraserReady to 1 and the sizes to 0, and recreates the eraser
            // canvas, so the next erase starts fresh.
            st.Clear();
            drawingCanvas.erasercanvas.ReCreate(false);
            drawingCanvas.isAreaEraserdown = false;
            currenteraser = -1;
            Interlocked.Exchange(ref this.AreaEraserStarted, 0);
            Interlocked.Exchange(ref drawingCanvas.AreaEraserFlag, 0);
            Interlocked.Exchange(ref drawingCanvas.AreaEraserReady, 1);
            Interlocked.Exchange(ref drawingCanvas.IsStartedAreaEraserBIGPAD1, 0);
            drawingCanvas.AreaEraserFlag = 0;
            drawingCanvas.AreaEraserHeight = drawingCanvas.AreaEraserWidth = 0;
            // Restores the mode that pen 0 had before the erase, unless pen 0 is now in Other
            // mode.
            if (OperationalMode.Other != drawingCanvas.GetOperationalMode(0))
            {
                drawingCanvas.SetOperationalMode(previousMode, 0);
            }
        }
        /// <summary>
        /// Handles only confirmed leaves. On BigPad2, Filter runs with UP so that the pen's stored
        /// pressure is dropped; on other hardware the stylus device id itself serves as the pen id
        /// for the mode check below.
        /// </summary>
        protected override void OnStylusLeave(RawStylusInput rawStylusInput, bool confirmed)
        {
            int penid = -1;
            if (confirmed)
            {

                if (IsBigPad2PenOn)
                {
                    int tempPenID = 0;
                    this.StylusIdtoPenId.TryGetValue(rawStylusInput.StylusDeviceId, out tempPenID);
                    penid = Filter(rawStylusInput, tempPenID, PenActivity.UP);
                }
                if (IsBigPad2PenOn == false)
                    penid = rawStylusInput.StylusDeviceId;                
                // The owning device leaving ends the area erase. The stroke is closed on the
                // eraser canvas, and AreaEraserUp is queued on the canvas dispatcher with a cloned
                // copy of the final points.
                if (drawingCanvas.AreaEraserFlag == 1 && currenteraser == rawStylusInput.StylusDeviceId)
                {   
                    previousMode = drawingCanvas.GetOperationalMode(0);
                    drawingCanvas.erasercanvas.edr.CallOnStylusLeave(rawStylusInput, confirmed);
                    StylusPointCollection stylusPoints = rawStylusInput.GetStylusPoints();
                    if (stylusPoints != null)
                        stylusPoints = stylusPoints.Clone();
                    drawingCanvas.Dispatcher.BeginInvoke(new Action(() =>
                    {

                        AreaEraserUp(stylusPoints);

                    }));
                }
                // A BigPad2 pen in Pen mode whose last point lies outside the canvas's actual size
                // saves what it drew through BackupCurrentStroke and has its control recreated.
                // With no points, LastOrDefault gives (0, 0), which lies inside the rectangle, so
                // nothing happens.
                if (this.IsBigPad2PenOn && drawingCanvas.GetOperationalMode(penid) == OperationalMode.Pen)
                {
                    Rect rect = new Rect(0, 0, this.drawingCanvas.ActualWidth, this.drawingCanvas.ActualHeight);
                    Point point = new Point(rawStylusInput.GetStylusPoints().LastOrDefault().X, rawStylusInput.GetStylusPoints().LastOrDefault().Y);
                    if (!rect.Contains(point))
                    {
                        OutputControl outputCtrl = null;
                        this.GetOutputControlByInputmethod(penid, rawStylusInput, out outputCtrl);

                        if (outputCtrl != null)
                        {
                            if (outputCtrl.st.Count > 0)
                            {
                                outputCtrl.BackupCurrentStroke(null);
                            }
                            outputCtrl.Recreate(false);
                        }
                    }
                }
            }
            // Releases any native pen-number claim held by this device.
            if (SHDeviceHelper.IsSapphireTouchPanelConnected)
            {
                if (is_saphire_pen_4mm == rawStylusInput.StylusDeviceId)
                    is_saphire_pen_4mm = 0;
                if (is_saphire_pen_2mm == rawStylusInput.StylusDeviceId)
                    is_saphire_pen_2mm = 0;
            }
        }

        /// <summary>
        /// Runs on the pen thread. In area-erase mode the owning device hands its raw input to
        /// OnStylusUpProcessed, which runs AreaEraserUp. In pen-digitizer mode an up from another
        /// device restores pen 0's mode and, when an erase area with a height exists, ends the
        /// erase the same way. Every area-erase up returns without further handling.
        /// </summary>
        protected override void OnStylusUp(RawStylusInput rawStylusInput)
        {
            int penid = -1;
            if (drawingCanvas.AreaEraserFlag == 1)
            {
                if (currenteraser == rawStylusInput.StylusDeviceId)
                {
                    if (drawingCanvas.AreaEraserFlag == 1)
                    {
                        rawStylusInput.NotifyWhenProcessed(rawStylusInput);
                        drawingCanvas.erasercanvas.edr.CallOnStylusUp(rawStylusInput);
                    }
                }
                else if (IsPenDigitizerMode)
                {                    
                    drawingCanvas.SetOperationalMode(previousMode, 0);
                    if (drawingCanvas.AreaEraserFlag == 1 && drawingCanvas.AreaEraserHeight > 0)
                    {
                        Interlocked.Exchange(ref AreaEraserStarted, 0);
                        currenteraser = -1;
                        rawStylusInput.NotifyWhenProcessed(rawStylusInput);
                        drawingCanvas.erasercanvas.edr.CallOnStylusUp(rawStylusInput);
                    }

                }
                return;
            }

            if (this.IsBigPad2PenOn)
            {
                this.StylusIdtoPenId.TryGetValue(rawStylusInput.StylusDeviceId, out penid);
                // Filter with UP drops the stored pressure and yields the pen id used for the mode
                // check.
                penid = Filter(rawStylusInput, penid, PenActivity.UP);
            }
            else
            {
                penid = 1;
            }
            if (this.IsBigPad2PenOn)
            {
                // In pen-digitizer mode, a pen-0 up is dropped unless IsPenDigitizer is set.
                if (IsPenDigitizerMode && this.IsPenDigitizer == false && penid == 0)
                    return;
            }
            else
                penid = 0;
            OutputControl outCtrl;

            // Outside Other mode the control ends its stroke. Passing the device id to
            // NotifyWhenProcessed lets OnStylusUpProcessed mark the pooled control free.
            if (OperationalMode.Other != drawingCanvas.GetOperationalMode(penid))
            {
                if ((this.IsBigPad2PenOn) ? GetOutputControlByInputmethod(penid, rawStylusInput, out outCtrl) :
                    GetOutputControlByInputmethod(rawStylusInput.StylusDeviceId, rawStylusInput, out outCtrl))
                {
                    // No control means device 0 on the canvas thread, which ends the mouse eraser
                    // or mouse pen stroke on non-BigPad2 hardware.
                    if (outCtrl == null)
                    {
                        if (drawingCanvas.Dispatcher.CheckAccess())
                        {
                            if (this.IsBigPad2PenOn == false)
                            {
                                if (OperationalMode.Eraser == drawingCanvas.GetOperationalMode(penid))
                                    drawingCanvas.MouseOutputControlForEraser.dr.CallOnStylusUp(rawStylusInput);
                                else
                                    drawingCanvas.MouseOutputControl.dr.CallOnStylusUp(rawStylusInput);
                            }
                        }
                    }
                    else
                    {
                        rawStylusInput.NotifyWhenProcessed(rawStylusInput.StylusDeviceId);
                        outCtrl.dr.CallOnStylusUp(rawStylusInput);
                    }
                }
            }
            else
            {
                // In Other mode, only a control whose EraserFlag is 0 has its stroke ended.
                if ((this.IsBigPad2PenOn) ? GetOutputControlByInputmethod(penid, rawStylusInput, out outCtrl) :
                   GetOutputControlByInputmethod(rawStylusInput.StylusDeviceId, rawStylusInput, out outCtrl))
                {
                    if (outCtrl != null && outCtrl.EraserFlag == 0)
                    {
                        rawStylusInput.NotifyWhenProcessed(rawStylusInput.StylusDeviceId);
                        outCtrl.dr.CallOnStylusUp(rawStylusInput);
                    }
                }
            }
            // After a BigPad1 pen-1 up outside Other mode, the control's EraserFlag goes back to 0
            // for the next down.
            if (outCtrl != null && this.IsBigPad1PenOn && 1 == penid)
                if (OperationalMode.Other != drawingCanvas.GetOperationalMode(penid))
                    outCtrl.EraserFlag = 0;
            if (SHDeviceHelper.IsSapphireTouchPanelConnected)
            {
                if(is_saphire_pen_4mm == rawStylusInput.StylusDeviceId)
                     is_saphire_pen_4mm = 0 ;
                if (is_saphire_pen_2mm == rawStylusInput.StylusDeviceId)
                    is_saphire_pen_2mm = 0;
            }

        }
        /// <summary>
        /// Pairs a device with a pen on the pen-thread side. The stylus map gets the pen's
        /// registered control, or null when the pen id has none, and any earlier pairing for that
        /// device is overwritten.
        /// </summary>
        public void SetStylusIdtoPenId(int stylusId, int penid)
        {
            OutputControl outCtrl;
            this.outrendererDictforAPIPenId.TryGetValue(penid, out outCtrl);
            outrendererDictforStylusId[stylusId] = outCtrl;
            StylusIdtoPenId[stylusId] = penid;
        }
        /// <summary>
        /// UI-thread counterpart of SetStylusIdtoPenId, fed by the processed callbacks; only the
        /// control map write is locked.
        /// </summary>
        public void SetStylusIdtoPenIdForUIThread(int stylusId, int penid)
        {
            OutputControl outCtrl;
            this.outrendererDictforAPIPenId.TryGetValue(penid, out outCtrl);
            StylusIdtoPenIdforUI[stylusId] = penid;
            lock (this.outrendererLock)
            {
                outrendererDictforUI[stylusId] = outCtrl;
            }
        }

        /// <summary>
        /// Plain lookup in the pen-thread stylus map with no pool or placeholder logic; returns
        /// null when the id is absent.
        /// </summary>
        public OutputControl GetOutputControl(int stylusid, bool IsAPI)
        {
            OutputControl outCtrl = null;
            this.outrendererDictforStylusId.TryGetValue(stylusid, out outCtrl);
            return outCtrl;
        }
        /// <summary>
        /// Because both fields are static, this releases the claims on native pen numbers 9 and 10
        /// for every renderer.
        /// </summary>
        public void ResetSapphirePenValues()
        {
            is_saphire_pen_2mm = 0;
            is_saphire_pen_4mm = 0;
            
        }

        #endregion

        #region Common Functions
        /// <summary>
        /// Passed to GetMultiPenData as its first argument, cast to uint. UP also makes Filter drop
        /// the pen's stored pressure.
        /// </summary>
        public enum PenActivity
        {
            DOWN = 2,
            MOVE = 3,
            UP = 4
        }
        /// <summary>
        /// Works out the pen id for an event and rewrites each point's pressure factor; device 0 on
        /// the canvas thread returns 0 with its points untouched. Each point, converted to screen
        /// coordinates, gets a status, pen number and raw pressure from GetMultiPenData; BigPad1
        /// skips that call and uses IsBigPad1PenDrawing instead. The pen id carries over from point
        /// to point, so the last point decides the result. That result also goes to BIGPAD1PENID
        /// and AddNewPenID.
        /// </summary>
        private int Filter(RawStylusInput rawStylusInput, int penid, PenActivity penact)
        {
            if (rawStylusInput.StylusDeviceId == 0 && drawingCanvas.Dispatcher.CheckAccess())
            {
                return 0;
            }
            StylusPointCollection stylusPointCollection = rawStylusInput.GetStylusPoints();

            {
                for (int i = 0; i < stylusPointCollection.Count; i++)
                {
                    StylusPoint stylusPoint = stylusPointCollection[i];
                    Point p = drawingCanvas.PointToScreenThreadSafe(stylusPoint.ToPoint());
                    uint pulStatus = 0;
                    PenIODllAPI.TD_REQ_PENNUM_INF ptdPenInfo = new PenIODllAPI.TD_REQ_PENNUM_INF();
                    PenIODllAPI.TD_PRES4_DATA ptdPenPres = new PenIODllAPI.TD_PRES4_DATA();
                    if (IsBigPad1PenOn == false)
                    {
                        PenIODllAPI.GetMultiPenData((uint)(penact), (int)p.X, (int)p.Y, (uint)rawStylusInput.StylusDeviceId, ref pulStatus, ref ptdPenInfo, ref ptdPenPres);
                        // Claim rule for native pen numbers 9 and 10: the first device that
                        // reports one keeps it until it is released, and another device reporting
                        // the same number gets -1 for that point. Example: device 5 claims 9, then
                        // device 8 reports 9 and receives -1.
                        if (SHDeviceHelper.IsSapphireTouchPanelConnected)
                        {
                            if (is_saphire_pen_2mm == 0)
                            {
                                if (ptdPenInfo.PenNUM == 9)
                                {
                                    is_saphire_pen_2mm = rawStylusInput.StylusDeviceId;
                                }
                            }
                            else if (is_saphire_pen_2mm != rawStylusInput.StylusDeviceId && ptdPenInfo.PenNUM == 9)
                            {
                                ptdPenInfo.PenNUM = -1;
                            }
                            if (is_saphire_pen_4mm == 0)
                            {
                                if (ptdPenInfo.PenNUM == 10)
                                {
                                    is_saphire_pen_4mm = rawStylusInput.StylusDeviceId;
                                }
                            }
                            else if (is_saphire_pen_4mm != rawStylusInput.StylusDeviceId && ptdPenInfo.PenNUM == 10)
                            {
                                ptdPenInfo.PenNUM = -1;
                            }
                        }
                        // A number above 10, or an incoming pen id above 10 such as digitizer id
                        // 11, is folded to 0.
                        if (ptdPenInfo.PenNUM > 10 || penid > 10)
                            ptdPenInfo.PenNUM = 0;
                    }
                    else if (InputRenderer.IsBigPad1PenDrawing == 1)
                    {
                        ptdPenInfo.PenNUM = 1;
                        ptdPenPres.PenPresLvl = 2048;
                        pulStatus = 2;
                    }
                    else
                    {
                        ptdPenInfo.PenNUM = 0;
                        ptdPenPres.PenPresLvl = 0;
                        pulStatus = 0;
                    }
                    
                    // Status 0 means there is no pen at this point.
                    if (pulStatus == 0)
                        ptdPenInfo.PenNUM = 0;
                    // With no pen on a move or up, the incoming pen id stays and its last pressure
                    // is reused, or 0 when none is stored. An up with a pen drops the stored
                    // pressure and also keeps the incoming id. Otherwise the native number becomes
                    // the pen id and its pressure is stored. So a down with no pen yields 0, and a
                    // claimed number yields -1.
                    if (ptdPenInfo.PenNUM == 0 && penact != PenActivity.DOWN)
                    {
                        ushort lastpressure;
                        if (PenIdToLastPressure.TryGetValue(penid, out lastpressure))
                        {
                            ptdPenPres.PenPresLvl = lastpressure;
                        }
                        else
                            ptdPenPres.PenPresLvl = 0;
                    }
                    else if (penact == PenActivity.UP)
                    {
                        try
                        {
                            this.PenIdToLastPressure.Remove(penid);
                        }
                        catch { }
                    }
                    else
                    {
                        penid = ptdPenInfo.PenNUM;
                        this.PenIdToLastPressure[penid] = ptdPenPres.PenPresLvl;
                    }

                    if (penid != 0)
                        this.SetStylusIdtoPenId(rawStylusInput.StylusDeviceId, penid);
                    // Pen 0 gets zero pressure unless BigPad1 drawing is on.
                    if (penid == 0 && InputRenderer.IsBigPad1PenDrawing == 0)
                        ptdPenPres.PenPresLvl = 0;
                    // On non-BigPad1 hardware the pressure factor becomes PressureMapString's
                    // encoded value; BigPad1 points keep the pressure they arrived with.
                    if (IsBigPad1PenOn == false)
                    {
                        float pressure = PressureMapString(ptdPenPres.PenPresLvl, penid);
                        var cvalue = pressure;
                        stylusPoint.PressureFactor = cvalue;
                    }
                    stylusPointCollection[i] = stylusPoint;

                }
            }
            // A negative pen id, which comes from the claim rule, leaves the input's points as the
            // device sent them.
            if (penid >= 0)
                rawStylusInput.SetStylusPoints(stylusPointCollection);
            BIGPAD1PENID = penid;
            drawingCanvas.AddNewPenID(penid);
            return penid;
        }
        /// <summary>
        /// Scales raw pressure by 1/4096, clamps it to 0.0001 through 0.9999 and keeps four
        /// decimals. It then appends the pen id as two more digits, with out-of-range ids becoming
        /// 0, so the pen id sits in the fifth and sixth decimals. Example: pressure 1024 with pen 3
        /// gives 0.25, the text 0.2500 plus 03, parsed as 0.250003. Pressure 0 with pen 0 gives
        /// 0.000100.
        /// </summary>
        private float PressureMapString(ushort inputpressure, int penid)
        {
            float val = inputpressure / 4096f;
            if (val >= 0.9999f)
            {
                val = 0.9999f;
            }
            if (val <= 0.0001f)
            {
                val = 0.0001f;
            }
            string stringpressurevalue = val.ToString("0.0000");
            if (penid < 0 || penid > 10)
                penid = 0;
            return float.Parse(stringpressurevalue + penid.ToString("00"));
        }
        #endregion

        #region InkCanvas Control Events
        /// <summary>
        /// Runs on the UI thread and receives whatever the pen-thread down passed to
        /// NotifyWhenProcessed. Raw input during an area erase adds its X and Y to st.
        /// ProcessedEraserEventArgs adds them to its control's st. ProcessedEventArgs updates the
        /// UI-side pairing. base gets the data, or null after an eraser payload.
        /// </summary>
        protected override void OnStylusDownProcessed(object callbackData, bool targetVerified)
        {
            if(this.drawingCanvas.AreaEraserFlag == 1 && callbackData is RawStylusInput)
            {
                for (int i = 0; i < ((RawStylusInput)callbackData).GetStylusPoints().Count; i++)
                {
                    st.Add(new StylusPoint(((RawStylusInput)callbackData).GetStylusPoints()[i].X, ((RawStylusInput)callbackData).GetStylusPoints()[i].Y));
                }
            }
            if (callbackData is ProcessedEraserEventArgs)
            {
                for (int i = 0; i < ((ProcessedEraserEventArgs)callbackData).rawStylusInput.GetStylusPoints().Count; i++)
                {
                    ((ProcessedEraserEventArgs)callbackData).oc.st.Add(new StylusPoint(((ProcessedEraserEventArgs)callbackData).rawStylusInput.GetStylusPoints()[i].X, ((ProcessedEraserEventArgs)callbackData).rawStylusInput.GetStylusPoints()[i].Y));
                }
                ((ProcessedEraserEventArgs)callbackData).Reset();
                callbackData = null;
            }
            if (callbackData is ProcessedEventArgs)
            {
                SetStylusIdtoPenIdForUIThread(((ProcessedEventArgs)callbackData).StylusDeviceId, ((ProcessedEventArgs)callbackData).penid);
            }
            base.OnStylusDownProcessed(callbackData, targetVerified);
        }

        /// <summary>
        /// Same as the down callback, except that a pairing with pen id 0 is skipped, so a move
        /// that lost the pen keeps the earlier UI-side pairing.
        /// </summary>
        protected override void OnStylusMoveProcessed(object callbackData, bool targetVerified)
        {
            if (drawingCanvas.AreaEraserFlag == 1 && callbackData is RawStylusInput)
            {
                for (int i = 0; i < ((RawStylusInput)callbackData).GetStylusPoints().Count; i++)
                {
                    st.Add(new StylusPoint(((RawStylusInput)callbackData).GetStylusPoints()[i].X, ((RawStylusInput)callbackData).GetStylusPoints()[i].Y));
                }
            }
            if (callbackData is ProcessedEraserEventArgs)
            {
                for (int i = 0; i < ((ProcessedEraserEventArgs)callbackData).rawStylusInput.GetStylusPoints().Count; i++)
                {
                    ((ProcessedEraserEventArgs)callbackData).oc.st.Add(new StylusPoint(((ProcessedEraserEventArgs)callbackData).rawStylusInput.GetStylusPoints()[i].X, ((ProcessedEraserEventArgs)callbackData).rawStylusInput.GetStylusPoints()[i].Y));
                }
                ((ProcessedEraserEventArgs)callbackData).Reset();
                callbackData = null;
            }
            if (callbackData is ProcessedEventArgs&& ((ProcessedEventArgs)callbackData).penid != 0)
            {
                SetStylusIdtoPenIdForUIThread(((ProcessedEventArgs)callbackData).StylusDeviceId, ((ProcessedEventArgs)callbackData).penid);
            }
            base.OnStylusMoveProcessed(callbackData, targetVerified);
        }

        protected override void OnStylusUpProcessed(object callbackData, bool targetVerified)
        {
            // The cast yields a value only when the callback data is a boxed int, which is the
            // stylus device id sent by OnStylusUp.
            int? stylusDeviceId = callbackData as int?;

            // Raw input means an area erase ended: it is finished, and then stylus capture is
            // released.
            if (callbackData is RawStylusInput)
            {
                AreaEraserUp(((RawStylusInput)callbackData).GetStylusPoints());
                base.OnStylusUpProcessed(callbackData, targetVerified);
                Stylus.Capture(null);
                return;
            }
           
                // Handles a point erase unless the canvas erases complete strokes. The last points
                // are appended to the control's st, and all of them are discarded if the control
                // never set EraserStarted. The one-shot ClearStylusPoints hook may also empty
                // them. Whatever remains, given positive eraser sizes, becomes a black
                // rectangle-tipped stroke passed to EraseStroke. Afterwards the points are
                // cleared, capture is released and the control is freed.
                if (!drawingCanvas.GetIsEraseCompleteStroke() && callbackData is ProcessedEraserEventArgs)
                {
                    OutputControl oc = ((ProcessedEraserEventArgs)callbackData).oc;
                    if (oc == null)
                        return;
                    if(((ProcessedEraserEventArgs)callbackData).rawStylusInput.GetStylusPoints() != null)
                    {
                    for (int i = 0; i < ((ProcessedEraserEventArgs)callbackData).rawStylusInput.GetStylusPoints().Count; i++)
                    {
                        oc.st.Add(new StylusPoint(((ProcessedEraserEventArgs)callbackData).rawStylusInput.GetStylusPoints()[i].X, ((ProcessedEraserEventArgs)callbackData).rawStylusInput.GetStylusPoints()[i].Y));
                    }
                    } 
                    if (oc.EraserStarted == 0) 
                    { 
                        oc.st.Clear(); 
                    }
                    oc.EraserStarted = 0;
                    ClearStylusPoints((ProcessedEraserEventArgs)callbackData);
                    
                    if (oc.st.Count >= 1 && oc.EraserWidth > 0 && oc.EraserHeight > 0)
                    {
                        DrawingAttributes tempDA = new DrawingAttributes();
                        tempDA.Color = Colors.Black;
                        tempDA.Width = oc.EraserWidth;
                        tempDA.Height = oc.EraserHeight;
                        tempDA.StylusTip = StylusTip.Rectangle;
                        Stroke minilateralStroke = new Stroke(oc.st.Clone(), tempDA);
                        StrokeCollection nishant = new StrokeCollection();
                        nishant.Add(minilateralStroke);
                        drawingCanvas.objectCanvas.EraseStroke(new DrawingStrokeCollection(nishant, PenTypes.Normal));
                    }
                    oc.st.Clear();
                    ((ProcessedEraserEventArgs)callbackData).Reset();
                    callbackData = null;
                    Stylus.Capture(null);
                    base.OnStylusUpProcessed(callbackData, targetVerified);
                    oc.Isusing = false;
                    return;
                }
            // A true value recreates both mouse controls.
            if (callbackData is bool)
            {
                if ((bool)callbackData == true)
                {
                    drawingCanvas.MouseOutputControl.Recreate(true);
                    drawingCanvas.MouseOutputControlForEraser.Recreate(true);
                }
            }
            base.OnStylusUpProcessed(callbackData, targetVerified);
            // A device id frees its pooled control: 0 releases mouse capture, and any other id is
            // looked up in outrendererDict under the lock and has Isusing cleared.
            if (stylusDeviceId != null)
            {
                if (stylusDeviceId == 0)
                {
                    Mouse.Capture(null);
                }
                else
                {
                    var stylusDeviceId2 = (int)callbackData;
                    OutputControl outCtrl;
                    lock (this.outrendererLock)
                    {
                        this.outrendererDict.TryGetValue(stylusDeviceId2, out outCtrl);
                    }
                    if (outCtrl != null)
                    {
                        outCtrl.Isusing = false;
                    }
                }

            }

        }

        #endregion
        /// <summary>
        /// Thins strokes of 100 points or more and returns shorter ones unchanged. It keeps the
        /// first two points, the last point, and any interior point where the direction turns more
        /// than 10 degrees from the previous segment or from the last kept segment, or that lies
        /// more than 300 units from the last kept point. The stroke's points are replaced in place.
        /// Example: 150 points one unit apart on a straight line never turn or get 300 away, so
        /// only 3 points remain.
        /// </summary>
        private Stroke CheckEraserStroke(Stroke stroke)
        {
            if (stroke.StylusPoints.Count < 100)
                return stroke;
            StylusPointCollection reducedPoints = new StylusPointCollection();
            StylusPoint prevPoint = stroke.StylusPoints[0];
            StylusPoint currentPoint = stroke.StylusPoints[1];
            StylusPoint lastAddedPrev = prevPoint;
            StylusPoint lastAdded = currentPoint;
            reducedPoints.Add(prevPoint);
            reducedPoints.Add(currentPoint);
            for (int i = 2; i < stroke.StylusPoints.Count - 1; i++)
            {
                StylusPoint nextPoint = stroke.StylusPoints[i];
                Vector prevDirection = new Vector(currentPoint.X - prevPoint.X, currentPoint.Y - prevPoint.Y);
                Vector nextDirection = new Vector(nextPoint.X - currentPoint.X, nextPoint.Y - currentPoint.Y);
                Vector lastAddedDirection = new Vector(lastAdded.X - lastAddedPrev.X, lastAdded.Y - lastAddedPrev.Y);
                Vector fromLastAdded = new Vector(nextPoint.X - lastAdded.X, nextPoint.Y - lastAdded.Y);
                double distanceFromLastAdded = CalcDistance(lastAdded, nextPoint);
                double angle = Vector.AngleBetween(prevDirection, nextDirection);
                double angleFromLastAdded = Vector.AngleBetween(lastAddedDirection, fromLastAdded);
                if (Math.Abs(angle) > 10 || Math.Abs(angleFromLastAdded) > 10 || distanceFromLastAdded > 300)
                {
                    reducedPoints.Add(nextPoint);
                    lastAddedPrev = lastAdded;
                    lastAdded = nextPoint;
                }
                prevPoint = currentPoint;
                currentPoint = nextPoint;
            }
            reducedPoints.Add(stroke.StylusPoints[stroke.StylusPoints.Count - 1]);
            stroke.StylusPoints = reducedPoints;
            return stroke;
        }
        /// <summary>
        /// Euclidean distance between the X and Y of two points; pressure is ignored.
        /// </summary>
        public double CalcDistance(StylusPoint prev, StylusPoint current)
        {
            return Math.Sqrt(Math.Pow(prev.X - current.X, 2) + Math.Pow(prev.Y - current.Y, 2));
        }

        /// <summary>
        /// Marks every pooled control free without changing its key, so the next unknown device can
        /// take any of them.
        /// </summary>
        public void ClearOutrendererDict()
        {
            var tempList = outrendererDict.Values.Where((itemOutputCtrl) => itemOutputCtrl.Isusing).ToList();
            for (int i = 0; i < tempList.Count; i++)
            {
                tempList[i].Isusing = false;
            }
        }


        /// <summary>
        /// One-shot: the next point-erase up clears its control's points, and the handler then
        /// restores the no-op.
        /// </summary>
        public void RegisterClearStylusPoints()
        {
            ClearStylusPoints = ClearStylusPointsAPI;
        }
        public void UnRegisterClearStylusPoints()
        {
            ClearStylusPoints = (_) => { };
        }
        public void ClearStylusPointsAPI(ProcessedEraserEventArgs callBackData)
        {
            callBackData.oc.st.Clear();
            this.UnRegisterClearStylusPoints();
        }
    }

}
