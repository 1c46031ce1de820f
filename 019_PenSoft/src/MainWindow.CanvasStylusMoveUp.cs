/*
 * Routes pen stylus move and lift events on the drawing canvas to behaviour chosen by the current
 * square-menu mode, within a partial main window class. Both handlers drop input that began as
 * touch and any event while the area eraser is on. They then resolve a pen id, an output control
 * and a square menu for the device, and pass a chain of early-return checks before switching on
 * the menu mode. The move handler runs the long-press timer and feeds the selection, line, shape,
 * pan and magnifier handlers, and the up handler completes those operations, opens zoom windows or
 * sticky notes and resets per-stroke state. Fields such as selectionFirstStylusId,
 * ActivePenBModeSquareMenuZoomOutFlag, isAreaEraserdown and IsEraserStylusDown carry state from
 * move to up. Small helpers decide mode-based skips and a point-selection distance test.
 */
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using PenSoft.UtilityWindows;
using SquareMenu;
using GallaVan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Xps.Packaging;
using Clipboard = System.Windows.Clipboard;
using ClipboardFormat = System.Windows.DataFormats;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Convert = System.Convert;
using DataFormats = System.Windows.Forms.DataFormats;
using GotFocusEventArgs = System.Windows.RoutedEventArgs;
using KeyEventArgs = System.Windows.Forms.KeyEventArgs;
using Keys = System.Windows.Forms.Keys;
using MenuItem = System.Windows.Controls.MenuItem;
using MouseEventHandler = System.Windows.Input.MouseEventHandler;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace PenSoft
{
    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// This function will be called, when the PreviewStylusMove event is occurred.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void drawingCanvas_PreviewStylusMove_1(object sender, StylusEventArgs e)
        {
            //Ignore for multitouch event
            if (e.StylusDevice == null || (multitouchCanvas.IsOriginallyTouchDevice(e.StylusDevice.Id)))
            {
                // Input that began as touch, or a null device, is not pen input for this handler.
                // The pen handler ignores it so a gesture is never handled twice.
                return;
            }
            // Position is in objectCanvas coordinates. The rectangle selection and panning calls
            // below take their own positions relative to drawingCanvas or SubGrid instead.
            Point Position = e.GetPosition(objectCanvas);
            int id = 0;
            OutputControl outputControl;
            // While the area eraser is on, the whole move is left to the eraser, so long-press
            // handling and mode dispatch are both skipped.
            if (true == drawingCanvas.GetIsAreaEraserOn())
            {
                return;
            }

            // A digitizer pen in pen-digitizer mode raises two app-wide flags. The up handler
            // clears IsDigitizerPen at its end, but this method never clears isDigitizerMode.
            if (InputRenderer.IsPenDigitizerMode && true == inputdynamicRenderer.IsPenDigitizer)
            {
                ((App)App.Current).isDigitizerMode = true;
                ((App)App.Current).IsDigitizerPen = true;
            }
            // The code below treats id 0 together with zero pressure on the first stylus point as
            // input that is not a pressure-pen stroke.
            id = GetPenID(e);
            Squaremenu squareMenu;
            // Without active-pen mode, only the BigPad2 or digitizer-mode path with a
            // non-digitizer canvas pen resolves the output control by pen id and hands position,
            // control and device to RetrieveSquareMenu. Every other path looks the control up by
            // stylus device id and passes nulls.
            if (App.DefaultSettings.PensoftAppSettings.ActivePenMode == UseActivePen.DonotUseActivePen)
            {
                if (IsBigPad2PenOn || ((App)App.Current).isDigitizerMode)
                {
                    if (false == drawingCanvas.IsDigitizerPen)
                    {
                        // A sample with pen id 0, or with zero pressure on its first stylus point,
                        // is dropped here unless select-with-finger is enabled.
                        if (0 == id || e.GetStylusPoints(drawingCanvas)[0].PressureFactor == 0)
                        {
                            if (false == MainTab.currentSettings.PensoftAppSettings.SelectWithFinger)
                            {
                                return;
                            }
                        }
                        outputControl = inputdynamicRenderer.GetOutputControlFromAPI(id);
                        squareMenu = RetrieveSquareMenu(e.StylusDevice.Id, Position, SquareMenu.DeviceType.Stylus, EventType.None, outputControl, e.StylusDevice);
                        // With BigPad2, the square-menu style and no finger selection, the
                        // retrieved menu is replaced by localSquareMenu. The up handler makes the
                        // same substitution, so move and up act on the same menu.
                        if (IsBigPad2PenOn && MenuStyle.SquareMenu == settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true) && !IsSelectWithFinger())
                            squareMenu = localSquareMenu;
                    }
                    else
                    {
                        outputControl = inputdynamicRenderer.GetOutputControl(e.StylusDevice.Id);
                        squareMenu = RetrieveSquareMenu(e.StylusDevice.Id, e.GetPosition(objectCanvas), SquareMenu.DeviceType.Stylus, EventType.None, null, null);
                    }
                }
                else
                {
                    outputControl = inputdynamicRenderer.GetOutputControl(e.StylusDevice.Id);
                    squareMenu = RetrieveSquareMenu(e.StylusDevice.Id, e.GetPosition(objectCanvas), SquareMenu.DeviceType.Stylus, EventType.None, null, null);
                }
            }
            else
            {
                outputControl = inputdynamicRenderer.GetOutputControl(e.StylusDevice.Id);
                squareMenu = RetrieveSquareMenu(e.StylusDevice.Id, e.GetPosition(objectCanvas), SquareMenu.DeviceType.Stylus, EventType.None, null, null);
            }

            // Without a square menu there is no mode to route on, so nothing else runs.
            if (null == squareMenu)
                return;
            // IsFromBigpad1StylusPen is true for most modes while BigPad1 is on and its drawing
            // value is not 1. Such moves are ignored unless finger selection is enabled.
            if (!IsSelectWithFinger() && IsFromBigpad1StylusPen(squareMenu))
                return;
            // Magnifier and area-zoom modes drop the move for a non-digitizer canvas pen in
            // digitizer mode, and for pen id 0 outside digitizer mode.
            if (CheckForMagnifierandAreaZoomMode(squareMenu, id))
                return;
            if (null != outputControl)
            {
                // Because && binds tighter than ||, the inner test reads as (square menu and
                // zoomed in) or (floating menu and no classic-menu stylus down). EraserStarted is
                // set to 1 only when that holds and the eraser stylus is down.
                if (OperationalMode.Eraser == drawingCanvas.GetOperationalMode(id))
                {
                    if (MenuStyle.SquareMenu == App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) && squareMenu.squareMenuControl.isZoomIn == true || (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.FloatingMenu && isClassicmenustylusDown == false))
                    {
                        if (true == IsEraserStylusDown)
                        {
                            outputControl.EraserStarted = 1;
                        }
                    }
                }
            }

            //Added for IMAGE IN EDIT TEXTBOX
            squareMenu.previousPosition = Position;

            // Local alias for the menu control. The long-press logic and the mode switch below
            // both read and change it.
            SquareMenuMainControl squareMenuControlEvent = squareMenu.squareMenuControl;

            // The flag limits SetSquareMenuState(id, false) to the first qualifying move until it
            // is cleared, and the up handler clears it only on its BigPad2 path. On BigPad2 a move
            // with pen id 0 does not set it.
            if (!ActivePenBModeSquareMenuZoomOutFlag)
            {
                if (IsBigPad2PenOn)
                {
                    if (0 != id)
                    {
                        SetSquareMenuState(id, false);
                        ActivePenBModeSquareMenuZoomOutFlag = true;
                    }
                }
                else
                {
                    SetSquareMenuState(id, false);
                    ActivePenBModeSquareMenuZoomOutFlag = true;
                }
            }

            // Square-menu style drives the menu control's own long-press timer. The floating style
            // below uses the classic menu's long-press manager instead.
            if (MenuStyle.SquareMenu == App.DefaultSettings.PensoftAppSettings.getMenuStyle(true))
            {
                // Precedence makes the first condition multiTouch, or area-eraser flag 1, or
                // (moved past the long-press distance and the anchor has a positive coordinate). A
                // match stops the timer and moves the anchor. An anchor with a negative
                // coordinate, such as the (-1,-1) written on stylus up, is only replaced by
                // Position. An anchor of exactly (0,0) matches neither branch.
                if (true == squareMenuControlEvent.IsLongPressTimerStarted)
                {
                    if ((squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.multiTouch) || (1 == AreaEraserFlag) || squareMenuControlEvent.DistanceLongPress(Position) &&
                        ((0 < (int)squareMenuControlEvent.LongPressPreviousPoint.X) || (0 < (int)squareMenuControlEvent.LongPressPreviousPoint.Y)))
                    {
                        squareMenuControlEvent.StopLongPressTimer();
                        squareMenuControlEvent.LongPressPreviousPoint = Position;
                        squareMenuControlEvent.IsLongPress = false;
                    }
                    else if ((0 > (int)squareMenuControlEvent.LongPressPreviousPoint.X) || (0 > (int)squareMenuControlEvent.LongPressPreviousPoint.Y))
                    {
                        squareMenuControlEvent.LongPressPreviousPoint = Position;
                    }
                }
                else
                {
                    // With the timer idle and long press enabled, an id-0 move in digitizer mode
                    // by a non-digitizer canvas pen, with neither finger-or-other input nor finger
                    // selection, ends the handler before any mode dispatch.
                    if ((App.DefaultSettings.PensoftAppSettings.IsLongPressEnabled)
                          && (0 == id)
                          && (!drawingCanvas.GetIsFingerOrOther()) /// when we select erase tool with finger then and draw with finger then finger tool is not reset. so handled this case in PreviewStylusMove.
                          && ((App)App.Current).isDigitizerMode
                          && !IsSelectWithFinger()
                          && !drawingCanvas.IsDigitizerPen)
                    {
                        return;
                    }
                    // Pan mode never starts the timer. The start point is translated from
                    // objectCanvas into the coordinate space of the menu control's parent, which
                    // is cast to FrameworkElement. The interval comes from the settings value
                    // wrapped in LongPressTimerInterval.
                    if (!squareMenuControlEvent.IsLongPressTimerStarted &&
                        squareMenuControlEvent.Mode != SquareMenu.SquareMenuMode.Pan &&
                        App.DefaultSettings.PensoftAppSettings.IsLongPressEnabled &&
                        MenuStyle.SquareMenu == App.DefaultSettings.PensoftAppSettings.getMenuStyle(true))
                    {
                        var interval = new LongPressTimerInterval(App.DefaultSettings.PensoftAppSettings.LongPressTimerInterval);
                        squareMenuControlEvent.StartLongPressTimer(objectCanvas.TranslatePoint(Position, (FrameworkElement)squareMenu.squareMenuControl.Parent), interval.Interval);
                        squareMenuControlEvent.IsLongPressTimerStarted = true;
                    }
                }
            }
            else if (MenuStyle.FloatingMenu == App.DefaultSettings.PensoftAppSettings.MenuStyle)
            {
                // The floating menu's long press stops in multi-touch mode or when the area-eraser
                // flag is 1. Otherwise it gets the move in UICanvas coordinates. Either way the
                // resulting IsLongPress state is passed to squareMenuControl_LongPressChanged.
                if (squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.multiTouch ||
                    (1 == AreaEraserFlag))
                {
                    PSClassicMenuControl.LongpressMenu.LongPressmanager.StopLongPressTimer();
                }
                else
                {
                    PSClassicMenuControl.LongpressMenu.PerformLongPress(EventType.StylusMove, objectCanvas.TranslatePoint(Position, UICanvas));
                }
                squareMenuControl_LongPressChanged(id, PSClassicMenuControl.LongpressMenu.IsLongPress);
            }

            id = GetPenID(e);
            // Under finger selection the mode is switched temporarily between touch selection and
            // the previous pen mode. Each branch ends by updating the cursor.
            if (IsSelectWithFinger())
            {
                if (((App)App.Current).isDigitizerMode)
                {
                    if (drawingCanvas.IsDigitizerPen == false)
                    {
                        // For a non-digitizer canvas pen in digitizer mode the touch-selection
                        // mode is applied here. The up handler later restores previousMode for
                        // non-selection modes.
                        SetDigitizerModeForTouchSelection(id, squareMenu);
                        SetCursorByMode(squareMenu, null);
                    }
                    else if (drawingCanvas.IsDigitizerPen == true)
                    {
                        //To HandleSelection on SquaremenuControl for Digitizer Mode
                        if ((squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.SelectionShape) && (squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.PointSelect)
                            && (squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.LassoSelect))
                        {
                            // A digitizer pen outside the three selection modes clears the objects
                            // via RemovedObjectsFromCanvas(true).
                            RemovedObjectsFromCanvas(true);
                        }
                    }
                    SetCursorByMode(squareMenu, null);

                }
                else if (!(((App)App.Current).isDigitizerMode))
                {
                    // On BigPad1 with a positive drawing value, leaving the selection modes
                    // cancels any pending rectangle or lasso selection and clears the objects.
                    if (IsBigPad1PenOn)
                    {
                        if (InputRenderer.IsBigPad1PenDrawing > 0)
                        {
                            //To HandleSelection on SquaremenuControl for Large Pad 1
                            if (squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.SelectionShape && squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.PointSelect && squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.LassoSelect)
                            {
                                CancelRectSelect();
                                CancelLassoSelect();
                                RemovedObjectsFromCanvas(true);
                            }
                        }

                        //Handle Touch on SquaremenuControl for Large Pad 1
                        if (id > 0 && InputRenderer.IsBigPad1PenDrawing != 0)
                        {
                            // A positive pen id in NoOperation mode while BigPad1 is drawing ends
                            // the move without changing modes.
                            if (squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.NoOperation)
                                return;
                        }

                        //Stylus .Skip Case in LPD On
                        if (id != 0 && InputRenderer.IsBigPad1PenDrawing != 0 && 0 != e.GetStylusPoints(drawingCanvas)[0].PressureFactor)
                        {
                            // A pen id with non-zero pressure restores the pen's previous mode.
                            // Zero pressure or id 0 switches to touch selection.
                            SetPreviousModeForPen(squareMenu);
                        }
                        else
                        {
                            SetModeForTouchSelection(id, squareMenu);
                        }
                    }
                    else
                    {
                        //To HandleSelection on SquaremenuControl for Finger
                        if (id > 0 && squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.SelectionShape && squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.PointSelect && squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.LassoSelect && squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.selectarea)
                        {
                            // Unlike the BigPad1 path, this finger path keeps selectarea as a
                            // selection mode and only cancels for positive ids.
                            CancelRectSelect();
                            CancelLassoSelect();
                            RemovedObjectsFromCanvas(true);
                        }

                        //Handle Touch on SquaremenuControl for Finger
                        if (false == IsBigPad1PenOn && id > 0 && squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.NoOperation)
                        {
                            // In NoOperation mode a positive id only refreshes the cursor and
                            // stops.
                            SetCursorByMode(squareMenu, null);
                            return;
                        }

                        if (false == IsBigPad1PenOn)
                        {
                            //Return If No Digitizer Found
                            if (!((App)App.Current).squareMenuList.Any(p => p.Key > 0) && !UICanvas.Children.Contains(defaultIndicator))
                            {
                                // When no entry in the app's squareMenuList has a key above 0 and
                                // the default indicator is not on UICanvas, the move stops here.
                                return;
                            }
                        }

                        //Stylus .Skip Case in Finger
                        if (id != 0 && 0 != e.GetStylusPoints(drawingCanvas)[0].PressureFactor)
                        {
                            // A pen id with non-zero pressure restores the pen's previous mode.
                            SetPreviousModeForPen(squareMenu);
                        }
                        else
                        {
                            // Before touch selection is applied, any output with a positive pen id
                            // and a bound device (CurrentStylusDeviceId not -1) ends the handler.
                            // Example: {0: device 5, 2: device -1} passes, because key 0 is
                            // skipped by 0 >= penID; {2: device 7} returns.
                            foreach (int penID in inputdynamicRenderer.outrendererDict.Keys)
                            {
                                if (null != inputdynamicRenderer.outrendererDict[penID])
                                {
                                    if (false == (0 >= penID || -1 == inputdynamicRenderer.outrendererDict[penID].CurrentStylusDeviceId))
                                    {
                                        return;
                                    }
                                }
                            }
                            SetModeForTouchSelection(id, squareMenu);
                        }
                    }
                    // The cursor is refreshed once the mode choice for non-digitizer input is
                    // done.
                    SetCursorByMode(squareMenu, null);
                }
            }

            // Under finger selection this cancels lasso and rectangle selection unless the mode is
            // one that is still selecting.
            RemoveSelectionStrokes(squareMenu);
            // An area eraser used in digitizer mode takes the rest of the move, so no mode handler
            // runs.
            if (isAreaEraserUsedInDigitizerMode)
                return;

            //Handling for AreaEraser
            if (drawingCanvas.GetIsAreaEraserOn())
            {
                // If the area eraser is on, an output control holding strokes in st is rebuilt
                // with Recreate(false), then both selection kinds are cancelled.
                if (null != outputControl)
                {
                    if (outputControl.st.Count > 0)
                    {
                        outputControl.Recreate(false);
                    }
                }
                CancelLassoSelect();
                CancelRectSelect();
                return;
            }
            //Handling Modes of the Square Menu.
            switch (squareMenuControlEvent.Mode)
            {
                // The output control is fetched again by stylus device id, replacing any control
                // chosen by pen id above. A null result ends the handler.
                case SquareMenu.SquareMenuMode.multiTouch:
                    //To Disable Input from pen.
                    outputControl = inputdynamicRenderer.GetOutputControl(e.StylusDevice.Id);
                    if (null == outputControl)
                        return;
                    // Pen ink is set to transparent at its current renderer width, so pen movement
                    // draws nothing visible during multi-touch.
                    outputControl.Changecolor(e.StylusDevice, Colors.Transparent, ((System.Windows.Input.StylusPlugIns.DynamicRenderer)outputControl.dr).DrawingAttributes.Width, false, false, false);
                    ResetMultiTouchCounterVars();
                    break;
                case SquareMenu.SquareMenuMode.SelectionShape:
                // The first stylus to move in a selection claims selectionFirstStylusId and other
                // styluses are ignored until the up handler resets it to -1. Example: pen 3 claims
                // it, then moves from pen 5 return. This case also requires the device to be in
                // range.
                case SquareMenu.SquareMenuMode.selectarea:
                    if (e.StylusDevice.InRange && CheckEventSource(e, eventType))
                    {
                        if (selectionFirstStylusId < 0)
                        {
                            selectionFirstStylusId = e.StylusDevice.Id;
                        }
                        if (selectionFirstStylusId != e.StylusDevice.Id)
                            return;

                        HandleRectSelection(EventType.StylusMove, e.GetPosition(drawingCanvas), true, squareMenu);
                    }
                    break;
                // The lasso claims the selection the same way but has no in-range check, and it is
                // fed objectCanvas coordinates.
                case SquareMenu.SquareMenuMode.LassoSelect:
                    if (CheckEventSource(e, eventType))
                    {
                        if (selectionFirstStylusId < 0)
                        {
                            selectionFirstStylusId = e.StylusDevice.Id;
                        }
                        if (selectionFirstStylusId != e.StylusDevice.Id)
                            return;
                        HandleLassoSelect(EventType.StylusMove, Position, squareMenu, e.Source);
                    }
                    break;
                // RemoveSelectionForPen may consume the move first. The line handler is given
                // MouseMove as its event type.
                case SquareMenu.SquareMenuMode.Line:
                    if (RemoveSelectionForPen(e))
                        return;
                    HandleLine(EventType.MouseMove, Position, squareMenu);
                    break;
                // As for lines, RemoveSelectionForPen can consume the move before the shape
                // handler sees it.
                case SquareMenu.SquareMenuMode.ShapeMode:
                    if (RemoveSelectionForPen(e))
                        return;
                    HandleShape(EventType.StylusMove, Position, squareMenu, e);
                    break;
                case SquareMenu.SquareMenuMode.Pan:
                    // The area eraser is disabled for the duration of a pan, and the up handler
                    // enables it again. Panning uses SubGrid coordinates and only IsActiveStylus
                    // devices.
                    drawingCanvas.SetIsAreaEraserEnabled(false);
                    if (IsActiveStylus(e))
                    {
                        multitouchCanvas.HandlePanning(EventType.StylusMove, e.StylusDevice.GetPosition(SubGrid), e.StylusDevice.Id);
                    }
                    break;
                // The cursor is set before the magnifier follows the stylus device id.
                case SquareMenu.SquareMenuMode.Magnifier:
                    SetCursorByMode(squareMenu, null);
                    HandleMagnifier(EventType.StylusMove, Position, e.StylusDevice.Id);
                    break;
                default:
                    break;
            }

            // While the context menu is visible, it is unloaded as soon as any selected object is
            // moving. The loop stops after the first match.
            if ((contextMenu != null) && contextMenu.Visibility == System.Windows.Visibility.Visible)
            {
                foreach (KeyValuePair<Sharp.RenbeTix.ElnoVo.Note.ObjectInfoData, ObjectSelectionControl.SelectionControl> objs in drawingCanvas.selectedObjectList)
                {
                    if (objs.Value.IsMoving)
                    {
                        Globals.UnloadContextmenuHelper(contextMenu);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true, which makes callers drop the event, only without active-pen mode, in
        /// Magnifier or selectarea mode, and either in digitizer mode with a non-digitizer canvas
        /// pen or for pen id 0 outside digitizer mode. Example: active-pen mode on → false for
        /// every mode.
        /// </summary>
        private bool CheckForMagnifierandAreaZoomMode(Squaremenu squareMenu, int penid = 0)
        {
            if (App.DefaultSettings.PensoftAppSettings.ActivePenMode == UseActivePen.DonotUseActivePen)
            {
                if (SquareMenu.SquareMenuMode.Magnifier == squareMenu.squareMenuControl.Mode || SquareMenu.SquareMenuMode.selectarea == squareMenu.squareMenuControl.Mode)
                {
                    if (((App)App.Current).isDigitizerMode && false == drawingCanvas.IsDigitizerPen)
                    {
                        return true;
                    }
                    else if (0 == penid && false == ((App)App.Current).isDigitizerMode)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True in digitizer mode, or without active-pen mode when the device reports one or two
        /// buttons. Example: a three-button device outside digitizer mode → false.
        /// </summary>
        private bool IsActiveStylus(StylusEventArgs e)
        {
            return ((UseActivePen.DonotUseActivePen == App.DefaultSettings.PensoftAppSettings.ActivePenMode &&
                     (2 == e.StylusDevice.StylusButtons.Count || 1 == e.StylusDevice.StylusButtons.Count)) || ((App)App.Current).isDigitizerMode);
        }

        /// <summary>
        /// PreviewStylusUp event handler for Canvas
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void drawingCanvas_PreviewStylusUp_1(object sender, StylusEventArgs e)
        {
            // Same filter as the move handler: a null device or one that began as touch is not
            // handled here.
            if (e.StylusDevice == null || multitouchCanvas.IsOriginallyTouchDevice(e.StylusDevice.Id))
                return;

            // Multi-touch mode is shut down once no touch devices remain. This runs before the
            // area-eraser check, so it also happens while the eraser is on.
            if ((multitouchCanvas.MultiTouchModeEnabled) && (multitouchCanvas.GetTouchDeviceIds() < 1))
            {
                multitouchCanvas.ShutDownMultiTouchMode();
            }

            Point Position = e.GetPosition(objectCanvas);
            int id = 0;

            // Returning here, like the later early returns, skips the resets at the end of this
            // handler.
            if (true == drawingCanvas.GetIsAreaEraserOn())
            {
                return;
            }

            id = GetPenID(e);
            OutputControl outputControl;
            Squaremenu squareMenu;

            // The BigPad2 path clears the zoom-out flag and reads the output control from
            // outrendererDictforUI, leaving it null when absent. The other path looks it up by
            // device id and zooms out the submenu.
            if (IsBigPad2PenOn)
            {
                ActivePenBModeSquareMenuZoomOutFlag = false;

                inputdynamicRenderer.outrendererDictforUI.TryGetValue(e.StylusDevice.Id, out outputControl);
                squareMenu = RetrieveSquareMenu(e.StylusDevice.Id, Position, SquareMenu.DeviceType.Stylus, EventType.None, null, null);
                if (IsBigPad2PenOn && MenuStyle.SquareMenu == settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true) && !IsSelectWithFinger())
                    squareMenu = localSquareMenu;
            }
            else
            {
                outputControl = inputdynamicRenderer.GetOutputControl(e.StylusDevice.Id);
                squareMenu = RetrieveSquareMenu(e.StylusDevice.Id, Position, SquareMenu.DeviceType.Stylus, EventType.None, null, null);
                ZoomOutSubMenu();
            }
            // The up is abandoned when there is no menu, in which case the selection rectangle is
            // removed. It is also abandoned when there is no output control for a digitizer canvas
            // pen outside digitizer mode and finger selection while the mode is not a selection
            // mode.
            if (null == squareMenu || ((null == outputControl) && (false == IsSelectWithFinger() && (false == ((App)App.Current).isDigitizerMode) && true == drawingCanvas.IsDigitizerPen) &&
                (squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.SelectionShape) && (squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.PointSelect) &&
                (squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.LassoSelect)))
            {
                if (null == squareMenu)
                {
                    UICanvas.RemoveSelectionRectangle(null);
                }
                return;
            }
            App.TraceLog.TraceFunc("MainWindow:PreviewStylusUp", "Position=", Position, ", PenID=", id, ", SqMode=", squareMenu.squareMenuControl.Mode);
            // The BigPad1 skip does not apply when the source is a selection control, so releases
            // on selection controls still complete.
            if (!(e.Source is ObjectSelectionControl.SelectionControl) && !IsSelectWithFinger() && IsFromBigpad1StylusPen(squareMenu))
                return;
            if (CheckForMagnifierandAreaZoomMode(squareMenu, id))
                return;
            // A positive pen id under finger selection in NoOperation or EraseMode clears the
            // objects. The inner mode test always passes for these two modes.
            if (id > 0)
            {
                if (IsSelectWithFinger())
                {
                    if (SquareMenu.SquareMenuMode.NoOperation == squareMenu.squareMenuControl.Mode || SquareMenu.SquareMenuMode.EraseMode == squareMenu.squareMenuControl.Mode)
                    {
                        //To HandleSelection on SquaremenuControl for Digitizer Mode
                        if ((squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.SelectionShape) && (squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.PointSelect)
                            && (squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.LassoSelect))
                        {
                            RemovedObjectsFromCanvas(true);
                        }
                    }
                }
            }
            SquareMenuMainControl squareMenuControlEvent = squareMenu.squareMenuControl;
            // The square menu's timer is stopped with the lift position and its started flag
            // cleared. The floating menu instead passes StylusUp to the classic long-press manager
            // and reports the result.
            if (MenuStyle.SquareMenu == App.DefaultSettings.PensoftAppSettings.getMenuStyle(true))
            {
                squareMenuControlEvent.StopLongPressTimer(Position, true);
                squareMenuControlEvent.IsLongPressTimerStarted = false;
            }
            else
            {
                PSClassicMenuControl.LongpressMenu.PerformLongPress(EventType.StylusUp, Position);
                squareMenuControl_LongPressChanged(id, PSClassicMenuControl.LongpressMenu.IsLongPress);
            }

            // Same selection cancel and area-eraser exits as in the move handler.
            RemoveSelectionStrokes(squareMenu);
            if (isAreaEraserUsedInDigitizerMode)
                return;
            //Handling for AreaEraser
            if (drawingCanvas.GetIsAreaEraserOn())
            {
                CancelRectSelect();
                CancelLassoSelect();
                return;
            }
            //Handling Modes of the Square Menu.
            switch (squareMenuControlEvent.Mode)
            {
                case SquareMenu.SquareMenuMode.multiTouch:
                    ResetMultiTouchCounterVars();
                    break;
                // A tap that enters text editing ends the handler. A pending area-eraser flag is
                // consumed and also ends it, and otherwise a point selection is made.
                case SquareMenu.SquareMenuMode.PointSelect:
                    /*If Textbox is selected, the Square click popup an TextEditor on the click point*/
                    if (ChangeSelectionToEditTextBox(e.Source, Position, textPointDown, squareMenu, EventType.StylusUp, e.OriginalSource))
                        return;
                    if (isAreaEraserdown)
                    {
                        isAreaEraserdown = false;
                        return;
                    }
                    else
                    {

                        /*Handling Point Selection here*/
                        HandlePointSelection(EventType.StylusUp, Position, e.Source, squareMenu);
                    }

                    break;
                case SquareMenu.SquareMenuMode.selectarea:
                    // A final selectarea rectangle with non-zero height and width opens a modal
                    // LocationZoomWindow sized to the drawing canvas. ShowDialog blocks until it
                    // closes. Example: a 0×120 rectangle opens nothing.
                    if (this.UICanvas.IsSelectionRectanglesPresent())
                    {
                        Rect rect = HandleRectSelection(EventType.StylusUp, e.GetPosition(drawingCanvas), false, squareMenu);
                        if (false == Globals.IsDoubleValuesSame(rect.Size.Height, 0.0))
                        {
                            if (false == Globals.IsDoubleValuesSame(rect.Size.Width, 0.0))
                            {
                                Size size = new Size(this.drawingCanvas.ActualWidth, this.drawingCanvas.ActualHeight);
                                zoomWnd = new LocationZoomWindow(rect, size, multitouchCanvas);
                                zoomWnd.Owner = this;
                                if (zoomWnd.Validate())
                                {
                                    zoomWnd.ShowDialog();
                                }
                            }
                        }
                    }
                    break;
                case SquareMenu.SquareMenuMode.SelectionShape:
                    /*If Textbox is selected, the Square click popup an TextEditor on the click point*/
                    if (ChangeSelectionToEditTextBox(e.Source, Position, textPointDown, squareMenu, EventType.StylusUp, e.OriginalSource))
                        return;

                    // Under finger selection any text object is removed before the selection is
                    // finished.
                    if (true == IsSelectWithFinger())
                    {
                        RemoveTextObject(true);
                    }

                    // A lift from a stylus other than the one that claimed the selection ends here
                    // unless it lands on a selection control. This also covers the case where no
                    // move claimed the selection after an earlier reset to -1. On BigPad2 with pen
                    // id 0 the rectangle is cancelled first.
                    if (!(e.Source is ObjectSelectionControl.SelectionControl) && selectionFirstStylusId != e.StylusDevice.Id)
                    {
                        if (id == 0 && IsBigPad2PenOn)
                        {
                            CancelRectSelect();
                        }
                        return;
                    }
                    // The claim is released so the next selection can be taken by any stylus.
                    if (selectionFirstStylusId == e.StylusDevice.Id)
                    {
                        selectionFirstStylusId = -1;    //-1 means no stylus. 
                    }
                    /*Handling Rectangle Selection of squaremenu mode- "Rect Selection"*/
                    if (CheckEventSource(e, eventType))
                    {
                        // The final rectangle from HandleRectSelection is hit-tested to produce
                        // hitObjects.
                        hitObjects = objectCanvas.GetHitObject(HandleRectSelection(EventType.StylusUp, e.GetPosition(drawingCanvas), false, squareMenu));
                    }
                    else
                    {
                        // When the lift comes from a single selected object's selection control,
                        // not its rotate thumb, text editing may be opened before the rectangle is
                        // resolved with the true flag.
                        if ((e.Source is ObjectSelectionControl.SelectionControl) && (e.OriginalSource != null)
                                && !(e.OriginalSource is ObjectSelectionControl.RotateThumb) && (drawingCanvas.selectedObjectList.Count == 1))
                        {
                            /*If Textbox is selected, the Square click popup an TextEditor on the click point*/
                            ChangeSelectionToEditTextBox(e.Source, Position, textPointDown, squareMenu, EventType.StylusUp, e.OriginalSource);
                        }
                        hitObjects = objectCanvas.GetHitObject(HandleRectSelection(EventType.StylusUp, e.GetPosition(drawingCanvas), true, squareMenu));
                    }
                    // The selected object is transformed using the menu's device id.
                    TransformSelectedObject(e.Source, squareMenu.squareMenuControl.DeviceId);
                    // With nothing hit, the rectangle is removed and a pending area-eraser flag is
                    // consumed. A lift within maxPointSelectDistance of stylusDownPosition is then
                    // treated as a tap and becomes a point selection.
                    if (0 == hitObjects.Count)
                    {
                        UICanvas.RemoveSelectionRectangle(null);
                        if (true == isAreaEraserdown)
                        {
                            isAreaEraserdown = false;
                            return;
                        }
                        if (IsPointSelectDistance(stylusDownPosition, Position))
                        {
                            /*Handling Point Selection here*/
                            HandlePointSelection(EventType.StylusUp, Position, e.Source, squareMenu);
                        }
                    }
                    break;
                case SquareMenu.SquareMenuMode.LassoSelect:
                    /*If Textbox is selected, the Square click popup an TextEditor on the click point*/
                    if (ChangeSelectionToEditTextBox(e.Source, Position, textPointDown, squareMenu, EventType.StylusUp, e.OriginalSource))
                        return;

                    // The lasso uses the same claim check as the rectangle selection but without
                    // the BigPad2 cancel.
                    if (!(e.Source is ObjectSelectionControl.SelectionControl) && selectionFirstStylusId != e.StylusDevice.Id)
                        return;
                    if (selectionFirstStylusId == e.StylusDevice.Id)
                    {
                        selectionFirstStylusId = -1;    //-1 means no stylus. 
                    }
                    /*Handling Rectangle Selection of squaremenu mode- "Lasso Selection "*/
                    if (CheckEventSource(e, eventType))
                    {
                        // If the lasso selects nothing, the same area-eraser and tap fallbacks as
                        // the rectangle selection apply.
                        bool lassoSelected = HandleLassoSelect(EventType.StylusUp, Position, squareMenu, e.Source);
                        if (!lassoSelected)
                        {
                            if (true == isAreaEraserdown)
                            {
                                isAreaEraserdown = false;
                                return;
                            }
                            if (IsPointSelectDistance(stylusDownPosition, Position))
                            {
                                /*Handling Point Selection here*/
                                HandlePointSelection(EventType.StylusUp, Position, e.Source, squareMenu);
                            }
                        }
                    }
                    else
                    {
                        // Events from a selection control resolve through the rectangle path and
                        // transform the selection, with the same text-editing case for a single
                        // object.
                        if ((e.Source is ObjectSelectionControl.SelectionControl) && (e.OriginalSource != null) && (!(e.OriginalSource is ObjectSelectionControl.RotateThumb)) && (drawingCanvas.selectedObjectList.Count == 1))
                        {
                            /*If Textbox is selected, the Square click popup an TextEditor on the click point*/
                            ChangeSelectionToEditTextBox(e.Source, Position, textPointDown, squareMenu, EventType.StylusUp, e.OriginalSource);
                        }
                        hitObjects = objectCanvas.GetHitObject(HandleRectSelection(EventType.StylusUp, e.GetPosition(drawingCanvas), true, squareMenu));
                        TransformSelectedObject(e.Source, squareMenu.squareMenuControl.DeviceId);
                    }
                    // The lasso is cancelled after either path, unless an earlier return skipped
                    // it.
                    CancelLassoSelect();
                    break;
                case SquareMenu.SquareMenuMode.Line:
                    if (RemoveSelectionForPen(e))
                        return;
                    // The line handler is given MouseUp as its event type.
                    HandleLine(EventType.MouseUp, Position, squareMenu);
                    break;
                case SquareMenu.SquareMenuMode.ShapeMode:
                    if (RemoveSelectionForPen(e))
                        return;
                    HandleShape(EventType.StylusUp, Position, squareMenu, e);
                    break;
                case SquareMenu.SquareMenuMode.Pan:
                    // The area eraser disabled when the pan began is enabled again, and the
                    // classic menu's pan frame is refreshed after panning ends.
                    drawingCanvas.SetIsAreaEraserEnabled(true);
                    if (IsActiveStylus(e))
                    {
                        multitouchCanvas.HandlePanning(EventType.StylusUp, e.StylusDevice.GetPosition(SubGrid), e.StylusDevice.Id);
                    }
                    // Update dashboard pan position and frame
                    UpdateClassicmenuPanFrame();
                    break;
                case SquareMenu.SquareMenuMode.TextMode:
                    HandleText(EventType.StylusUp, e.Source, Position, squareMenu);
                    break;
                case SquareMenu.SquareMenuMode.Magnifier:
                    HandleMagnifier(EventType.StylusUp, Position, e.StylusDevice.Id);
                    break;
                case SquareMenu.SquareMenuMode.CreateStickyNote:
                    // Without finger selection or finger-or-other input, a pen id 0 lift creates
                    // no sticky note.
                    if (!(IsSelectWithFinger()) && !drawingCanvas.GetIsFingerOrOther() && 0 == id)
                    {
                        return;
                    }
                    // Sticky notes are created only with a valid license, as with the mouse.
                    if (((App)App.Current).licenseContoller.GetIsLicenseValid() == false)
                    {
                        return;
                    }
                    // If the window origin maps to a negative point on multitouchCanvas, the note
                    // position is placed within the page size from origin (0,0). Otherwise it is
                    // placed within the working area from that origin. Both receive the root grid
                    // size and the note manager's height.
                    Point multitouchorigin = this.TranslatePoint(new Point(0, 0), multitouchCanvas);

                    if ((0 > multitouchorigin.X) || (0 > multitouchorigin.Y))
                        Position = stickyNoteController.GetStickyNotePosition(Position, objectCanvas.GetPageSize(), new Size(this.RootGrid.ActualWidth, this.RootGrid.ActualHeight), new Point(0, 0), PSNoteManager.ActualHeight);
                    else
                        Position = stickyNoteController.GetStickyNotePosition(Position, GetWorkingArea(), new Size(this.RootGrid.ActualWidth, this.RootGrid.ActualHeight), multitouchorigin, PSNoteManager.ActualHeight);
                    CreateStickyNote(Position, squareMenu);
                    break;
                default:
                    break;
            }
            // These calls and the resets below run for every lift that leaves the switch. Returns
            // inside the switch skip them.
            SetBackToPenModeOnceInvertedButtonIsReleased(squareMenu, outputControl);
            ShowNavigationControl();

            // The long-press anchor is reset to (-1,-1), which the move handler reads as no anchor
            // and replaces with the next position.
            isClassicmenustylusDown = false;
            squareMenuControlEvent.LongPressPreviousPoint = new Point(-1, -1);
            // This pairs with SetDigitizerModeForTouchSelection on the move path: outside the
            // selection modes, the mode goes back to previousMode.
            if (((App)App.Current).isDigitizerMode && drawingCanvas.IsDigitizerPen == false)
            {
                if (IsSelectWithFinger())
                {
                    if (squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.SelectionShape && squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.PointSelect && squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.LassoSelect)
                        squareMenu.squareMenuControl.Mode = squareMenu.squareMenuControl.previousMode;
                }
            }
            // A finger lift on BigPad1 in a selection mode returns to previousMode, unless the
            // previous submenu was the selection submenu. In that case the selection mode stays.
            if (IsBigPad1PenOn && IsSelectWithFinger() && 0 == id)
            {
                if (SquareMenu.SquareMenuMode.SelectionShape == squareMenu.squareMenuControl.Mode || SquareMenu.SquareMenuMode.PointSelect == squareMenu.squareMenuControl.Mode || SquareMenu.SquareMenuMode.LassoSelect == squareMenu.squareMenuControl.Mode)
                {
                    if (!(squareMenu.squareMenuControl.previousSelectedSubmenu is SelectionSubmenuControl))
                    {
                        squareMenu.squareMenuControl.Mode = squareMenu.squareMenuControl.previousMode;
                    }
                }
            }
            ((App)App.Current).IsDigitizerPen = false;
            // To reset Eraser Flag
            Sharp.RenbeTix.PenPressureLib.PenIODllAPI.ResetEraserFlag();
            // Clearing this stops the move handler from setting EraserStarted on later strokes.
            IsEraserStylusDown = false;
        }

        /// <summary>
        /// To remove selected strokes after drawing.
        /// Arg: squaremenu variable to check for the given mode
        /// </summary>
        private void RemoveSelectionStrokes(Squaremenu squareMenu)
        {
            // The three modes still drawing a selection keep it. PointSelect is not among them, so
            // under finger selection it cancels both kinds.
            if (true == IsSelectWithFinger() &&
                ((SquareMenu.SquareMenuMode.SelectionShape != squareMenu.squareMenuControl.Mode) &&
                (SquareMenu.SquareMenuMode.LassoSelect != squareMenu.squareMenuControl.Mode) && (SquareMenu.SquareMenuMode.selectarea != squareMenu.squareMenuControl.Mode)))
            {
                CancelLassoSelect();
                CancelRectSelect();
            }
        }

        /// <summary>
        /// Returns true if the two points lie within the point selection distance.
        /// </summary>
        public bool IsPointSelectDistance(Point firstposition, Point secondposition)
        {
            // Uses the larger of the X and Y gaps, inclusive. Example: (10,10) and (14,7) give
            // max(4,3)=4, which is within a limit of 5.
            if (Math.Max(Math.Abs(firstposition.X - secondposition.X), Math.Abs(firstposition.Y - secondposition.Y)) <= maxPointSelectDistance)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Acts only on BigPad2 with a non-empty selection and localSquareMenu in a selection mode.
        /// A stylus or touch lift whose source is a selection control becomes a point selection; e
        /// must match eventType for the cast to work.
        /// </summary>
        private void IsBigpad2Select(EventType eventType, EventArgs e, Point position)
        {
            if (IsBigPad2PenOn)
            {
                if (drawingCanvas.selectedObjectList.Count != 0)
                {
                    if (SquareMenu.SquareMenuMode.SelectionShape == localSquareMenu.squareMenuControl.Mode ||
                        SquareMenu.SquareMenuMode.PointSelect == localSquareMenu.squareMenuControl.Mode ||
                        SquareMenu.SquareMenuMode.LassoSelect == localSquareMenu.squareMenuControl.Mode)
                    {
                        switch (eventType)
                        {
                            case EventType.StylusUp:
                                if ((e as StylusEventArgs).Source is ObjectSelectionControl.SelectionControl)
                                {
                                    HandlePointSelection(EventType.StylusUp, position, (e as StylusEventArgs).Source, localSquareMenu);
                                }
                                break;
                            case EventType.TouchUp:
                                if ((e as TouchEventArgs).Source is ObjectSelectionControl.SelectionControl)
                                {
                                    HandlePointSelection(EventType.TouchUp, position, (e as TouchEventArgs).Source, localSquareMenu);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// True only while BigPad1 is on, its drawing value is not 1 and the mode is one of the ten
        /// listed. Example: Line, Pan or CreateStickyNote → false, and a drawing value of 2 in
        /// ShapeMode → true.
        /// </summary>
        private bool IsFromBigpad1StylusPen(Squaremenu squareMenu)
        {
            return ((SquareMenu.SquareMenuMode.NoOperation == squareMenu.squareMenuControl.Mode || SquareMenu.SquareMenuMode.EraseMode == squareMenu.squareMenuControl.Mode ||
                   SquareMenu.SquareMenuMode.ShapeMode == squareMenu.squareMenuControl.Mode || SquareMenu.SquareMenuMode.TextMode == squareMenu.squareMenuControl.Mode ||
                   SquareMenu.SquareMenuMode.SelectionShape == squareMenu.squareMenuControl.Mode || SquareMenu.SquareMenuMode.LassoSelect == squareMenu.squareMenuControl.Mode ||
                   SquareMenu.SquareMenuMode.PointSelect == squareMenu.squareMenuControl.Mode || SquareMenu.SquareMenuMode.Magnifier == squareMenu.squareMenuControl.Mode ||
                   SquareMenu.SquareMenuMode.selectarea == squareMenu.squareMenuControl.Mode || SquareMenu.SquareMenuMode.multiTouch == squareMenu.squareMenuControl.Mode) && (true == IsBigPad1PenOn && !(1 == InputRenderer.IsBigPad1PenDrawing)));
        }
    }
}
