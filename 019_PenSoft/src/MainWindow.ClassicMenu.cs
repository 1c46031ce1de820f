/*
 * Handles classic menu selections for the main window and also sets up the magnifier, the capture
 * delay and the whiteboard limit. A selection event takes one of two paths. If it carries a
 * submenu control, that control is positioned, moved onto UICanvas and either loaded at once,
 * loaded once it has been measured, or left for a later click, and then every square menu is
 * synced to the new mode. If it carries no control, its EventMode drags, pans or zooms the sheet.
 * calculationSubmenuPosition writes ClassicSubMenuLocation and each LoadSubmenu call reads it,
 * while PSClassicMenuControl's currentSelected, previousSelected and secondPreviousSelected hold
 * the selection history that the mode restores fall back on.
 */
using Microsoft;
using Microsoft.Win32;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using GallaVan;
using SquareMenu;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>

    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// Entry point for every classic menu event. Both branches run into the shared cleanup at
        /// the end, which stops stray shapes and context menus, sets stylus engagement and syncs
        /// settings. The only way to skip that cleanup is the early return for an inactive
        /// ExitControl.
        /// </summary>
        protected void PSClassicMenuControl_onClassicmenuSelectedEventHandler(object sender, BaseSMSubmenuPropertyChangedEventArgs e)
        {
            // Pen timers and the eraser hover state are reset before anything switches, so a
            // pending pen action does not carry over into the new mode.
            StopAllPenTimers(true);
            EraserMouseLeave();

            // The fields read below (SelectedSubmenuControl, EventMode, Position) exist only on
            // ClassicmenuPropertyEventArgs, so this handler expects that type.
            ClassicMenuControl.ClassicmenuPropertyEventArgs classicmenueventargs = e as ClassicMenuControl.ClassicmenuPropertyEventArgs;
            // Both sizes are captured once here. The SizeChanged lambda below closes over these
            // locals, so a later resize reuses the working area measured at selection time.
            double currentWorkingArea = SubGrid.ActualWidth;
            double currentWorkingHeight = SubGrid.ActualHeight;
            if (classicmenueventargs.SelectedSubmenuControl != null)
            {
                FrameworkElement submenuControl = classicmenueventargs.SelectedSubmenuControl as FrameworkElement;
                // A Collapsed element takes no part in layout and reports ActualWidth and
                // ActualHeight of 0. Hidden keeps it invisible but lets WPF measure it, so the
                // position math and the later ActualWidth check can see real sizes.
                if (submenuControl.Visibility == Visibility.Collapsed)
                {
                    submenuControl.Visibility = Visibility.Hidden;
                }
                // Runs before the submenu is loaded because LoadSubmenu is given
                // ClassicSubMenuLocation, which this call computes.
                calculationSubmenuPosition(currentWorkingArea, currentWorkingHeight, classicmenueventargs, submenuControl);
                // Passing the selected control excludes it, so only the other visible submenus are
                // closed.
                UnloadClassicSubmenu(classicmenueventargs.SelectedSubmenuControl);
                var child = classicmenueventargs.SelectedSubmenuControl as UIElement;
                // A WPF element can have only one logical parent, and adding it while another
                // panel still owns it throws. The control is therefore taken out of any other
                // UICanvas first, then added here.
                if (UICanvas.Children.Contains(child) == false)
                {
                    UICanvas currentCanvas;
                    // Only a UICanvas parent is detached here; the cast yields null for any other
                    // parent type, and then nothing is removed.
                    if (((currentCanvas = LogicalTreeHelper.GetParent(child) as UICanvas) != null) && (currentCanvas.Children.Contains(child)))
                    {
                        currentCanvas.Children.Remove(child);
                    }

                    UICanvas.Children.Add(child);
                }

                // Search results, the pending text object and removed canvas objects are cleared
                // so none of them survive the switch to another category.
                ClearSearch();
                RemoveTextObject(true);
                RemovedObjectsFromCanvas(true);
                // The square menu found by the submenu's Id supplies squaremenuProperties for
                // every SetAllSquaremenuMode call below and for the pen attribute copy.
                var squareMenu = RetrieveSquareMenu((classicmenueventargs.SelectedSubmenuControl as SubMenuBase).Id);
                if (classicmenueventargs.SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenuMode.PrintMode)
                {
                    SheetPropertyUpdatefromMenu(classicmenueventargs.SelectedSubmenuControl);
                }

                // Choosing hand mode twice in a row forces the submenu to show on this click,
                // whatever the flag held before.
                if (PSClassicMenuControl.previousSelected != null && PSClassicMenuControl.currentSelected != null
                    && SquareMenuMode.HandMode == PSClassicMenuControl.previousSelected.classicmenuMode
                    && SquareMenuMode.HandMode == PSClassicMenuControl.currentSelected.classicmenuMode)
                {
                    classicmenueventargs.SelectedSubmenuControl.ShowSubmenuOnFirstClick = true;
                }

                // When the flag is true the submenu is shown now. When it is false, the else
                // branch only sets the flag for the next event. For example, Pen selected with the
                // flag false loads nothing and sets it true, so the next Pen event enters this
                // branch and loads the submenu.
                if (classicmenueventargs.SelectedSubmenuControl.ShowSubmenuOnFirstClick)
                {
                    // The two nested exclusion lists, together with the check that ActualWidth is
                    // still 0, pick the categories whose submenu has not been measured yet. For
                    // those, the final placement must wait until WPF reports a size.
                    if (PSClassicMenuControl.currentSelected.classicmenuMode != SquareMenuMode.PointSelect
                        && PSClassicMenuControl.currentSelected.classicmenuMode != SquareMenuMode.EnvelopMode
                        && PSClassicMenuControl.currentSelected.classicmenuMode != SquareMenuMode.Search
                        && PSClassicMenuControl.currentSelected.classicmenuMode != SquareMenuMode.Zoom
                        && PSClassicMenuControl.currentSelected.classicmenuMode != SquareMenuMode.IpadAppMode)
                    {
                        if (!(PSClassicMenuControl.currentSelected.classicmenuMode == SquareMenuMode.White_ColorPopup && Globals.IsMichigan2STB()))
                        {
                            if (PSClassicMenuControl.currentSelected.classicmenuMode != SquareMenuMode.WhiteBoard
                                    && PSClassicMenuControl.currentSelected.classicmenuMode != SquareMenuMode.EraseMode
                                    && PSClassicMenuControl.currentSelected.classicmenuMode != SquareMenuMode.TextMode
                                    && PSClassicMenuControl.currentSelected.classicmenuMode != SquareMenuMode.SpotLightMode
                                    && PSClassicMenuControl.currentSelected.classicmenuMode != SquareMenuMode.ShapeMode
                                    && PSClassicMenuControl.currentSelected.classicmenuMode != SquareMenuMode.FolderMode
                                    && submenuControl.ActualWidth <= 0)
                            {
                                //Please do not modify this code, it affects the placement of the default category menu
                                SizeChangedEventHandler sizeChange = null;
                                // The handler is declared as null first so the lambda can refer to
                                // itself and unsubscribe from inside its own body.
                                sizeChange = (changeSender, eventArgs) =>
                                {
                                    //Refresh the category submenu location once the SizeChanged event fires
                                    calculationSubmenuPosition(currentWorkingArea, currentWorkingHeight, classicmenueventargs, submenuControl);

                                    //If the pop-up (non-modal) is open when you switch from another category the event is not fired.
                                    //Hence the pop-up is opened here
                                    if ((submenuControl as ISMSubmenuControl).SubmenuSquareMenuMode ==
                                        PSClassicMenuControl.currentSelected.classicmenuMode)
                                    {
                                        classicmenueventargs.SelectedSubmenuControl.LoadSubmenu(ClassicSubMenuLocation, 85, 85);
                                    }

                                    // A PrintSubmenuControl keeps the handler attached, so it is
                                    // repositioned and reloaded on every later size change. All
                                    // other controls detach after the first change.
                                    if (changeSender is PrintSubmenuControl == false)
                                    {
                                        submenuControl.SizeChanged -= sizeChange;
                                    }
                                };
                                submenuControl.SizeChanged += sizeChange;
                            }
                        }
                    }
                    // Categories in this list load their submenu right away at
                    // ClassicSubMenuLocation with the fixed 85, 85 arguments. They do not get the
                    // visibility hook used by the else branch.
                    if (PSClassicMenuControl.currentSelected.classicmenuMode == SquareMenuMode.DigitalBoard
                     || PSClassicMenuControl.currentSelected.classicmenuMode == SquareMenuMode.PointSelect
                     || PSClassicMenuControl.currentSelected.classicmenuMode == SquareMenuMode.Highlighter
                     || PSClassicMenuControl.currentSelected.classicmenuMode == SquareMenuMode.Marker
                     || PSClassicMenuControl.currentSelected.classicmenuMode == SquareMenuMode.Brush
                     || PSClassicMenuControl.currentSelected.classicmenuMode == SquareMenuMode.EraseMode
                     || PSClassicMenuControl.currentSelected.classicmenuMode == SquareMenuMode.TextMode
                     || PSClassicMenuControl.currentSelected.classicmenuMode == SquareMenuMode.Environment
                     || PSClassicMenuControl.currentSelected.classicmenuMode == SquareMenuMode.SpotLightMode
                     || PSClassicMenuControl.currentSelected.classicmenuMode == SquareMenuMode.ShapeMode
                     || PSClassicMenuControl.currentSelected.classicmenuMode == SquareMenuMode.FolderMode)
                    {
                        classicmenueventargs.SelectedSubmenuControl.LoadSubmenu(ClassicSubMenuLocation, 85, 85);
                        // For an ExitControl while the window is not active, the handler returns
                        // here. That skips the mode sync, logging and the shared cleanup at the
                        // end.
                        if (((classicmenueventargs.SelectedSubmenuControl as ExitControl) != null) && (!IsActive))
                        {
                            return;
                        }
                    }
                    else
                    {

                        // A one-shot IsVisibleChanged handler, declared null first so it can
                        // remove itself. It decides which selection the classic menu falls back to
                        // once this submenu closes.
                        DependencyPropertyChangedEventHandler visibilityChangedEvent = null;
                        visibilityChangedEvent = (eventSender, visibilityEvent) =>
                        {
                            // IsVisibleChanged delivers boxed bools. Only the visible-to-hidden
                            // edge is acted on; becoming visible is ignored.
                            if ((((bool)visibilityEvent.OldValue) == true && ((bool)visibilityEvent.NewValue) == false))
                            {
                                if (eventSender != null)
                                {
                                    (eventSender as UIElement).IsVisibleChanged -= visibilityChangedEvent;
                                    // If the selection has already moved to another control, the
                                    // list is pointed back at that current item. If it is still
                                    // this control, the menu reverts to the control before it and
                                    // applies secondPreviousSelected's mode.
                                    if (PSClassicMenuControl.currentSelected.ClassicSubmenuCtrl != eventSender)
                                    {
                                        PSClassicMenuControl.selectedListView.SelectedItem = PSClassicMenuControl.currentSelected;
                                        SetAllSquaremenuMode(PSClassicMenuControl.currentSelected.classicmenuMode, squareMenu.squaremenuProperties, false);
                                    }
                                    else
                                    {
                                        PSClassicMenuControl.SetClassicMenuPreviousControl();
                                        PSClassicMenuControl.currentSelected = PSClassicMenuControl.GetSelectMenuObject(PSClassicMenuControl.secondPreviousSelected.classicsubmenu);
                                        SetAllSquaremenuMode(PSClassicMenuControl.secondPreviousSelected.classicmenuMode, squareMenu.squaremenuProperties, false);
                                    }
                                }
                            }
                        };
                        (classicmenueventargs.SelectedSubmenuControl as FrameworkElement).IsVisibleChanged += visibilityChangedEvent;

                        // WhiteBoard, EnvelopLock, and White_ColorPopup on Michigan2STB do not
                        // stay selected. The list and currentSelected are moved back to
                        // secondPreviousSelected at once, and the cursor is reset for that mode.
                        if (SquareMenuMode.WhiteBoard == PSClassicMenuControl.currentSelected.classicmenuMode
                            || SquareMenuMode.EnvelopLock == PSClassicMenuControl.currentSelected.classicmenuMode
                            || (SquareMenuMode.White_ColorPopup == PSClassicMenuControl.currentSelected.classicmenuMode && Globals.IsMichigan2STB()))
                        {
                            PSClassicMenuControl.selectedListView.SelectedItem = PSClassicMenuControl.GetSelectMenuObject(PSClassicMenuControl.secondPreviousSelected.classicsubmenu);
                            PSClassicMenuControl.currentSelected = PSClassicMenuControl.GetSelectMenuObject(PSClassicMenuControl.secondPreviousSelected.classicsubmenu);

                            SetCursorByMode(squareMenu, null);
                        }

                        if (PSClassicMenuControl.previousSelected != null)
                        {
                            // Moving from Marker or Brush to HandMode or FolderMode clears the
                            // flag, so the check below skips showing the submenu on this click.
                            if (PSClassicMenuControl.previousSelected.classicmenuMode == SquareMenuMode.Marker
                                || PSClassicMenuControl.previousSelected.classicmenuMode == SquareMenuMode.Brush)
                            {
                                if (PSClassicMenuControl.currentSelected.classicmenuMode == SquareMenuMode.HandMode
                                    || PSClassicMenuControl.currentSelected.classicmenuMode == SquareMenuMode.FolderMode)
                                {
                                    classicmenueventargs.SelectedSubmenuControl.ShowSubmenuOnFirstClick = false;
                                }
                            }
                        }

                        if (classicmenueventargs.SelectedSubmenuControl.ShowSubmenuOnFirstClick)
                        {
                            classicmenueventargs.SelectedSubmenuControl.LoadSubmenu(ClassicSubMenuLocation, 85, 85);
                        }
                    }

                }
                else
                {
                    // The flag is set for the next event on the same category. It becomes true
                    // except when going from Marker or Brush to HandMode, which stays false.
                    if (PSClassicMenuControl.previousSelected != null
                        && (PSClassicMenuControl.previousSelected.classicmenuMode == SquareMenuMode.Marker
                            || PSClassicMenuControl.previousSelected.classicmenuMode == SquareMenuMode.Brush)
                        && PSClassicMenuControl.currentSelected.classicmenuMode == SquareMenuMode.HandMode)
                    {
                        classicmenueventargs.SelectedSubmenuControl.ShowSubmenuOnFirstClick = false;
                    }
                    else
                    {
                        classicmenueventargs.SelectedSubmenuControl.ShowSubmenuOnFirstClick = true;
                    }
                }


                // If any button slot holds a DummySubmenuControl, the square menu grid buttons are
                // rebuilt on the local square menu.
                if (((localSquareMenu.squareMenuControl.SquareMenuButtonAssignmentList.Where((KeyValuePair<int, ISMSubmenuControl> p) => p.Value != null && p.Value is DummySubmenuControl)).Any()))
                {
                    SetSquareMenuGridButtons(localSquareMenu);
                }

                // Every square menu takes the current selection's mode, and the cursor follows the
                // selected submenu. Later blocks may override this mode for tools that do not stay
                // selected.
                SetAllSquaremenuMode(PSClassicMenuControl.currentSelected.classicmenuMode, squareMenu.squaremenuProperties, false);
                SetCursor(classicmenueventargs.SelectedSubmenuControl.SubmenuCursor, null);

                // To maintain thumb key pressed state properly
                if (classicmenueventargs.SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenuMode.CaptureMode ||
                    classicmenueventargs.SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenuMode.SystemTools ||
                    classicmenueventargs.SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenuMode.TrashBox ||
                    classicmenueventargs.SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenuMode.AllFunctionMode)
                {
                    if (PSClassicMenuControl.previousSelected == PSClassicMenuControl.currentSelected)
                    {
                        PSClassicMenuControl.previousSelected = PSClassicMenuControl.currentSelected;
                        SetAllSquaremenuMode(PSClassicMenuControl.secondPreviousSelected.classicmenuMode, squareMenu.squaremenuProperties, false);
                    }
                    else if (PSClassicMenuControl.previousSelected != null)
                    {
                        SetAllSquaremenuMode(PSClassicMenuControl.previousSelected.classicmenuMode, squareMenu.squaremenuProperties, false);
                    }
                }

                // To maintain thumb key pressed state properly
                if (classicmenueventargs.SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenuMode.White_ColorPopup)
                {
                    SetAllSquaremenuMode(PSClassicMenuControl.secondPreviousSelected.classicmenuMode, squareMenu.squaremenuProperties, false);
                }

                // Post classic menu change event
                if (classicmenueventargs.SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenuMode.PointSelect)
                {
                    // Every list item whose submenu is Select becomes current, and the last match
                    // wins. secondPreviousSelected is set as well, so any later revert also lands
                    // on Select.
                    foreach (var cm in PSClassicMenuControl.ClassicMenuItemsList.Where(p => p.classicsubmenu == Squaremenu.SubSquareMenu.Select))
                    {
                        PSClassicMenuControl.selectedListView.SelectedItem = cm;
                        PSClassicMenuControl.currentSelected = cm;
                        PSClassicMenuControl.secondPreviousSelected = PSClassicMenuControl.currentSelected;
                    }
                    SetAllSquaremenuMode(PSClassicMenuControl.currentSelected.classicmenuMode, squareMenu.squaremenuProperties, false);
                }

                // The pen submenu's attributes are copied one by one into the square menu
                // properties. Each field (color, thickness, type, translucency, smoothing,
                // pressure) must be listed here for the square menu to see it.
                if (classicmenueventargs.SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenuMode.PenMode)
                {
                    PenSubmenuControlAttributes selectedPenAttributes = (classicmenueventargs.SelectedSubmenuControl as PenSubmenuControl).CurrentPenAttributes;
                    squareMenu.squaremenuProperties.PenAttributes.PenColor = selectedPenAttributes.PenColor;
                    squareMenu.squaremenuProperties.PenAttributes.PenThickness = selectedPenAttributes.PenThickness;
                    squareMenu.squaremenuProperties.PenAttributes.PenType = selectedPenAttributes.PenType;
                    squareMenu.squaremenuProperties.PenAttributes.IsPenTranslucent = selectedPenAttributes.IsPenTranslucent;
                    squareMenu.squaremenuProperties.PenAttributes.IsPenSmoothing = selectedPenAttributes.IsPenSmoothing;
                    squareMenu.squaremenuProperties.PenAttributes.IgnorePressure = selectedPenAttributes.IgnorePressure;
                    {
                        // The stylus tip shape is taken from the pen type, so the shape matches
                        // the pen just chosen.
                        daMain.StylusTip = GetStylusTip(selectedPenAttributes.PenType);
                    }
                    // Recording the pen control and refreshing the indicator keeps the square
                    // menu's pen indicator on the selected pen.
                    squareMenu.squareMenuControl.SelectedPenSubmenuControl = classicmenueventargs.SelectedSubmenuControl as PenSubmenuControl;

                    SetSquareMenuIndicatorSettings(squareMenu);
                }

                if (MagnifierPanel.Visibility == Visibility.Visible || squareMenu.squareMenuControl.Mode != SquareMenuMode.Zoom || squareMenu.squareMenuControl.Mode != SquareMenuMode.Search)
                {
                    MagnifierPanel.Visibility = Visibility.Hidden;
                    // When the window is transparent and the mode is neither Zoom nor Search, the
                    // magnifier brush visual and the canvas background are both cleared.
                    if (isTransparent && squareMenu.squareMenuControl.Mode != SquareMenuMode.Zoom && squareMenu.squareMenuControl.Mode != SquareMenuMode.Search)
                    {
                        MagnifierBrush.Visual = null;
                        multitouchCanvas.Background = null;
                    }
                }

                // With IsBigPad2PenOn, the pen family (Highlighter, Marker, Brush) is applied to
                // all square menus with null properties and the true flag. Every other mode passes
                // this menu's properties and false.
                if (IsBigPad2PenOn)
                {//setting all pen series mode when  upper side pen on - on touch panel
                    if (squareMenu.squareMenuControl.Mode == SquareMenuMode.Highlighter || squareMenu.squareMenuControl.Mode == SquareMenuMode.Marker || squareMenu.squareMenuControl.Mode == SquareMenuMode.Brush)
                    {
                        SetAllSquaremenuMode(squareMenu.squareMenuControl.Mode, null, true);
                    }
                    else
                    {
                        SetAllSquaremenuMode(squareMenu.squareMenuControl.Mode, squareMenu.squaremenuProperties, false);
                    }
                }

                // The indicator is refreshed again for finger or other input, or when
                // IsBigPad1PenOn is set.
                if (drawingCanvas.GetIsFingerOrOther() || IsBigPad1PenOn)
                {
                    SetSquareMenuIndicatorSettings(squareMenu);
                }

                #region log the usage
                //Log events related to category submenu icons.
                App.UsageLog.TrackSquareMenuUsage(classicmenueventargs.SelectedSubmenuControl.DisplayTitle, classicmenueventargs.SelectedSubmenuControl.SubmenuSquareMenuMode, squareMenu);
                #endregion




            }
            else
            {
                // No submenu control means this event reports a drag, pan or zoom from the classic
                // menu.
                switch (classicmenueventargs.EventMode)
                {
                    case ClassicMenuControl.CustomEventMode.DragStarted:
                        {
                            // The current mode is saved to BackupMode, the page state is captured,
                            // and the mode switches to SheetExpansion_DragWindow for the drag.
                            // DragCompleted restores the saved mode.
                            PSClassicMenuControl.BackupMode = localSquareMenu.squareMenuControl.Mode;
                            multitouchCanvas.UpdateCurrentPageState();
                            localSquareMenu.squareMenuControl.Mode = SquareMenuMode.SheetExpansion_DragWindow;
                        }
                        break;
                    case ClassicMenuControl.CustomEventMode.DragCompleted:
                        {
                            // The renderer's Sapphire pen values are reset only when a renderer
                            // exists and the device reports Sapphire connected.
                            if (inputdynamicRenderer != null && SHDeviceHelper.IsSapphireConnected())
                            {
                                inputdynamicRenderer.ResetSapphirePenValues();
                            }
                            localSquareMenu.squareMenuControl.Mode = PSClassicMenuControl.BackupMode;
                            // After the restore, BackupMode goes back to SheetExpansion. A
                            // DragCompleted with no matching DragStarted then restores that mode
                            // rather than an old one.
                            PSClassicMenuControl.BackupMode = SquareMenuMode.SheetExpansion; // Default for Safety
                        }
                        break;
                    case ClassicMenuControl.CustomEventMode.PanDragDelta:
                        {
                            // The drag delta is multiplied by the current scale factors and
                            // negated. For example, Position.X of 10 with a scale factor of 2 pans
                            // the page by -20 in X. siftSize is zeroed before each pan step.
                            double fRealityWidth = multitouchCanvas.GetCurrentScaleFactorX();
                            double fRealityHeight = multitouchCanvas.GetCurrentScaleFactorY();
                            multitouchCanvas.siftSize = new Point(0, 0);
                            multitouchCanvas.DoPanWhiteBoardPage_WithDrag(-classicmenueventargs.Position.X * fRealityWidth, -classicmenueventargs.Position.Y * fRealityHeight, multitouchCanvas.RenderTransform.Value, false);
                            // The pan frame is redrawn and the gesture sheet-expansion buttons are
                            // disabled for the drag. PanDragComleted and PanDragLeave recompute
                            // the screen offset and update the expansion button.
                            UpdateClassicmenuPanFrame();
                            EnableDisableGestureSheetexpansionButtons(false);
                        }
                        break;
                    case ClassicMenuControl.CustomEventMode.PanDragComleted:
                        {
                            multitouchCanvas.RecalculateCurrentScreenToClientOffset();
                            multitouchCanvas.UpdateMainWindowSheetExpansionBtn();

                        }
                        break;
                    case ClassicMenuControl.CustomEventMode.PanFit:
                        // Fit passes false to the double-click zoom toggle, then refreshes the pan
                        // frame and the expansion button.
                        multitouchCanvas.TogglePageZoomingForDoubleClick(false);
                        UpdateClassicmenuPanFrame();
                        multitouchCanvas.UpdateMainWindowSheetExpansionBtn();
                        break;
                    case ClassicMenuControl.CustomEventMode.ZoomIn:
                        // Each zoom step is followed by a button update so the sheet-expansion
                        // button reflects the new zoom.
                        multitouchCanvas.PageZoomIn();
                        multitouchCanvas.UpdateMainWindowSheetExpansionBtn();
                        break;
                    case ClassicMenuControl.CustomEventMode.ZoomOut:
                        multitouchCanvas.PageZoomOut();
                        multitouchCanvas.UpdateMainWindowSheetExpansionBtn();
                        break;
                    case ClassicMenuControl.CustomEventMode.PanDragLeave:
                        {
                            multitouchCanvas.RecalculateCurrentScreenToClientOffset();
                            multitouchCanvas.UpdateMainWindowSheetExpansionBtn();
                        }
                        break;
                    default:
                        break;
                }
            }
            // Shared cleanup for both branches: the shape rectangle, the property submenu and web
            // search are unloaded, and the context menu selection flag is cleared.
            RemoveShapeRectangle();
            contextMenu.UnloadPropertySubmenu();
            contextMenu_UnloadWebSearch(contextMenu.DeviceId);
            isContextMenuSelected = false;
            // EnvelopMode disengages the stylus; every other mode engages it. The check reads the
            // local square menu's mode after all the updates above.
            if (SquareMenuMode.EnvelopMode == localSquareMenu.squareMenuControl.Mode)
            {
                DisEngaugeStylus();
            }
            else
            {
                EngaugeStylus();
            }

            // Runs last, after the mode is final: classic menu state is copied to all square
            // menus, then defaults are applied, the mode is sent to the SDK and the sticky note is
            // updated.
            SetClassicmenuProperties();
            setDefaultSqareMenuSettings();
            setCurrentModetoSDK();
            UpdateStickyNote();
        }
        /// <summary>
        /// Uses the same scaled and negated pan as the PanDragDelta case. It then updates the
        /// sheet-expansion window's pan frame instead, and leaves the gesture buttons alone.
        /// </summary>
        private void InitializePanWindowPanDragDelta(Point dragDelta)
        {
            double fRealityWidth = multitouchCanvas.GetCurrentScaleFactorX();
            double fRealityHeight = multitouchCanvas.GetCurrentScaleFactorY();
            multitouchCanvas.siftSize = new Point(0, 0);
            multitouchCanvas.DoPanWhiteBoardPage_WithDrag(-dragDelta.X * fRealityWidth, -dragDelta.Y * fRealityHeight, multitouchCanvas.RenderTransform.Value, false);
            UpdateSheetExpansionwindowPanFrame();
        }

        /// <summary>
        /// Copies the local square menu's submenu, properties, font and shape data into every
        /// square menu in the app's list. This only happens with finger select, outside digitizer
        /// mode, with the classic menu style, with both selections set and with IsBigPad2PenOn. Any
        /// exception inside is caught and ignored.
        /// </summary>
        public void SetClassicmenuProperties()
        {
            try
            {
                if (IsSelectWithFinger())
                {
                    if (!((App)Application.Current).isDigitizerMode && (int)(settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true)) == (int)MenuStyle.ClassicMenu && PSClassicMenuControl.currentSelected != null && PSClassicMenuControl.selectedListView.SelectedItem != null)
                    {
                        if (PSClassicMenuControl.selectedListView != null)
                        {
                            if (IsBigPad2PenOn)
                            {
                                // currentSelected takes its mode from the list's selected item
                                // before the per-menu loop reads it.
                                PSClassicMenuControl.currentSelected.classicmenuMode = (PSClassicMenuControl.selectedListView.SelectedItem as ClassicMenuClass).classicmenuMode;
                                // Finds the submenu key whose control is the current selection's
                                // control. If none matches, FirstOrDefault returns a default pair,
                                // so chkID is the enum's default value.
                                var chkID = (from cm in localSquareMenu.subMenuControlList
                                             where cm.Value != null && cm.Value == PSClassicMenuControl.currentSelected.ClassicSubmenuCtrl
                                             select cm).FirstOrDefault().Key;

                                foreach (var item in ((App)Application.Current).squareMenuList)
                                {
                                    // Each square menu gets a submenu control for chkID. In pen
                                    // mode a second control is created and recorded as that menu's
                                    // selected pen control.
                                    CreateSubmenuControl(item.Value, chkID);

                                    if (chkID == Squaremenu.SubSquareMenu.Text && localSquareMenu.fontPropertyEventArgs != null)
                                    {
                                        item.Value.fontPropertyEventArgs = localSquareMenu.fontPropertyEventArgs;
                                    }
                                    else if (PSClassicMenuControl.currentSelected.classicmenuMode == SquareMenuMode.PenMode)
                                    {
                                        item.Value.squareMenuControl.SelectedPenSubmenuControl = CreateSubmenuControl(item.Value, chkID);
                                    }

                                    // Each menu is given the local menu's properties and font
                                    // event args, so all menus carry the same pen and font
                                    // settings after the loop.
                                    item.Value.squaremenuProperties = localSquareMenu.squaremenuProperties;
                                    item.Value.fontPropertyEventArgs = localSquareMenu.fontPropertyEventArgs;

                                    // Takes the first ShapeSubmenuControl among the local button
                                    // assignments. The default pair has a null Value, so
                                    // shapeSMCtrl is null when no shape control is assigned and
                                    // the figure update is skipped.
                                    var shapeSMCtrl = localSquareMenu.squareMenuControl.SquareMenuButtonAssignmentList.Where((KeyValuePair<int, ISMSubmenuControl> p) => p.Value != null
                                                    && p.Value is ShapeSubmenuControl).FirstOrDefault().Value as ShapeSubmenuControl;

                                    if (shapeSMCtrl != null)
                                    {
                                        UpdateFigureInfoData(shapeSMCtrl.shapePropertyEventArgs, item.Value);
                                    }

                                    // A Select item takes the local square menu's live Mode, and
                                    // an all-function item takes SelectedAllfunctionmode. Both
                                    // override the list item's stored mode before the indicator
                                    // refresh.
                                    if ((PSClassicMenuControl.selectedListView.SelectedItem as ClassicMenuClass).classicsubmenu == Squaremenu.SubSquareMenu.Select)
                                    {
                                        PSClassicMenuControl.currentSelected.classicmenuMode = localSquareMenu.squareMenuControl.Mode;
                                    }
                                    if ((PSClassicMenuControl.selectedListView.SelectedItem as ClassicMenuClass).classicmenuMode == SquareMenuMode.AllFunctionMode)
                                    {
                                        PSClassicMenuControl.currentSelected.classicmenuMode = SelectedAllfunctionmode;
                                    }
                                    SetSquareMenuIndicatorSettings(item.Value);
                                }
                                // Applied once after the loop, with the true flag, using the mode
                                // settled inside it.
                                SetAllSquaremenuMode(PSClassicMenuControl.currentSelected.classicmenuMode, localSquareMenu.squaremenuProperties, true);
                            }
                        }
                    }
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Writes ClassicSubMenuLocation in window coordinates next to the classic menu thumb. A
        /// horizontal menu (except AllFunctionMode) places the submenu below or above; otherwise it
        /// goes right or left, at the event's Y. Example: working height 1000, thumb Y 100, grid
        /// height 60 and factor 1 give 500 &gt; 130, so Y = 60 + 100 + 20 = 180.
        /// </summary>
        private void calculationSubmenuPosition(double workingAreaWidth, double workingAreaHeight, ClassicMenuControl.ClassicmenuPropertyEventArgs args, FrameworkElement submenuCtl = null)
        {
            Point FactoringPoint = Globals.GetCurrentScalingFactor();
            if (args.SelectedSubmenuControl == null)
            {
                return;
            }
            // The thumb's top-left corner in window coordinates; every position below is an offset
            // from it.
            Point classicMenuLocation = PSClassicMenuControl.ClassicmenuThumb.TranslatePoint(new Point(0, 0), this);

            if (PSClassicMenuControl.IsHorizontal() && args.SelectedSubmenuControl.SubmenuSquareMenuMode != SquareMenuMode.AllFunctionMode)
            {
                ClassicSubMenuLocation.X = classicMenuLocation.X;

                // If the menu's vertical center is in the upper half of the working area, the
                // submenu goes 20 below the scaled grid height. Otherwise it goes above the thumb
                // by its own scaled height plus 20.
                if ((workingAreaHeight / 2) > (classicMenuLocation.Y + (PSClassicMenuControl.ClassicmenurootGrid.ActualHeight / 2)))
                {
                    ClassicSubMenuLocation.Y = PSClassicMenuControl.ClassicmenurootGrid.ActualHeight * FactoringPoint.X + classicMenuLocation.Y + 20;
                }
                else
                {
                    if (submenuCtl != null)
                    {
                        ClassicSubMenuLocation.Y = classicMenuLocation.Y - submenuCtl.ActualHeight * FactoringPoint.X - 20;
                    }
                    else
                    {
                        ClassicSubMenuLocation.Y = PSClassicMenuControl.ClassicmenurootGrid.ActualHeight + classicMenuLocation.Y + 20;
                    }
                }
            }
            else
            {
                // In a vertical layout the submenu goes to the right when the menu's right edge is
                // inside the working width. Example: thumb X 100, grid width 80 and factor 1.5
                // give X = 120 + 100 + 30 = 250.
                if (workingAreaWidth > (classicMenuLocation.X + PSClassicMenuControl.ClassicmenurootGrid.ActualWidth))
                {
                    ClassicSubMenuLocation.X = PSClassicMenuControl.ClassicmenurootGrid.ActualWidth * FactoringPoint.X + classicMenuLocation.X + 20 * FactoringPoint.X;
                }
                else
                {
                    // Placing it to the left needs the submenu's measured width. At width 0 it
                    // falls back to the right-hand position, and the SizeChanged handler above
                    // repositions it once measured.
                    if (submenuCtl != null && submenuCtl.ActualWidth > 0)
                    {
                        ClassicSubMenuLocation.X = classicMenuLocation.X - submenuCtl.ActualWidth * FactoringPoint.X - 20;
                    }
                    else
                    {
                        ClassicSubMenuLocation.X = PSClassicMenuControl.ClassicmenurootGrid.ActualWidth * FactoringPoint.X + classicMenuLocation.X + 20;
                    }
                }
                // In the vertical layout Y follows the event's Position rather than the thumb.
                ClassicSubMenuLocation.Y = args.Position.Y;
            }
        }
        /// <summary>
        /// Looks up the mouse's square menu and unloads every visible submenu except
        /// SelectedCMControl. With no argument, every visible submenu is unloaded.
        /// </summary>
        public void UnloadClassicSubmenu(ISMSubmenuControl SelectedCMControl = null)
        {
            Squaremenu currentSquareMenu = RetrieveSquareMenu(((App)(Application.Current)).MOUSE_ID, new Point(0, 0), DeviceType.Mouse, EventType.MouseDown, null, null);

            if (currentSquareMenu == null)
                return;

            // Iterates over a ToList snapshot, so changes to the dictionary during unloading
            // cannot break the loop.
            currentSquareMenu.subMenuControlList.ToList().ForEach((KeyValuePair<Squaremenu.SubSquareMenu, ISMSubmenuControl> p) =>
            {
                if (p.Value != null && (p.Value != SelectedCMControl) && (p.Value as UserControl).Visibility == Visibility.Visible)
                {
                    p.Value.UnloadSubmenu();
                }

            });
        }
        /// <summary>
        /// Hides the magnifier, then sets its size and scale. SetMagnifierRadius reads both values,
        /// so it gives the right radius only after these two calls.
        /// </summary>
        protected void InitializeMagnifier()
        {
            MagnifierPanel.Visibility = Visibility.Hidden;
            SetMagnifierSize();
            SetMagnifierRatio();
        }

        private void SetMagnifierRatio()
        {
            // Maps the ratio setting 200 to 500 onto a uniform scale of 2 to 5. Any other value
            // falls back to 2.
            switch (App.DefaultSettings.PensoftAppSettings.SheetSettings.MagnifierRatio)
            {
                case 200:
                    magnifierScale.ScaleX = 2;
                    magnifierScale.ScaleY = 2;
                    break;
                case 300:
                    magnifierScale.ScaleX = 3;
                    magnifierScale.ScaleY = 3;
                    break;
                case 400:
                    magnifierScale.ScaleX = 4;
                    magnifierScale.ScaleY = 4;
                    break;
                case 500:
                    magnifierScale.ScaleX = 5;
                    magnifierScale.ScaleY = 5;
                    break;
                default:
                    magnifierScale.ScaleX = 2;
                    magnifierScale.ScaleY = 2;
                    break;
            }
        }

        private void SetMagnifierSize()
        {
            Point FactoringPoint = Globals.GetCurrentScalingFactor();
            // Maps the size name to a square side of 500, 350 or 200, scaled per axis by the DPI
            // factor. An unknown name falls back to the Small size.
            switch (App.DefaultSettings.PensoftAppSettings.SheetSettings.MagnifierSize)
            {
                case "Large":
                    MagnifierRectangle.Width = 500 * FactoringPoint.X;
                    MagnifierRectangle.Height = 500 * FactoringPoint.Y; ;
                    break;
                case "Medium":
                    MagnifierRectangle.Width = 350 * FactoringPoint.X;
                    MagnifierRectangle.Height = 350 * FactoringPoint.Y;
                    break;
                case "Small":
                    MagnifierRectangle.Width = 200 * FactoringPoint.X;
                    MagnifierRectangle.Height = 200 * FactoringPoint.Y;
                    break;
                default:
                    MagnifierRectangle.Width = 200 * FactoringPoint.X;
                    MagnifierRectangle.Height = 200 * FactoringPoint.Y;
                    break;
            }
        }

        private void SetMagnifierRadius()
        {
            // The radius is half the on-screen width divided by the zoom. For example, Large at
            // factor 1 with ratio 300 gives 500 / 2 / 3 ≈ 83.3.
            radius = MagnifierRectangle.Width / 2.0 / (magnifierScale.ScaleX);
        }

        /// <summary>
        /// One-time setup: stylus feedback is turned off, the magnifier and capture delay are set,
        /// folders are created and the context menu is built. Each call also gives the window a new
        /// GUID.
        /// </summary>
        private void CommonInitialization()
        {
            DisableStylusFeedback();
            InitializeMagnifier();
            windowNumber = System.Guid.NewGuid();
            InitializeCaptureDelayValue();
            CreatePensoftFolders();
            contextMenu = new ContextMenuControl();
            // Removing before adding keeps exactly one contextMenu_OnMenuItemSelection
            // subscription on the menu.
            contextMenu.OnMenuItemSelection -= contextMenu_OnMenuItemSelection;
            contextMenu.OnMenuItemSelection += contextMenu_OnMenuItemSelection;
            // The five-argument TimeSpan constructor takes days, hours, minutes, seconds and
            // milliseconds, so CaptureInterval is read as milliseconds.
            CaptureObjectTimeInterval = new TimeSpan(0, 0, 0, 0, App.DefaultSettings.PensoftAppSettings.CaptureInterval);
        }
        protected void InitMaxWhiteBoards()
        {
            // The setting is narrowed to short when stored.
            MaximumNoOfWhiteBoards = (short)(App.DefaultSettings.PensoftAppSettings.MaxWhiteBoards);
            // Only a single whiteboard for M2
            if (Globals.IsMichigan2STB())
            {
                MaximumNoOfWhiteBoards = 1;
            }
        }
        protected void CreatePensoftFolders()
        {
            Globals.CreatePensoftFolder();
        }

        /// <summary>
        /// Sets the default value for the Screen capture delay interval
        /// </summary>
        protected void InitializeCaptureDelayValue()
        {
            // A registry value under HKLM overrides the settings default. A missing or empty value
            // uses ScreenCaptureDelay from the settings. A non-numeric value makes Convert.ToInt32
            // throw, which the catch absorbs, so ScreenCaptureDelayValue keeps its previous value.
            string strScreenCaptureDelayValue = Globals.GetHKLMRegistryValue("Software\\SHARP\\PenSoftwareEx", "CaptureDelay");

            try
            {
                if (String.IsNullOrEmpty(strScreenCaptureDelayValue) == false)
                {
                    ScreenCaptureDelayValue = Convert.ToInt32(strScreenCaptureDelayValue);
                }
                else
                {
                    ScreenCaptureDelayValue = App.DefaultSettings.PensoftAppSettings.ScreenCaptureDelay;
                }

            }
            catch
            {
            }
            return;
        }

    }
}
