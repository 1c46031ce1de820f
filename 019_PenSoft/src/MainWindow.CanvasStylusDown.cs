/*
 * Handles a stylus press on the drawing canvas and decides whether it draws, erases, selects or is
 * consumed by a menu. The handler drops touch-originated and multi-touch contacts, skips presses
 * that hit an open submenu, and finds the square menu and output control for the stylus. Both are
 * looked up by pen id in active-pen-B mode and by stylus device id otherwise. Open menus are then
 * closed, and the eraser end of the pen is checked before the menu's pen attributes are applied.
 * The mode is then adjusted for finger-selection setups before DownEventHandler receives the
 * press. The helper methods share StylusEraserEnabledFlag and the AreaEraser fields: the
 * eraser-end paths set them and SetBackToPenModeOnceInvertedButtonIsReleased clears them on the
 * next pen-end press.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using ConfigureTouchPanels;
using CustomizeSettingsTool;
using LibDCOSetting;
using LibProgressWindow;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using LicenseRegistration;
using ObjectSelectionControl;
using Color = System.Windows.Media.Color;
using Cursors = System.Windows.Input.Cursors;
using DataFormats = System.Windows.DataFormats;
using FlowDirection = System.Windows.FlowDirection;
using Matrix = System.Windows.Media.Matrix;
using MessageBox = System.Windows.MessageBox;
using Pen = System.Windows.Media.Pen;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using StylusCursors = System.Windows.Input.Cursors;
namespace PenSoft
{ /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : PensoftWindow
  {
     /// <summary>
     /// Runs in order: filter, menu lookup, menu closing, eraser check, pen attributes, mode
     /// adjustment, then DownEventHandler. Any early return stops the chain, so steps below a
     /// return only apply to presses that pass every check above it.
     /// </summary>
     private void drawingCanvas_PreviewStylusDown_1(object sender, StylusDownEventArgs e)
     {
        // Set before any filtering, so it is true even for contacts that the next check rejects.
        IsEraserStylusDown = true;
        // Stylus events that come from touch, or that arrive while multi-touch mode is on, are
        // left to the touch handling. A null StylusDevice also stops here, since later code reads
        // its Id.
        if (e.StylusDevice == null || multitouchCanvas.MultiTouchModeEnabled ||
            multitouchCanvas.IsOriginallyTouchDevice(e.StylusDevice.Id)) return;

        // The sheet list closes for every stylus press that gets this far, including presses that
        // then land on an open submenu.
        UnloadSheetList();
        // The position is taken in objectCanvas coordinates and kept in stylusDownPosition and
        // textPointDown for later handlers.
        Point position = stylusDownPosition = e.GetPosition(objectCanvas);
        textPointDown = position;
        // Stays 0 unless the active-pen-B branch or the later GetPenID call reads a pen id. The
        // checks below treat 0 like a contact without a pen, together with zero pressure.
        int deviceId = 0;
        OutputControl outputControl;
        Squaremenu squaremenu = null;
        // A press inside a visible submenu belongs to that submenu, so nothing is drawn or
        // selected.
        if (CheckSubmenuClick(position))
        {
           return;
        }
        // While the area eraser is already active, a new press is ignored here.
        if (drawingCanvas.GetIsAreaEraserOn())
           return;

        // These application-wide flags are only set to true in this method, never back to false.
        if (InputRenderer.IsPenDigitizerMode && inputdynamicRenderer.IsPenDigitizer)
        {
           ((App)Application.Current).isDigitizerMode = true;
           ((App)Application.Current).IsDigitizerPen = true;
        }

        // Active-pen-B path: it applies when big pad 2 or digitizer mode is on and the canvas is
        // not already marked as a digitizer pen. In this path the output control and menu are
        // keyed by the pen id rather than the stylus device id.
        if (App.DefaultSettings.PensoftAppSettings.ActivePenMode == UseActivePen.UseActivePenB && (IsBigPad2PenOn || ((App)Application.Current).isDigitizerMode) &&
            !drawingCanvas.IsDigitizerPen)
        {
           // The pen id must be read first because GetOutputControlFromAPI needs it.
           deviceId = GetPenID(e);
           outputControl = inputdynamicRenderer.GetOutputControlFromAPI(deviceId);
           // Without select-with-finger, a pen id of 0 or a zero pressure factor on the first
           // stylus point marks a non-drawing contact. For example, id 0 enters at any pressure,
           // and id 3 enters only at pressure 0.
           if (!MainTab.currentSettings.PensoftAppSettings.SelectWithFinger &&
               (deviceId == 0 || e.GetStylusPoints(drawingCanvas)[0].PressureFactor == 0))
           {
              // The context menu closes only when objects are selected, the local menu is in one
              // of the three selection modes, and the press came from a SelectionControl.
              if (drawingCanvas.selectedObjectList.Count != 0)
              {
                 if (localSquareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.RectSelect ||
                     localSquareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.LassoSelect ||
                     localSquareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.SELECT_IMAGERECT)
                 {
                    if (e.Source is SelectionControl && (contextMenu.Visibility == Visibility.Visible))
                       Globals.UnloadContextmenuHelper(contextMenu);
                 }
              }

              squaremenu = RetrieveSquareMenu(e.StylusDevice.Id, position, SquareMenu.DeviceType.Stylus, EventType.StylusDown, outputControl,
                  e.StylusDevice);
              // Rect and lasso selection stay as they are; any other mode reverts to previousMode.
              // For example, Mode EraseMode with previousMode PenMode becomes PenMode. The return
              // skips DownEventHandler, so this contact never starts a stroke.
              squaremenu.squareMenuControl.Mode = squaremenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.RectSelect ||
                                squaremenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.LassoSelect
                                   ? squaremenu.squareMenuControl.Mode
                                   : squaremenu.squareMenuControl.previousMode;
              return;
           }

           // The stylus device is passed along with the pen's output control so the menu is bound
           // to this pen.
           squaremenu = RetrieveSquareMenu(e.StylusDevice.Id, position, SquareMenu.DeviceType.Stylus, EventType.StylusDown, outputControl,
               e.StylusDevice);

            // Retrieve squareMenu if its previously saved ,if not create a new one
            if (IsBigPad2PenOn &&
                settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
            {
                // Classic menu with big pad 2: the menu is first handed to the setClassicMenu
                // delegate.
                setClassicMenu(squaremenu);
                if (IsSelectWithFinger())
                {
                    // With finger selection the classic-menu flag is cleared. Otherwise the
                    // window's local square menu replaces the per-pen one, so every mode change
                    // below acts on the local menu.
                    IsClassicMenuMode = false;
                }
                else
                {
                    squaremenu = localSquareMenu;
                }
                // EngaugeStylus is called only while the dynamic renderer is disabled.
                if (!inputdynamicRenderer.Enabled)
                {
                    EngaugeStylus();
                }
            }

        }
        else
        {
            // Default path: the output control is keyed by the stylus device id, and the menu is
            // fetched without an output control or device.
            outputControl = inputdynamicRenderer.GetOutputControl(e.StylusDevice.Id);
           squaremenu = RetrieveSquareMenu(e.StylusDevice.Id, position, SquareMenu.DeviceType.Stylus, EventType.StylusDown, null, null);
        }

        // Without a square menu there is no mode or pen attribute to apply, so the press ends
        // here.
        if (squaremenu == null) return;
        // In the default path deviceId is still 0 at this point, because the pen id is read only
        // later.
        App.TraceLog.TraceFunc("MainWindow:PreviewStylusDown", "Position=", position, ", PenID=", deviceId,
            ", SqMode=", squaremenu.squareMenuControl.Mode);
        // Without finger selection, presses that IsFromBigpad1StylusPen reports for this menu go
        // no further.
        if (!IsSelectWithFinger() && IsFromBigpad1StylusPen(squaremenu))
        {
            return;
        }

        // The magnifier or area zoom takes the press when this check reports true.
        if (CheckForMagnifierandAreaZoomMode(squaremenu, deviceId))
            return;

        // With the classic menu style, its open submenu is closed and the classic menu is told of
        // the canvas press before the square menu state changes.
        if (settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
        {
           UnloadClassicSubmenu(null);
           PSClassicMenuControl.OnDrawingCanvasMouseDown();
        }

        // Check for appropriate submenus to close.
        if ((IsBigPad2PenOn && !((App)Application.Current).isDigitizerMode))
        {
            // Big pad 2 outside digitizer mode: a menu in ZOOM_OUT zooms out every square menu,
            // and otherwise only a known pen id updates its menu state. With deviceId 0 neither
            // call runs, but the flag stays as it was.
            if (squaremenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.ZOOM_OUT)
            {
                ZoomOutAllSquareMenu();
                ActivePenBModeSquareMenuZoomOutFlag = true;

            }
            else if (deviceId != 0)
            {
                // Here the menu state is keyed by the pen id, while the else branch keys it by the
                // stylus device id.
                SetSquareMenuState(deviceId, false);
                ActivePenBModeSquareMenuZoomOutFlag = true;
            }
        }
        else
        {
            SetSquareMenuState(e.StylusDevice.Id, false);
        }

        // The property submenu and the web search of whichever device owns the context menu are
        // closed, and the context-menu selection flag is cleared.
        contextMenu.UnloadPropertySubmenu();
        contextMenu_UnloadWebSearch(contextMenu.DeviceId);
        isContextMenuSelected = false;

        // The classic submenu is closed a second time, after the context menu cleanup above.
        if (settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
        {
            UnloadClassicSubmenu(null);
        }

        // Menus are already closed at this point, so a pen with no output control still dismisses
        // them but draws nothing.
        if (outputControl == null) return;

        // When the menu is not loaded at startup, the first press on a menu only clears its
        // first-launch flag and cancels the stroke it began.
        if (!MainTab.currentSettings.PensoftAppSettings.LoadSquareMenuOnStartUp && squaremenu.firstTimeLaunch)
        {
            squaremenu.firstTimeLaunch = false;
            outputControl.CancelCurrentStroke();
            return;
        }


        // Change mode to Eraser Mode if eraser side of the stylus is switched ON
        if (((App)Application.Current).isDigitizerMode)
            SetToEraserModeForDigitizer(e, squaremenu, outputControl);
        else
            SetToEraserMode(e, squaremenu, outputControl);

        // The output control's timer is stopped, if present, before the new stroke's attributes
        // are applied.
        if (outputControl.dispatcherTimer != null)
            outputControl.dispatcherTimer.Stop();



        // Change the properties of the stylus for drawing.
        outputControl.Changecolor(e.StylusDevice, squaremenu.squaremenuProperties.PenAttributes.PenColor, squaremenu.squaremenuProperties.PenAttributes.PenThickness, squaremenu.squaremenuProperties.PenAttributes.IgnorePressure, squaremenu.squaremenuProperties.PenAttributes.IsPenSmoothing, false);
        // The cast between the two PenType enums maps by numeric value, so both enums must list
        // the pen types with matching values.
        outputControl.PenType = (Sharp.RenbeTix.ElnoVo.MisaZo.PenType)squaremenu.squaremenuProperties.PenAttributes.PenType;
        // The pen id is read again for every path, so from here on deviceId holds a pen id in the
        // default path too.
        deviceId = GetPenID(e);
        // Finger-selection setups: the pen keeps drawing, while an id-less or pressure-less
        // contact switches the menu to a selection mode.
        if (IsSelectWithFinger())
        {
            if (((App)Application.Current).isDigitizerMode)
            {
                // A digitizer contact that the canvas does not mark as a digitizer pen is treated
                // as touch and switched to selection.
                if (!drawingCanvas.IsDigitizerPen)
                {
                    SetDigitizerModeForTouchSelection(deviceId, squaremenu);
                }
                else if (drawingCanvas.IsDigitizerPen)
                {
                    // A pen press while the canvas has operational mode Other is moved back to
                    // drawing.
                    if (squaremenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.PenMode &&
                        drawingCanvas.GetOperationalMode(deviceId) == OperationalMode.Other)
                    {
                        SetModeToDrawingCanvas(squaremenu, deviceId);
                    }

                    // Square menu style: a leftover selection mode reverts to previousMode unless
                    // the last submenu picked was a selection or all-function control. The result
                    // is written to localSquareMenu, not to the per-pen menu.
                    if (settingsForCurrentWindow.PensoftAppSettings.MenuStyle == MenuStyle.SquareMenu)
                    {
                        if ((squaremenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.LassoSelect ||
                             squaremenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.RectSelect ||
                             squaremenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.SELECT_IMAGERECT) &&
                            !(squaremenu.squareMenuControl.previousSelectedSubmenu is SelectionSubmenuControl) &&
                            !(squaremenu.squareMenuControl.previousSelectedSubmenu is AllFunctionControl))
                        {
                            localSquareMenu.squareMenuControl.Mode = squaremenu.squareMenuControl.previousMode;
                        }
                        else if (squaremenu.squareMenuControl.previousSelectedSubmenu is SelectionSubmenuControl)
                        {
                            SetDigitizerModeForTouchSelection(deviceId, squaremenu);
                        }
                    }
                    else
                    {
                        // Same rule for the classic menu, using the classic menu's second-previous
                        // selected submenu instead of the square menu's previous one.
                        if ((squaremenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.LassoSelect ||
                             squaremenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.RectSelect ||
                             squaremenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.SELECT_IMAGERECT) &&
                            !(PSClassicMenuControl.secondPreviousSelected.ClassicSubmenuCtrl is SelectionSubmenuControl) &&
                            !(PSClassicMenuControl.secondPreviousSelected.ClassicSubmenuCtrl is AllFunctionControl))
                        {
                            localSquareMenu.squareMenuControl.Mode = squaremenu.squareMenuControl.previousMode;
                        }
                        else if (PSClassicMenuControl.secondPreviousSelected.ClassicSubmenuCtrl is SelectionSubmenuControl)
                        {
                            SetDigitizerModeForTouchSelection(deviceId, squaremenu);
                        }
                    }
                }
            }
            else if (!((App)Application.Current).isDigitizerMode && IsBigPad1PenOn)
            {
                // Big pad 1 while it is drawing: a pen with an id in pen mode keeps drawing, and
                // the press stops here before DownEventHandler.
                if (deviceId > 0 && InputRenderer.IsBigPad1PenDrawing != 0 &&
                    squaremenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.PenMode)
                {
                    return;
                }
                // Id 0, no big pad 1 drawing, or zero pressure means a touch-like contact, which
                // switches to selection. Any other press restores the pen's previous mode.
                if ((deviceId == 0 || InputRenderer.IsBigPad1PenDrawing == 0 ||
                         e.GetStylusPoints(drawingCanvas)[0].PressureFactor == 0) &&
                    !((App)Application.Current).isDigitizerMode)
                {
                    SetModeForTouchSelection(deviceId, squaremenu);
                }
                else
                {
                    SetPreviousModeForPen(squaremenu);
                }
            }
            else if (!((App)Application.Current).isDigitizerMode && !IsBigPad1PenOn)
            {
               // No pen pad: a press with a pen id in pen mode stops here before DownEventHandler.
               if (!IsBigPad1PenOn && deviceId > 0 && squaremenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.PenMode)
               {
                  return;
               }

               if (!IsBigPad1PenOn)
               {
                   // The press is dropped when no square menu in the app list has a key above 0
                   // and the default indicator is not on UICanvas.
                   if (!((App)Application.Current).squareMenuList.Any(p => p.Key > 0) && !this.UICanvas.Children.Contains(defaultIndicator))
                       return;
               }

               // Same split as the big pad 1 case: id 0 or zero pressure selects, and anything
               // else restores the pen mode.
               if (deviceId == 0 || e.GetStylusPoints(drawingCanvas)[0].PressureFactor == 0)
               {
                   SetModeForTouchSelection(deviceId, squaremenu);
               }
               else
               {
                   SetPreviousModeForPen(squaremenu);
               }
            }
        }

        // Check if Area Eraser, cancel any selections.
        if (drawingCanvas.GetIsAreaEraserOn())
        {
            // The area eraser may have been turned on by the steps above. Any rectangle or lasso
            // still being drawn is removed, and the press does not reach DownEventHandler.
            CancelLassoSelect();
            CancelRectSelect();
            return;
        }

        if (App.DefaultSettings.PensoftAppSettings.IsLongPressEnabled)
        {
            // With long press enabled and the square menu style, an id-less contact returns here
            // when it is not finger selection, not a digitizer pen and not finger-or-other.
            if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.SquareMenu
                && deviceId == 0 && !IsSelectWithFinger() && !drawingCanvas.IsDigitizerPen
                && !drawingCanvas.GetIsFingerOrOther())
            {
                return;
            }
        }

        //Set Default Long press behaviour
        drawingCanvas.SetIsLongPressStatus(deviceId, false);

        // Handle down event.
        DownEventHandler(EventType.StylusDown, squaremenu, position, e.Source, outputControl, e);
        // The reset happens after DownEventHandler, so the handler still sees the previous
        // long-press point.
        squaremenu.squareMenuControl.LongPressPreviousPoint = new Point(-1, -1);   //Stylus Preview Down
    }

    /// <summary>
    /// Method handles the classic menu mode according to operatio mode
    /// </summary>
    /// <param name="squaremenu"></param>
    private void SetModeForClassicMenu(Squaremenu squaremenu)
    {
        setClassicMenu = (currentSquareMenu) =>
        {
        };


        // Pen and eraser operational modes map to the pen and erase modes. Every other mode
        // keeps the square menu's current mode.
        switch (drawingCanvas.GetOperationalMode(squaremenu.squareMenuControl.DeviceId))
        {
            case OperationalMode.Pen:
                SetClassicMenuMode(SquareMenu.SquareMenuMode.PenMode);
                break;
            case OperationalMode.Eraser:
                SetClassicMenuMode(SquareMenu.SquareMenuMode.EraseMode);
                break;
            default:
                // Operational modes other than pen and eraser pass the square menu's own mode to
                // the classic menu unchanged.
                SetClassicMenuMode(squaremenu.squareMenuControl.Mode);
                break;
        }

    }

    /// <summary>
    /// Method to return the pen id of the stylus.
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    private int GetPenID(StylusEventArgs e)
        {
            // Pen ids come from the inner drawing canvas, which reads them from the stylus event.
            return drawingCanvas.drawingCanvas.GetPenID(e);
        }


        /// <summary>
        /// Sets the previous mode when big pad 1 pen released
        /// </summary>
        /// <param name="squareMenu"></param>
        public void SetPreviousModeForPen(Squaremenu squareMenu)
        {
            // Square menu style: a selection mode left from touch reverts to previousMode, except
            // when the last picked submenu was a selection or all-function control, in which case
            // the selection stays.
            if (settingsForCurrentWindow.PensoftAppSettings.MenuStyle == MenuStyle.SquareMenu)
            {
                if ((squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.LassoSelect ||
                     squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.RectSelect ||
                     squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.SELECT_IMAGERECT) &&
                    !(squareMenu.squareMenuControl.previousSelectedSubmenu is SelectionSubmenuControl) &&
                    !(squareMenu.squareMenuControl.previousSelectedSubmenu is AllFunctionControl))
                {
                    squareMenu.squareMenuControl.Mode = squareMenu.squareMenuControl.previousMode;
                }
            }
            else
            {
                // Classic style: the menu first takes the classic menu's current pen or erase
                // mode. Any other classic mode leaves Mode as it is.
                switch (PSClassicMenuControl.currentSelected.classicmenuMode)
                {
                    case SquareMenu.SquareMenuMode.PenMode:
                        squareMenu.squareMenuControl.Mode = SquareMenu.SquareMenuMode.PenMode;
                        break;
                    case SquareMenu.SquareMenuMode.EraseMode:
                        squareMenu.squareMenuControl.Mode = SquareMenu.SquareMenuMode.EraseMode;
                        break;
                }

                // Only a selection mode reaches this check. For example, classic PenMode sets Mode
                // to PenMode, and the check is skipped.
                if (squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.LassoSelect ||
                    squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.RectSelect ||
                    squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.SELECT_IMAGERECT)
                {
                    if (!(PSClassicMenuControl.secondPreviousSelected.ClassicSubmenuCtrl is SelectionSubmenuControl) && !(PSClassicMenuControl.secondPreviousSelected.ClassicSubmenuCtrl is AllFunctionControl))
                        squareMenu.squareMenuControl.Mode = squareMenu.squareMenuControl.previousMode;
                }
            }
        }


        /// <summary>
        /// Set the square menu mode if pen side is Active/Toggles with digitizer mode
        /// </summary>
        /// <param name="penid"></param>
        /// <param name="squareMenu"></param>
        private void SetDigitizerModeForTouchSelection(int penid, Squaremenu squareMenu)
        {
            SquareMenu.ISMSubmenuControl selectionControl = null;
            // Only drawing, erasing, selection, ink-colour, text-property and object-tab modes are
            // switched; all other modes are left unchanged.
            if (squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.PenMode || // (small)pen mode can also come from big pad 1 controlled drawing mode
                SquareMenu.SquareMenuMode.EraseMode == squareMenu.squareMenuControl.Mode ||
                SquareMenu.SquareMenuMode.RectSelect == squareMenu.squareMenuControl.Mode ||
                SquareMenu.SquareMenuMode.LassoSelect == squareMenu.squareMenuControl.Mode ||
                SquareMenu.SquareMenuMode.INK_COLOR == squareMenu.squareMenuControl.Mode ||
                SquareMenu.SquareMenuMode.TEXTOBJECT_PROPERTY == squareMenu.squareMenuControl.Mode ||
                SquareMenu.SquareMenuMode.OBJECTTABMODE == squareMenu.squareMenuControl.Mode)
            {
                // Takes the mode of the first button assignment on this menu that holds a
                // SelectionSubmenuControl, so the touch selects the way that button is set up.
                selectionControl = squareMenu.squareMenuControl.SquareMenuButtonAssignmentList.Where(p => p.Value is SelectionSubmenuControl).FirstOrDefault().Value;
                if (selectionControl != null)
                {
                    squareMenu.squareMenuControl.Mode = selectionControl.SubmenuSquareMenuMode;
                }
                else
                {
                    // Unlike SetModeForTouchSelection, an existing rect or lasso mode is kept when
                    // no selection button is assigned.
                    if (squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.LassoSelect &&
                        squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.RectSelect)
                    {
                        // The fallback reads the app's default: RectSelect gives RectSelect, and
                        // any other value gives LassoSelect.
                        squareMenu.squareMenuControl.Mode = ((App)Application.Current).DefaultSelectedSelectionType == SelectMode.RectSelect ? SquareMenu.SquareMenuMode.RectSelect : SquareMenu.SquareMenuMode.LassoSelect;
                    }
                }
            }
        }

        /// <summary>
        /// Set the square menu mode if finger touch is outside submenu
        /// </summary>
        /// <param name="penid"></param>
        /// <param name="squareMenu"></param>
        private void SetModeForTouchSelection(int penid, Squaremenu squareMenu)
        {
            SquareMenu.ISMSubmenuControl selectionControl = null;
            if (squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.PenMode || // (small)pen mode can also come from big pad 1 controlled drawing mode
                  SquareMenu.SquareMenuMode.EraseMode == squareMenu.squareMenuControl.Mode ||
                  SquareMenu.SquareMenuMode.RectSelect == squareMenu.squareMenuControl.Mode ||
                  SquareMenu.SquareMenuMode.LassoSelect == squareMenu.squareMenuControl.Mode ||
                  SquareMenu.SquareMenuMode.INK_COLOR == squareMenu.squareMenuControl.Mode ||
                  SquareMenu.SquareMenuMode.TEXTOBJECT_PROPERTY == squareMenu.squareMenuControl.Mode ||
                  SquareMenu.SquareMenuMode.OBJECTTABMODE == squareMenu.squareMenuControl.Mode)
            {


                // The selection button is looked up on the menu that this RetrieveSquareMenu
                // overload returns, not on the menu passed in, and that menu may be null.
                Squaremenu squaresquareMenu = RetrieveSquareMenu();

                if (squaresquareMenu != null && (settingsForCurrentWindow.PensoftAppSettings.MenuStyle == MenuStyle.SquareMenu))
                {
                    // Square menu style: the first button assignment holding a selection submenu
                    // decides the mode.
                    selectionControl = squaresquareMenu.squareMenuControl.SquareMenuButtonAssignmentList.Where(p => p.Value is SelectionSubmenuControl).FirstOrDefault().Value;
                }
                else if (settingsForCurrentWindow.PensoftAppSettings.MenuStyle != MenuStyle.SquareMenu)
                {
                    // If no classic item holds a selection submenu, FirstOrDefault returns null,
                    // and selectionControl stays null so the default selection type is used.
                    selectionControl = PSClassicMenuControl.ClassicMenuItemsList.Where(p => p.ClassicSubmenuCtrl is SelectionSubmenuControl).FirstOrDefault()?.ClassicSubmenuCtrl;
                }
                else
                {
                    // Reached only in the square menu style when no menu was retrieved, so the
                    // default selection type applies.
                    selectionControl = null;
                }

                // Set the square menu mode to default selection type 
                if (selectionControl != null)
                {
                    squareMenu.squareMenuControl.Mode = selectionControl.SubmenuSquareMenuMode;
                }
                else
                {
                    // Unlike the digitizer version, this overwrites rect or lasso too. For
                    // example, LassoSelect becomes RectSelect when RectSelect is the app default.
                    squareMenu.squareMenuControl.Mode =
                         ((App)Application.Current).DefaultSelectedSelectionType == SelectMode.RectSelect
                            ? SquareMenu.SquareMenuMode.RectSelect
                            : SquareMenu.SquareMenuMode.LassoSelect;
                }
            }



        }

        /// <summary>
        /// Check for submenu click
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        private bool CheckSubmenuClick(Point position)
        {
            // Don't proceed pressed on open sub-menu.
            foreach (SquareMenu.ISMSubmenuControl submenuControl in UICanvas.Children.OfType<SquareMenu.ISMSubmenuControl>().ToList())
            {
                // Hidden submenus are skipped. Each visible one is tested with its canvas left and
                // top and its actual size.
                if ((submenuControl as UserControl).Visibility == Visibility.Visible)
                {
                    // The list is a snapshot of UICanvas children taken before the loop. The
                    // bounds treat every submenu as a UserControl placed with Canvas.Left and
                    // Canvas.Top.
                    Rect rect1 = new Rect(Canvas.GetLeft(submenuControl as UserControl),
                        Canvas.GetTop(submenuControl as UserControl), (submenuControl as UserControl).ActualWidth,
                        (submenuControl as UserControl).ActualHeight);
                    // The press becomes a zero-size rect. IntersectsWith counts touching edges, so
                    // a submenu at (100,50) sized 200 by 80 claims a press at (300,130).
                    Rect rect2 = new Rect(position.X, position.Y, 0, 0);
                    if (rect1.IntersectsWith(rect2))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Method to cancel create selection rectangle 
        /// </summary>
        public void CancelRectSelect()
        {
            // Only removes the selection rectangle if one is present; otherwise it does nothing.
            if (UICanvas.IsSelectionRectanglesPresent())
            {
                UICanvas.RemoveSelectionRectangle(null);
            }

        }

        /// <summary>
        /// Method to cancel create selection lasso 
        /// </summary>
        public void CancelLassoSelect()
        {
            // Only removes the lasso stroke if lasso lines are present; otherwise it does nothing.
            if (UICanvas.IsSelectionLassoLinesPresent())
            {
                UICanvas.RemoveSelectionLassoStroke(null);
            }
        }

        /// <summary>
        /// Sets to eraser mode.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="squareMenu"></param>
        /// <param name="outCtrl"></param>
        private void SetToEraserMode(StylusDownEventArgs e, Squaremenu squareMenu, OutputControl outCtrl)
        {
            // Only DRAWING mode reacts to the eraser end. The pen end goes back to pen mode from
            // DRAWING or from the eraser mode that the eraser end set; other modes stay.
            if (e.Inverted)
            {
                // The eraser end takes effect only from pen mode; other modes return without
                // changing anything.
                if (squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.PenMode)
                    return;
                // The flag lets the next pen-end press restore pen mode through
                // SetBackToPenModeOnceInvertedButtonIsReleased.
                StylusEraserEnabledFlag = true;

                // Timer should immediately stop and save stroke. Cannot fade for Active Pen.
                PenTimer.StopTimerAndSetTemporaryStrokesToCanvas(outCtrl, objectCanvas.drawingCanvas);
                // The menu shows EraseMode and the usage log records the eraser.
                squareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenu.SquareMenuMode.EraseMode);
                App.UsageLog.TrackSquareMenuUsage("Eraser", SquareMenu.SquareMenuMode.EraseMode, squareMenu);
                // The area eraser is turned on, sized as a square from the menu's eraser size.
                AreaEraserFlag = 1;
                AreaEraserHeight = AreaEraserWidth = Convert.ToInt32(squareMenu.squaremenuProperties.EraserSize);
            }
            else if (squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.PenMode || squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.EraseMode)
            {
                // Reset to pen mode if the inverted button is released.
                SetBackToPenModeOnceInvertedButtonIsReleased(squareMenu, outCtrl);
            }

        }


        /// <summary>
        /// Sets to eraser mode for digitizer.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="squareMenu"></param>
        /// <param name="outCtrl"></param>
        private void SetToEraserModeForDigitizer(StylusDownEventArgs e, Squaremenu squareMenu, OutputControl outCtrl)
        {
            // In digitizer mode the eraser end works from any mode. Before switching, it hides the
            // magnifier and removes the text object and the removed objects.
            if (e.Inverted)
            {
                SetMagnifierVisibility(false);
                RemoveTextObject(true);
                RemovedObjectsFromCanvas(true);
                StylusEraserEnabledFlag = isAreaEraserUsedInDigitizerMode = true;

                // Timer should immediately stop and save stroke. Cannot fade for Active Pen.
                PenTimer.StopTimerAndSetTemporaryStrokesToCanvas(outCtrl, objectCanvas.drawingCanvas);
                // Unlike SetToEraserMode, the current mode is applied again instead of EraseMode,
                // and no usage is logged.
                squareMenu.squareMenuControl.SetSquareMenuCurrentMode(squareMenu.squareMenuControl.Mode);
                AreaEraserFlag = 1;
                AreaEraserHeight = AreaEraserWidth = Convert.ToInt32(squareMenu.squaremenuProperties.EraserSize);
            }
            else
            {
                // On a pen-end press both first-stylus ids return to -1, and the digitizer
                // area-eraser flag is cleared before pen mode is restored.
                firstStylusId = selectionFirstStylusId = -1;
                isAreaEraserUsedInDigitizerMode = false;
                SetBackToPenModeOnceInvertedButtonIsReleased(squareMenu, outCtrl);
            }
        }

        /// <summary>
        /// Sets the back to pen mode once inverted button is released.
        /// </summary>
        /// <param name="squareMenu"></param>
        /// <param name="outCtrl"></param>
        private void SetBackToPenModeOnceInvertedButtonIsReleased(Squaremenu squareMenu, OutputControl outCtrl)
        {
            // Does nothing unless an eraser-end press set the flag, so calling it on every pen-end
            // press is fine.
            if (StylusEraserEnabledFlag)
            {
                StylusEraserEnabledFlag = false;

                // Reset the mode and display it in square menu.
                outCtrl.Reset();
                inputdynamicRenderer.ClearOutrendererDict();
                // Digitizer mode returns to previousMode, while other setups always return to
                // PenMode.
                if (((App)Application.Current).isDigitizerMode)
                    squareMenu.squareMenuControl.SetSquareMenuCurrentMode(squareMenu.squareMenuControl.previousMode);
                else
                    squareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenu.SquareMenuMode.PenMode);
                // The cursor follows the restored mode, then the area-eraser size and flag go back
                // to 0.
                SetCursorByMode(squareMenu);
                AreaEraserFlag = 0;
                AreaEraserHeight = AreaEraserWidth = 0;
            }
        }
    }
}
