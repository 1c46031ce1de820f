/*
 * Handles the stylus entering and leaving the drawing canvas, and copies a chosen square-menu mode
 * to every square menu and to the canvas. Both stylus handlers first find the pen's OutputControl,
 * which holds the points collected for the current stroke. On the multi-pen pad the control is
 * found by a pen number from the pen driver or the renderer's map; otherwise it is found by stylus
 * device id. On leave, the pen's square menu is also found. Any eraser gesture is finished, then
 * the menu's current mode is finished: strokes are committed or handed on, a zoom window opens for
 * a rectangle selection, or a shape is closed. The mode methods push one mode to the local menu
 * and each entry of the app's squareMenuList, then pass it to the canvas through
 * SetModeToDrawingCanvas, SetOperationalMode and ConverttoSDKMode.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Microsoft.Win32;
using PenSoft.UserControls;
using PenSoft.UtilityWindows;
using System.Timers;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Resources;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using System.Data;
using System.Drawing.Design;
using ThreadingTimer = System.Threading.Timer;
using System.Runtime.Serialization.Json;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Xml.Linq;
using System.Windows.Shell;
using SquareMenu;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.ElnoVo.Note;
using System.Windows.Interactivity;
using Microsoft.Win32.SafeHandles;
using Sharp.RenbeTix.PenPressureLib;

namespace PenSoft
{
    /// <summary>
    /// Main window that is used for drawing.
    /// </summary>
    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// Prepares the pen's OutputControl for a new stroke when a stylus enters the canvas. A pen
        /// number of 0, or no control for the pen, ends the handler without changes.
        /// </summary>
        private void drawingCanvas_StylusEnter(object sender, System.Windows.Input.StylusEventArgs e)
        {
            OutputControl outControl;
            // Indexing [0] requires the event to carry at least one stylus point. This
            // pressure-derived id is replaced in the multi-pen branch and not read in the other
            // branch.
            int multiStylusId = GetPenIdinPressureFactor(e.GetStylusPoints(drawingCanvas)[0].PressureFactor);
            
            if (IsBigPad2PenOn)
            {
                StylusPoint sp = e.GetStylusPoints(drawingCanvas)[0];
                uint PeakPressure;
                System.Windows.Point tmppoint = drawingCanvas.PointToScreenThreadSafe(sp.ToPoint());
                PeakPressure = 0;
                PenIODllAPI.TD_REQ_PENNUM_INF PenNUM = new PenIODllAPI.TD_REQ_PENNUM_INF();
                PenIODllAPI.TD_PRES4_DATA Pressure = new PenIODllAPI.TD_PRES4_DATA();
                // The driver is queried at the screen position of the first point for this stylus
                // device. Only the returned PenNUM is used here; PeakPressure and Pressure are
                // filled but not read.
                PenIODllAPI.GetMultiPenData(3, (int) tmppoint.X, (int)tmppoint.Y, (uint)e.StylusDevice.Id, ref PeakPressure, ref PenNUM, ref Pressure);
                multiStylusId = PenNUM.PenNUM;
                // Pen number 0 ends the handler, so no output control is touched for an unresolved
                // pen.
                if (multiStylusId == 0)
                {
                    return;
                }
                outControl = inputdynamicRenderer.GetOutputControlFromAPI(multiStylusId);
            }
            else
                outControl = inputdynamicRenderer.GetOutputControl(e.StylusDevice.Id);

            if (outControl == null)
            {
                return;
            }

            // An empty point collection is replaced by a new instance before the stroke begins.
            if (outControl.st.Count == 0)
            {
                outControl.st = new StylusPointCollection();
            }

            // While an eraser gesture has started (EraserStarted not 0), the collected points are
            // kept so the gesture can continue across the enter. Otherwise they are cleared so the
            // new stroke starts empty.
            if (outControl != null && outControl.EraserStarted == 0)
            {
                outControl.st.Clear();
            }
        }

        /// <summary>
        /// Finishes whatever the pen was doing when the stylus leaves the canvas. It finds the
        /// pen's OutputControl and square menu, finishes pending eraser work unless a long press is
        /// active, then runs the step for the menu's current mode. Unless an early return is taken,
        /// it ends by showing the navigation control and clearing IsEraserStylusDown.
        /// </summary>
        private void drawingCanvas_StylusLeave(object sender, StylusEventArgs e)
        {
            // The handler also returns when the window is no longer attached to a presentation
            // source.
            if (e.StylusDevice == null || PresentationSource.FromVisual(this) == null)
            {
                //stand pen leave
                return;
            }

            // A stylus that started as a touch device ends multi-touch mode when it leaves.
            if (multitouchCanvas.IsOriginallyTouchDevice(e.StylusDevice.Id) && multitouchCanvas.MultiTouchModeEnabled)
            {
                multitouchCanvas.ShutDownMultiTouchMode();
            }

            OutputControl outControl;

            // Pen id from the pressure factor; for example, a pressure of 0.500003 gives pen 3
            // (see GetPenIdinPressureFactor).
            int multiStylusId = GetPenIdinPressureFactor(e.GetStylusPoints(drawingCanvas)[0].PressureFactor);
            // In multi-pen, non-digitizer mode, the renderer's StylusIdtoPenId map overrides the
            // pressure-derived id when it has an entry for this device. Pen 0 still ends the
            // handler.
            if (IsBigPad2PenOn && !(App.Current as App).isDigitizerMode)
            {
                if (inputdynamicRenderer.StylusIdtoPenId.Keys.Contains(e.StylusDevice.Id))
                {
                    multiStylusId = inputdynamicRenderer.StylusIdtoPenId[e.StylusDevice.Id];
                }

                if (multiStylusId == 0)
                {
                    return;
                }

                outControl = inputdynamicRenderer.GetOutputControlFromAPI(multiStylusId);
            }
            else
                outControl = inputdynamicRenderer.GetOutputControl(e.StylusDevice.Id);

            if (outControl == null)
            {
                return;
            }
            Squaremenu squareMenu;

            // The shared local menu is used only in multi-pen, non-digitizer mode with the classic
            // menu style and finger selection off. Otherwise the menu is looked up by the resolved
            // pen id, or by the stylus device id outside multi-pen mode.
            if (IsBigPad2PenOn)
            {
                if (!(App.Current as App).isDigitizerMode && !IsSelectWithFinger() && settingsForCurrentWindow.PensoftAppSettings.getMenuStyle() == MenuStyle.ClassicMenu)
                {
                    squareMenu = localSquareMenu;
                }
                else
                {
                    squareMenu = RetrieveSquareMenu(multiStylusId);
                }
            }
            else
            {
                squareMenu = RetrieveSquareMenu(e.StylusDevice.Id);
            }

            if (squareMenu == null) return;
            // InAir false means the stylus left while still touching the surface.
            if (e.InAir == false)
            {
                RemovedObjectsFromCanvas();
            }
            // The menu's previous position is read before the mode switch, because the
            // text-selection and shape steps below take it as their reference point.
            System.Windows.Point prevPosition = squareMenu.previousPosition;

            SquareMenu.SquareMenuMainControl squareMenuControlRef = squareMenu.squareMenuControl;

            // Stopping the long-press timer at the leave point settles IsLongPress, which decides
            // whether eraser cleanup runs below.
            squareMenuControlRef.StopLongPressTimer(e.GetPosition(objectCanvas));

            if (!squareMenuControlRef.IsLongPress)
            {
                // EraserFlag 1 means the collected points are an eraser path. They become one
                // stroke whose tip is an EraserWidth by EraserHeight rectangle (for example 20 by
                // 10), and objectCanvas erases with it.
                if (outControl.EraserFlag == 1)
                {
                    OutputControl tmpoutControl = outControl;
                    if (tmpoutControl.st.Count >= 1)
                    {
                        // A zero or negative eraser size skips the erase, but the points are still
                        // cleared and the control recreated below.
                        if (tmpoutControl.EraserWidth > 0 && tmpoutControl.EraserHeight > 0)
                        {
                            DrawingAttributes da = new DrawingAttributes();
                            da.Color = System.Windows.Media.Colors.Black;
                            da.Width = tmpoutControl.EraserWidth;
                            da.Height = tmpoutControl.EraserHeight;
                            da.StylusTip = StylusTip.Rectangle;
                            // The points are cloned because the Stroke keeps the collection it is
                            // given, and st is cleared right after.
                            Stroke stroke = new Stroke(tmpoutControl.st.Clone(), da);
                            StrokeCollection strokeCollection = new StrokeCollection();
                            strokeCollection.Add(stroke);
                            this.objectCanvas.EraseStroke(new DrawingStrokeCollection(strokeCollection, PenTypes.Normal));
                        }
                    }
                    tmpoutControl.st.Clear();
                    // After an erase the control is recreated, with true passed here, while the
                    // long-press eraser exit in EraseMode below passes false.
                    tmpoutControl.Recreate(true);
                }

                if (outControl.EraserStarted == 0)
                {
                    outControl.st.Clear();
                }

                // Resetting EraserStarted means the next StylusEnter clears the points again.
                outControl.EraserStarted = 0;

            }

            switch (squareMenuControlRef.Mode)
            {
                case SquareMenu.SquareMenuMode.PenMode:
                    {
                        // The canvas layout slot is turned into window coordinates. Pending
                        // strokes are handled here only when the leave point lies outside the
                        // canvas bounds.
                        if (!((System.Windows.Media.Visual)this.drawingCanvas)
                            .TransformToAncestor(this)
                            .TransformBounds(LayoutInformation.GetLayoutSlot(this.drawingCanvas))
                            .Contains(e.GetPosition(this)))
                        {
                            if (IsBigPad2PenOn && !(App.Current as App).isDigitizerMode)
                            {
                                // Every pen tracked by API pen id gets its strokes committed.
                                // multiStylusId is left at the last key, and the finger-selection
                                // check below uses it.
                                foreach (var item in inputdynamicRenderer.outrendererDictforAPIPenId)
                                {
                                    multiStylusId = item.Key;
                                    CommitStrokes(multiStylusId);
                                }
                            }
                            else
                            {
                                // With dual touch on and multi-touch off, the leaving stylus takes
                                // its long-press state from pen 11 (multi-pen digitizer mode) or
                                // pen 0, then its strokes are committed.
                                if (App.DefaultSettings.PensoftAppSettings.DualTouch && !App.DefaultSettings.PensoftAppSettings.MultiTouch)
                                {
                                    int penID = (IsBigPad2PenOn && (App.Current as App).isDigitizerMode) ? 11 : 0;
                                    objectCanvas.drawingCanvas.SetIsLongPressStatus(e.StylusDevice.Id, objectCanvas.drawingCanvas.GetIsLongPressStatus(penID));
                                    CommitStrokes(e.StylusDevice.Id);
                                }
                                else {
                                    // ToList takes a snapshot of the controls that have an active
                                    // device id (not -1) and collected points, so the dictionary
                                    // is not enumerated while strokes are handed over.
                                    foreach (var item in inputdynamicRenderer.outrendererDictforStylusId.Where(oc => -1 != oc.Value.CurrentStylusDeviceId && oc.Value.st.Count > 0).ToList())
                                    {
                                        StylusPointCollection oStpCol = e.GetStylusPoints(drawingCanvas);
                                        if (oStpCol.Count == 0) continue;
                                        // The last point of the leave event, converted to screen
                                        // coordinates, is passed to the leaving pen's control
                                        // together with each active control's device id.
                                        StylusPoint sp = oStpCol[oStpCol.Count - 1];

                                        System.Windows.Point pt = drawingCanvas.PointToScreenThreadSafe(sp.ToPoint());
                                        outControl.SetCurrentStrokeToInkPresenter(item.Value.CurrentStylusDeviceId, pt, true);
                                    }
                                }
                            }
                        }

                        // On the single-pen pad, when the input is not a finger or other device
                        // and finger selection is on, the current stroke of the control found by
                        // multiStylusId is cancelled.
                        if (this.IsBigPad1PenOn && !this.drawingCanvas.GetIsFingerOrOther())
                        {
                            if (this.IsSelectWithFinger())
                            {
                                OutputControl lastOutputControl = this.inputdynamicRenderer.GetOutputControl(multiStylusId);
                                if (lastOutputControl != null)
                                {
                                    if (null != lastOutputControl)
                                        lastOutputControl.CancelCurrentStroke();
                                }
                            }
                        }
                    }
                    break;

                case SquareMenu.SquareMenuMode.EraseMode:
                    {
                        // A long press in erase mode is ended on both the square menu and the
                        // classic long-press menu. The control is recreated and EraserUsedBy is
                        // reset to -1, so no pen is marked as using the eraser.
                        if (squareMenuControlRef.IsLongPress || PSClassicMenuControl.LongpressMenu.IsLongPress)
                        {
                            squareMenuControlRef.IsLongPress = false;
                            PSClassicMenuControl.LongpressMenu.IsLongPress = false;
                            outControl.Recreate(false);
                            inputdynamicRenderer.EraserUsedBy = -1;
                        }
                        break;
                    }

                case SquareMenu.SquareMenuMode.RectSelect:
                    {
                        if (this.UICanvas.IsSelectionRectanglesPresent())
                        {
                            // The selection rectangle is finished at the leave point and becomes
                            // the area shown by a new LocationZoomWindow, sized against the
                            // canvas's actual size.
                            Rect sRect = this.HandleRectSelection(EventType.StylusUp, e.GetPosition(this.drawingCanvas), false, squareMenu);

                            System.Windows.Size s = new System.Windows.Size((this.drawingCanvas).ActualWidth, (this.drawingCanvas).ActualHeight);
                            zoomWnd = new LocationZoomWindow(sRect, s, this.multitouchCanvas);
                            // The zoom window opens only while this window is active. The
                            // save/exit control is hidden first, and ShowDialog blocks this
                            // handler until the zoom window closes.
                            if (this.IsActive == true)
                            {
                                if (SaveExitControl.Visibility == Visibility.Visible)
                                {
                                    SaveExitControl.Visibility = Visibility.Hidden;
                                }
                                zoomWnd.Owner = this;
                                if (zoomWnd.Validate() == true)
                                {
                                    zoomWnd.ShowDialog();
                                }
                            }
                        }
                    }
                    break;

                case SquareMenu.SquareMenuMode.TextSelect:
                    {
                        // When the selection turns into an edit text box, the handler returns at
                        // once, so ShowNavigationControl and the IsEraserStylusDown reset at the
                        // end do not run.
                        if (this.UICanvas.GetSelectionRectangle(squareMenu) != null && ChangeSelectionToEditTextBox(e.Source, prevPosition, textPointDown, squareMenu, EventType.StylusUp, e.OriginalSource))
                        {
                            return;
                        }
                    }
                    break;

                case SquareMenu.SquareMenuMode.SelectSquareMenu:
                    {
                        if (0 <= squareMenu.selectPoints.Count)
                        {
                            // The same early return as TextSelect when
                            // ChangeSelectionToEditTextBox reports true.
                            if (ChangeSelectionToEditTextBox(e.Source, prevPosition, textPointDown, squareMenu, EventType.StylusUp, e.OriginalSource))
                            {
                                return;
                            }
                        }
                    }
                    break;

                case SquareMenu.SquareMenuMode.ShapeMode:
                    {
                        // An open shape is finished at the menu's previous position, then the menu
                        // switches to TextMode and the context menu shows line properties.
                        if (squareMenu.isDrawingShape)
                        {
                            HandleShape(EventType.StylusUp, prevPosition, squareMenu, e);

                            squareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenuMode.TextMode);

                            contextMenuMode = ContextMenuMode.PropertiesLine;
                        }
                    }
                    break;

                case SquareMenu.SquareMenuMode.ShapeEraser:
                    {
                        if (squareMenu.isDrawingShape)
                        {
                            // Unlike ShapeMode, the shape eraser finishes at the current leave
                            // point on objectCanvas. Then the open submenus (all of them in
                            // multi-pen, non-digitizer mode, otherwise the classic submenu) and
                            // the menu itself are zoomed out.
                            HandleShape(EventType.StylusUp, e.GetPosition(objectCanvas), squareMenu, e);

                            if (IsBigPad2PenOn && !(App.Current as App).isDigitizerMode)
                            {
                                ZoomOutAllSubmenu();
                            }
                            else
                            {
                                UnloadClassicSubmenu();
                            }
                            squareMenu.squareMenuControl.ZoomOut();
                        }
                    }
                    break;

                case SquareMenu.SquareMenuMode.MultitouchConfigurationMode:
                    {
                        multitouchCanvas.UpdateMainWindowSheetExpansionBtn();
                        break;
                    }

                case SquareMenu.SquareMenuMode.TextMode:
                    break;

                case SquareMenu.SquareMenuMode.Navi:
                    break;

                case SquareMenu.SquareMenuMode.None:
                    break;
            }
            // Reached after every mode except the two early text-selection returns.
            ShowNavigationControl();
            IsEraserStylusDown = false;
        }

        /// <summary>
        /// Reads a pen index hidden in the 5th and 6th decimal digits of the pressure factor. For
        /// example, 0.500003 formats as "0.500003", and characters 6 to 7 give "03", so pen 3.
        /// Indexes above 10 become 0, so the result is between 0 and 10. The fixed offsets assume a
        /// single digit before the decimal separator.
        /// </summary>
        public int GetPenIdinPressureFactor(float pressure)
        {
            string pressureString = pressure.ToString("0.000000");
            int penindex = int.Parse(pressureString.Substring(6, 2));
            if (penindex > 10)
            {
                penindex = 0;
            }
            return penindex;
        }

        /// <summary>
        /// Clears the concurrent-drawing count and sets the current drawing pen and the first
        /// selecting stylus to -1, meaning none.
        /// </summary>
        public void ResetMultiTouchCounterVars()
        {
            concurrentDrawingNumber = 0;
            currentlydrawingpenid = -1;
            selectionFirstStylusId = -1;
        }

        #region TouchModeSquareMenuStylusDeviceIdRelation

        /// <summary>
        /// Set ALL mode to drawingcanvas of current SquareMenu
        /// </summary>
        /// <param name="squareMenu">SquareMenu to get mode</param>
        /// <param name="iconImage">icon image</param>
        private void SetAllSquaremenuMode(Squaremenu squareMenu, BitmapImage iconImage = null)
        {
            // Acts only in multi-pen, non-digitizer mode; in other modes it does nothing. The
            // first branch handles entering one of six shared modes (text, text select, select
            // menu, multi-touch configuration, shape options, rectangle select), which every menu
            // must follow. The else branch handles leaving one of them.
            if (IsBigPad2PenOn && !(App.Current as App).isDigitizerMode)
            {
                if (squareMenu.squareMenuControl.Mode == SquareMenuMode.TextMode
                    || squareMenu.squareMenuControl.Mode == SquareMenuMode.TextSelect
                    || squareMenu.squareMenuControl.Mode == SquareMenuMode.SelectSquareMenu
                    || squareMenu.squareMenuControl.Mode == SquareMenuMode.MultitouchConfigurationMode
                    || squareMenu.squareMenuControl.Mode == SquareMenuMode.ShapeOptions
                    || squareMenu.squareMenuControl.Mode == SquareMenuMode.RectSelect)
                {
                    // Pen timers are stopped before the shared mode is spread to all menus.
                    StopAllPenTimers();
                    if (localSquareMenu != null && localSquareMenu.squareMenuControl != null)
                    {
                        if (squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForMenuMoveLeft
                            && squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForMenuMoveRight
                            && squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForAutoHideDisableMenu
                            && squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForAutoHideEnableMenu
                            && squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForSettingsActionBtn)
                        {
                            localSquareMenu.squareMenuControl.ZoomOut();
                            localSquareMenu.squareMenuControl.SetSquareMenuModeForAllSquareMenuInActivePenB(squareMenu.squareMenuControl.Mode, iconImage);
                        }
                    }

                    foreach (var item in (Application.Current as App).squareMenuList)
                    {
                        Squaremenu squareMenuItem = item.Value;

                        // Menus are zoomed out unless the mode is TextSelect or SelectSquareMenu,
                        // which leave the menus as they are.
                        if (squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForMenuMoveLeft
                            && squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForMenuMoveRight
                            && squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForAutoHideDisableMenu
                            && squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForAutoHideEnableMenu
                            && squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForSettingsActionBtn
                            && squareMenu.squareMenuControl.Mode != SquareMenuMode.TextSelect
                            && squareMenu.squareMenuControl.Mode != SquareMenuMode.SelectSquareMenu)
                        {
                            squareMenuItem.squareMenuControl.ZoomOut();
                        }

                        if (squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForMenuMoveLeft
                            && squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForMenuMoveRight
                            && squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForAutoHideDisableMenu
                            && squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForAutoHideEnableMenu
                            && squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForSettingsActionBtn)
                        {
                            squareMenuItem.squareMenuControl.SetSquareMenuModeForAllSquareMenuInActivePenB(squareMenu.squareMenuControl.Mode, iconImage);
                        }

                        if (SquareMenuMode.MultitouchConfigurationMode == squareMenu.squareMenuControl.Mode
                            || SquareMenuMode.ShapeOptions == squareMenu.squareMenuControl.Mode
                            || SquareMenuMode.RectSelect == squareMenu.squareMenuControl.Mode
                            || SquareMenuMode.TextMode == squareMenu.squareMenuControl.Mode
                            || SquareMenuMode.TextSelect == squareMenu.squareMenuControl.Mode
                            || SquareMenuMode.SelectSquareMenu == squareMenu.squareMenuControl.Mode)
                        {
                            // Submenus of every other menu are unloaded, while the source menu
                            // keeps its own. The loop walks a copied list, not subMenuControlList
                            // itself, so the dictionary is not enumerated while submenus unload.
                            new List<KeyValuePair<Squaremenu.SubSquareMenu, SquareMenu.ISMSubmenuControl>>(squareMenuItem.subMenuControlList).ForEach(delegate (KeyValuePair<Squaremenu.SubSquareMenu, SquareMenu.ISMSubmenuControl> p)
                            {
                                if (p.Value != null && squareMenu != squareMenuItem)
                                {
                                    p.Value.UnloadSubmenu();
                                }
                            });
                        }

                        // Each menu then passes its mode to the canvas for its own device id.
                        SetModeToDrawingCanvas(squareMenuItem);
                    }
                }
                else if (squareMenu.squareMenuControl.previousMode == SquareMenuMode.TextMode
                    || squareMenu.squareMenuControl.previousMode == SquareMenuMode.TextSelect
                    || squareMenu.squareMenuControl.previousMode == SquareMenuMode.SelectSquareMenu
                    || squareMenu.squareMenuControl.previousMode == SquareMenuMode.MultitouchConfigurationMode
                    || squareMenu.squareMenuControl.previousMode == SquareMenuMode.ShapeOptions
                    || squareMenu.squareMenuControl.previousMode == SquareMenuMode.RectSelect)
                {
                    // Leaving a shared mode updates the local menu first. For PenMode, every menu
                    // window in squareMenuWindowList is also set to the pen mode without forcing
                    // it.
                    if (localSquareMenu != null && localSquareMenu.squareMenuControl != null)
                    {
                        if (squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForMenuMoveLeft
                            && squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForMenuMoveRight
                            && squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForAutoHideDisableMenu
                            && squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForAutoHideEnableMenu
                            && squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForSettingsActionBtn)
                        {
                            localSquareMenu.squareMenuControl.ZoomOut();
                            if (squareMenu.squareMenuControl.Mode == SquareMenuMode.PenMode)
                            {
                                localSquareMenu.squareMenuControl.SetSquareMenuModeForAllSquareMenuInActivePenB(squareMenu.squareMenuControl.Mode, iconImage);
                                foreach (var item in (Application.Current as App).squareMenuWindowList)
                                {
                                    item.Value.squareMenuControl.SetSquareMenuCurrentMode(squareMenu.squareMenuControl.Mode, -1, false, iconImage);
                                }
                            }
                            else
                            {
                                localSquareMenu.squareMenuControl.SetSquareMenuModeForAllSquareMenuInActivePenB(squareMenu.squareMenuControl.Mode, iconImage);
                            }

                            SetModeToDrawingCanvas(localSquareMenu);
                        }
                    }

                    // Stamp, selfie, image import, video, pencil and visualizer modes are not
                    // pushed to the other menus through UpdateAllSquareMenu.
                    if (!IsUnSupportedStandardMode(squareMenu.squareMenuControl.Mode))
                    {
                        UpdateAllSquareMenu(squareMenu);
                    }
                }
            }
        }

        /// <summary>
        /// Set given mode to drawingcanvas of current SquareMenu
        /// </summary>
        /// <param name="squareMenu">SquareMenu to get mode</param>
        private void SetModeToDrawingCanvas(Squaremenu squareMenu, int penid = -1)
        {
            // Applies the menu's current mode to the canvas for one pen. The default penid of -1
            // stands for the menu's own DeviceId.
            if (squareMenu == null)
                return;

            penid = (-1 == penid) ? squareMenu.squareMenuControl.DeviceId : penid;

            // Pen id 0 is skipped unless the canvas reports finger or other input.
            if (!drawingCanvas.GetIsFingerOrOther() && penid == 0)
                return;

            SetOperationalMode(squareMenu.squareMenuControl.Mode, penid);
        }

        /// <summary>
        /// Set ALL mode to drawingcanvas of current SquareMenu
        /// </summary>
        /// <param name="squareMenu">SquareMenu to get mode</param>
        private void SetAllSquaremenuMode(Squaremenu squareMenu, bool isselect)
        {
            // Gives every menu the same center icon or the same mode again, then passes the given
            // menu's mode to the canvas. The isselect argument is not read.
            ISMSubmenuControl subMenuControl = null;

            // For text and selection modes, each menu gets the icon of a newly created Select
            // submenu as its center icon, and its indicator is refreshed.
            if (squareMenu.squareMenuControl.Mode == SquareMenuMode.TextMode
                || squareMenu.squareMenuControl.Mode == SquareMenuMode.TextSelect
                || squareMenu.squareMenuControl.Mode == SquareMenuMode.SelectSquareMenu)
            {
                foreach (var item in (Application.Current as App).squareMenuList)
                {
                    subMenuControl = CreateSubmenuControl(item.Value, Squaremenu.SubSquareMenu.Select);
                    item.Value.squareMenuControl.SetSelectedCenterIcon(subMenuControl.IconImage);
                    SetSquareMenuIndicatorSettings(item.Value);
                }
            }
            else
            {
                foreach (var item in (Application.Current as App).squareMenuList)
                {
                    SquareMenuMode tempMode = item.Value.squareMenuControl.Mode;
                    // Each menu's Mode is set to DefaultMode and its saved mode is applied again
                    // through SetSquareMenuCurrentMode, without forcing. The mode itself is
                    // unchanged, but it goes through that call once more.
                    item.Value.squareMenuControl.Mode = SquareMenuMode.DefaultMode;

                    item.Value.squareMenuControl.SetSquareMenuCurrentMode(tempMode, -1, false);
                }
            }
            SetModeToDrawingCanvas(squareMenu);
        }

        /// <summary>
        /// True for the six modes that UpdateAllSquareMenu is not run for when leaving a shared
        /// mode.
        /// </summary>
        private static bool IsUnSupportedStandardMode(SquareMenu.SquareMenuMode modeToCheck)
        {
            return modeToCheck == SquareMenuMode.Stamp ||
                 modeToCheck == SquareMenuMode.Selfie ||
                 modeToCheck == SquareMenuMode.ImportImages ||
                 modeToCheck == SquareMenuMode.Video ||
                 modeToCheck == SquareMenuMode.Pencil ||
                 modeToCheck == SquareMenuMode.Visualizer;
        }

        /// <summary>
        /// Copies the given menu's mode to every menu in squareMenuList and to the canvas default.
        /// Navigation modes skip the copy but still reach SetModeToDrawingCanvas for each menu.
        /// </summary>
        private void UpdateAllSquareMenu(Squaremenu squareMenu)
        {
            foreach (var item in (Application.Current as App).squareMenuList)
            {
                Squaremenu updatableSquareMenu = item.Value;

                if (squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForMenuMoveLeft
                    && squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForMenuMoveRight
                    && squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForAutoHideDisableMenu
                    && squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForAutoHideEnableMenu
                    && squareMenu.squareMenuControl.Mode != SquareMenuMode.NaviForSettingsActionBtn)
                {
                    if (squareMenu.squareMenuControl.Mode == SquareMenuMode.PenMode)
                    {
                        // In PenMode, each menu's own selected pen submenu is found. Its key and
                        // pen index are used to reapply that pen's attributes to the same menu.
                        PenSubmenuControl selectedPenSubmenu = item.Value.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl;
                        Squaremenu.SubSquareMenu submenutype = Squaremenu.SubSquareMenu.Pen1;

                        if (selectedPenSubmenu != null)
                        {
                            submenutype = item.Value.subMenuControlList.FirstOrDefault(x => x.Value == selectedPenSubmenu).Key;
                            int penIndex = GetPenIndex(item.Value, selectedPenSubmenu);

                            PenSubmenuControl penSubmenuControl = null;
                            penSubmenuControl = updatableSquareMenu.subMenuControlList[submenutype] as PenSubmenuControl;
                            if (penSubmenuControl != null)
                            {
                                updatableSquareMenu.squareMenuControl.SetSquareMenuCurrentMode(squareMenu.squareMenuControl.Mode, -1, false);
                                // Pending strokes of that menu's device are committed before
                                // SetPenAttributesFromExternalApp changes the pen.
                                CommitStrokes(updatableSquareMenu.squareMenuControl.DeviceId);
                                SetPenAttributesFromExternalApp(updatableSquareMenu, penSubmenuControl, penIndex);
                            }
                        }
                    }
                    updatableSquareMenu.squareMenuControl.SetSquareMenuModeForAllSquareMenuInActivePenB(squareMenu.squareMenuControl.Mode, null);

                    // The canvas default mode becomes Pen, Eraser or Other, according to
                    // ConverttoSDKMode.
                    drawingCanvas.drawingCanvas.SetDefaultOperationalMode(ConverttoSDKMode(squareMenu.squareMenuControl.Mode));
                }

                SetModeToDrawingCanvas(updatableSquareMenu);
            }
        }

        /// <summary>
        /// Sends a menu mode to the canvas for one pen. Thirteen modes, including stamp, video and
        /// the menu-move and auto-hide-enable navigation modes, leave the canvas mode unchanged. A
        /// negative penID does too, so the -1 "no pen" value never reaches the canvas.
        /// </summary>
        public void SetOperationalMode(SquareMenu.SquareMenuMode sqrMenuMode, int penID)
        {
            bool setMode = true;

            switch (sqrMenuMode)
            {
                case SquareMenuMode.Selfie:
                case SquareMenuMode.Stamp:
                case SquareMenuMode.Video:
                case SquareMenuMode.NaviForAutoHideEnableMenu:
                case SquareMenuMode.NaviForMenuMoveLeft:
                case SquareMenuMode.NaviForMenuMoveRight:
                case SquareMenuMode.Pencil:
                case SquareMenuMode.ShapeMenu:
                case SquareMenuMode.MultiDraw:
                case SquareMenuMode.ImportImages:
                case SquareMenuMode.Visualizer:
                case SquareMenuMode.SelectSquareMenuExpanded:
                case SquareMenuMode.TouchSettings:
                    setMode = false;
                    break;
            }

            if (0 <= penID && setMode)
            {
                OperationalMode sdkOPMode = ConverttoSDKMode(sqrMenuMode);

                drawingCanvas.SetOperationalMode(sdkOPMode, penID);
            }
        }

        /// <summary>
        /// Only the pen and the eraser have canvas modes. Everything else gives Other.
        /// </summary>
        private OperationalMode ConverttoSDKMode(SquareMenu.SquareMenuMode sqrMenuMode)
        {
            OperationalMode newMode = OperationalMode.Other;
            switch (sqrMenuMode)
            {
                case SquareMenuMode.PenMode:
                    newMode = OperationalMode.Pen;
                    break;
                case SquareMenuMode.EraseMode:
                    newMode = OperationalMode.Eraser;
                    break;
            }

            return newMode;
        }

        /// <summary>
        /// Sets one mode on the local menu and on every other entry of squareMenuList, optionally
        /// copying pen properties and forcing the mode on the list entries. Navigation modes change
        /// no menu mode, but indicators are still refreshed.
        /// </summary>
        internal void SetAllSquaremenuMode(SquareMenu.SquareMenuMode squareMenuMode, SquaremenuProperties squaremenuProperties = null, bool isApplyForcefully = false)
        {
            if (localSquareMenu != null && localSquareMenu.squareMenuControl != null)
            {
                if (squareMenuMode != SquareMenu.SquareMenuMode.NaviForMenuMoveLeft
                    && squareMenuMode != SquareMenu.SquareMenuMode.NaviForMenuMoveRight
                    && squareMenuMode != SquareMenu.SquareMenuMode.NaviForAutoHideDisableMenu
                    && squareMenuMode != SquareMenu.SquareMenuMode.NaviForAutoHideEnableMenu
                    && squareMenuMode != SquareMenu.SquareMenuMode.NaviForSettingsActionBtn)
                {
                    localSquareMenu.squareMenuControl.ZoomOut();
                    // The local menu is never forced; isApplyForcefully is passed only to the
                    // menus in the list.
                    localSquareMenu.squareMenuControl.SetSquareMenuCurrentMode(squareMenuMode, -1, false);
                }
                SetSquareMenuIndicatorSettings(localSquareMenu);
            }

            foreach (var item in (Application.Current as App).squareMenuList)
            {
                // The entry under key 0 is skipped; only the local menu was handled above.
                if (item.Key != 0)
                {
                    Squaremenu squareMenu = item.Value;
                    if (squareMenuMode != SquareMenu.SquareMenuMode.NaviForMenuMoveLeft
                        && squareMenuMode != SquareMenu.SquareMenuMode.NaviForMenuMoveRight
                        && squareMenuMode != SquareMenu.SquareMenuMode.NaviForAutoHideDisableMenu
                        && squareMenuMode != SquareMenu.SquareMenuMode.NaviForAutoHideEnableMenu
                        && squareMenuMode != SquareMenu.SquareMenuMode.NaviForSettingsActionBtn)
                    {
                        squareMenu.squareMenuControl.ZoomOut();
                        squareMenu.squareMenuControl.SetSquareMenuCurrentMode(squareMenuMode, -1, isApplyForcefully);
                        // When properties are given in PenMode, the pen's OutputControl takes
                        // their color, thickness (as both width and height), pressure and
                        // smoothing flags and tip shape. Its dynamic renderer gets a cloned copy,
                        // so later changes to da do not reach the renderer.
                        if (squaremenuProperties != null)
                        {
                            if (squareMenuMode == SquareMenu.SquareMenuMode.PenMode)
                            {
                                OutputControl outputControl = inputdynamicRenderer.GetOutputControl(squareMenu.squareMenuControl.DeviceId);
                                if (outputControl != null)
                                {
                                    //set current pen color
                                    outputControl.da.Color = squaremenuProperties.PenAttributes.PenColor;
                                    outputControl.da.Height = outputControl.da.Width = squaremenuProperties.PenAttributes.PenThickness;
                                    outputControl.da.IgnorePressure = squaremenuProperties.PenAttributes.IgnorePressure;
                                    outputControl.da.FitToCurve = squaremenuProperties.PenAttributes.IsPenSmoothing;
                                    outputControl.da.StylusTip = GetStylusTip(squaremenuProperties.PenAttributes.PenType);
                                    ((DynamicRenderer)outputControl.dr).DrawingAttributes = outputControl.da.Clone();
                                    SetCursor(Cursors.Pen, null);
                                    drawingCanvas.SetPenColor(squaremenuProperties.PenAttributes.PenColor);
                                }
                            }

                            // Each menu keeps its own clone of the properties, not the caller's
                            // instance.
                            squareMenu.squaremenuProperties = (SquaremenuProperties)squaremenuProperties.Clone();
                        }

                    }
                    if (SquareMenuMode.MultitouchConfigurationMode == squareMenuMode
                        || SquareMenuMode.ShapeOptions == squareMenuMode
                        || SquareMenuMode.RectSelect == squareMenuMode
                        || SquareMenuMode.TextMode == squareMenuMode
                        || SquareMenuMode.TextSelect == squareMenuMode
                        || SquareMenuMode.SelectSquareMenu == squareMenuMode)
                    {
                        // In the six shared modes, all submenus are unloaded, but only with the
                        // square-menu style. The source menu is not spared here, unlike in the
                        // Squaremenu overload.
                        if (App.DefaultSettings.PensoftAppSettings.getMenuStyle() == MenuStyle.SquareMenu)
                        {
                            new List<KeyValuePair<Squaremenu.SubSquareMenu, SquareMenu.ISMSubmenuControl>>(squareMenu.subMenuControlList).ForEach(delegate (KeyValuePair<Squaremenu.SubSquareMenu, SquareMenu.ISMSubmenuControl> p)
                            {
                                if (p.Value != null)
                                {
                                    p.Value.UnloadSubmenu();
                                }
                            });
                        }
                    }
                    SetSquareMenuIndicatorSettings(squareMenu);
                }
            }
        }

        #endregion
    }
}
