/*
 * Sets up a board window when it loads, reacts to minimise and restore, drives zooming from a
 * slider and zoom buttons, detects double taps, and shows either the classic menu or the square
 * menus together with their indicators. Window_Loaded first calls SetClassicOrSquareMenu, then
 * recreates at most one board from backup notes, closes duplicate windows, picks eraser ratios and
 * hooks the window procedure. The menu methods share state kept on the App object: whiteBoardList,
 * transparentBoardList, squareMenuList, IsSquareMenuControlAlreadyCreated and
 * isDefaultIndicatorRemoved. This makes one window's load or menu change reach every open board.
 * SetSquareOrClassicMenuSelectedItem runs DisplayingIndicatorAfterChangingMenuStyle once for each
 * board, and then sets up the per-pen square menus when BigPad2 is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

using Sharp.RenbeTix.ElnoVo.MisaZo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;

using SquareMenu;

namespace PenSoft
{
    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// Sizes objectCanvas and drawingCanvas to the current page's PageSize only once, while
        /// PageSizeSet is false. The flag is set at the end, so later calls only rescale. If the
        /// current page is not valid, the canvases keep their size but the flag is still set and
        /// the undo history is still cleared.
        /// </summary>
        private void AdjustSheetSize()
        {
            GetWorkingArea();
            if (!PageSizeSet)
            {
                if (IsCurrentPageValid(currentPageId))
                {
                    PageData pageData = noteController.GetPageData(currentPageId);
                    objectCanvas.Width = pageData.PageSize.Width;
                    objectCanvas.Height = pageData.PageSize.Height;

                    drawingCanvas.Width = pageData.PageSize.Width;
                    drawingCanvas.Height = pageData.PageSize.Height;
                }
                // this is to avoid the undo of Empty note canvas size
                if (noteController.IsUndoarable())
                {
                    // Clearing only when something is undoable means the sizing above never shows
                    // up as an undo step, whichever branch ran.
                    noteController.ClearUndoHistory();
                }
                PageSizeSet = true;
            }
            // Runs on every call, including those after PageSizeSet is already true, so the visual
            // scale follows later changes to the window.
            multitouchCanvas.RescaleCanvasVisaully();
        }
        /// <summary>
        /// Any mouse press that reaches the window's preview handler closes the sheet list when it
        /// is shown full screen.
        /// </summary>
        private void MainWindow_PrviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            UnloadSheetList();
        }

        private void UnloadSheetList()
        {
            // Unloads only when IsSheetListOpen is false and the thumbnails control reports
            // full-screen mode, so a sheet list that is open and not full screen stays up.
            if (!PSNoteManager.IsSheetListOpen && PSNoteManager.PageThumbnailsControl.IsSheetListFullScreen)
            {
                PSNoteManager.Unload();
            }
        }

        /// <summary>
        /// The slider value is ten times the scale, so a value of 15 gives SetScaleAtCenter(1.5).
        /// Changes are ignored while isMousePressed is true, so dragging the thumb with the left
        /// button held does not rescale on every step.
        /// </summary>
        private void zoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (multitouchCanvas != null)
            {
                if (!isMousePressed)
                {
                    multitouchCanvas.SetScaleAtCenter(e.NewValue / 10);
                }
            }
        }

        /// <summary>
        /// Records whether the left button is down, for zoomSlider_ValueChanged to read. When it is
        /// not down, the slider's current value is applied at once, divided by 10 as in the
        /// value-changed handler.
        /// </summary>
        private void zoomSlider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                isMousePressed = true;
            }
            else if (e.LeftButton == MouseButtonState.Released)
            {
                isMousePressed = false;
            }

            if (!isMousePressed)
            {
                if (objectCanvas != null)
                {
                    multitouchCanvas.SetScaleAtCenter(((Slider)sender).Value / 10);
                }
            }
        }

        /// <summary>
        /// One handler serves both buttons and tells them apart by the Tag text. zoomPercentage
        /// moves in steps of 50 and stays between -50 and 400: zoom in adds only below 400 and zoom
        /// out subtracts only above -50. A Tag with any other text leaves the value unchanged, but
        /// the current scale is still applied again.
        /// </summary>
        private void btnZoomIn_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)sender;
            if (fe.Tag.ToString() == "ZoomIn")
            {
                if (zoomPercentage < 400)
                {
                    zoomPercentage = zoomPercentage + 50;
                }
            }
            else if (fe.Tag.ToString() == "ZoomOut")
            {
                if (zoomPercentage > -50)
                {
                    zoomPercentage = zoomPercentage - 50;
                }
            }

            if (multitouchCanvas != null)
            {
                // zoomPercentage is the zoom above 100 %: 50 gives a scale of 1.5, -50 gives 0.5.
                multitouchCanvas.SetScaleAtCenter(1 + (zoomPercentage / 100));
            }
        }


        #region DoubleTap

        /// <summary>
        /// A tap counts as double only when it is both close to and soon after the previous tap.
        /// Every call stores the position and restarts the stopwatch, so each tap is compared with
        /// the one just before it. For example, three quick taps at the same spot make both the
        /// second and the third taps doubles.
        /// </summary>
        bool IsDoubleTap(TouchEventArgs e)
        {
            // Initialize the return value of this method.
            bool tapIsDouble = false;

            // Get the location that the touch was on.
            Point tapLocation = e.GetTouchPoint(this).Position;

            // Check if this was a double-tap gesture. A double-tap gesture is determined by 
            // location.

            // Find the distance between this tap and the previous tap.
            Vector locationDelta = Point.Subtract(tapLocation, _lastTapLocation);

            // Check if distance was smaller than the double-tap threshold distance.
            if (locationDelta.LengthSquared < 30.0)
            {
                // LengthSquared avoids a square root. A threshold of 30 means a distance under
                // about 5.48 units from the last tap. A tap at (100,100) followed by one at
                // (103,104) gives 9 + 16 = 25, which counts as near.
                tapIsDouble = true;
            }

            // Save the last tap location for the next time this method executes.
            _lastTapLocation = tapLocation;

            // Check if this was a double-tap gesture. A double-tap gesture is determined by 
            // timing. Require that a certain amount of time has passed since the previous 
            // tap.
            TimeSpan elapsedTapTime = _doubleTapStopWatch.Elapsed;
            // The elapsed time is read before the restart, so it measures the gap since the
            // previous tap and not since this one.
            _doubleTapStopWatch.Restart();
            // A zero elapsed time is rejected, so a stopwatch that has not yet run can never make
            // the first tap a double. A tap 0.4 s after a near tap returns true; one 1.2 s after
            // returns false.
            return elapsedTapTime != TimeSpan.Zero && elapsedTapTime < TimeSpan.FromSeconds(1.0) && tapIsDouble;
        }
        #endregion

        /// <summary>
        /// Detaches the minimise handler before Cleanup and then nulls the field.
        /// HandleRestoreWindow and Window_StateChanged treat a null restoreWinHdlr as "no restore
        /// window is shown".
        /// </summary>
        public void CleanupRestoreWindow()
        {
            if (restoreWinHdlr != null)
            {
                restoreWinHdlr.OnMinimizeEvent -= restoreWinHdlr_OnMinimizeEvent;
                restoreWinHdlr.Cleanup();
                restoreWinHdlr = null; // Used to Check if one window is already Minimized
            }
        }

        #region WINDOW LOADED,SIZECHANGED AND STATECHANGED EVENTS
        /// <summary>
        /// Handles minimise in several steps. It zooms out the square menus, tells an open mail
        /// helper window about the new state, and opens or closes the restore window. While the
        /// window is not minimised, it also reapplies the LED pen colours and raises
        /// OnWindowStateChanged.
        /// </summary>
        internal void Window_StateChanged(object sender, EventArgs e)
        {
            if (WindowState == System.Windows.WindowState.Minimized)
            {
                ZoomOutAllSquareMenu();
            }

            if (Globals.IsSharpMailRunning)
            {
                // FindWindow returns 0 when no window has the title. The address book window is
                // preferred, and the mail settings window is looked up only when the address book
                // is not found.
                int hWnd = FindWindow(null, "AddressBookView") == 0 ? FindWindow(null, "MailSettingsView") : FindWindow(null, "AddressBookView");
                // One message number is sent on maximise and another on minimise. A normal restore
                // sends nothing, and nothing is sent when neither helper window exists.
                if (System.Windows.WindowState.Maximized == WindowState && hWnd != 0)
                {
                    SendMessage(hWnd, 300, 0, 0);
                }
                if (WindowState == System.Windows.WindowState.Minimized && hWnd != 0)
                {
                    SendMessage(hWnd, 301, 0, 0);
                }
            }

            // In Tokoroten mode only the App's active window toggles the restore window when
            // minimised. In every other mode any minimised window does. The return skips the LED
            // colour and state-change steps below while minimised.
            if (((App)App.Current).ApplicationMode == App.AppMode.Tokoroten)
            {
                if (WindowState == System.Windows.WindowState.Minimized && this.Equals(((App)Application.Current).ActiveWindow))
                {
                    HandleRestoreWindow();
                    return;
                }
            }
            else if (WindowState == System.Windows.WindowState.Minimized)
            {
                HandleRestoreWindow();
                return;
            }
            // A window that is no longer minimised closes any leftover restore window. Its
            // closePos is kept in posRestoreWindow first, because CleanupRestoreWindow discards
            // the handler.
            if (restoreWinHdlr != null)
            {
                if (System.Windows.WindowState.Minimized != WindowState)
                {
                    posRestoreWindow = restoreWinHdlr.closePos;
                    restoreWinHdlr.CloseWindow();
                    CleanupRestoreWindow();
                }
            }
            // Skipped when minimised. This is reached only for a minimised non-active window in
            // Tokoroten mode, because the other minimised cases returned above.
            if (WindowState != System.Windows.WindowState.Minimized)
            {
                this.setColorsToLEDPen.Invoke();
                this.OnWindowStateChanged(this.WindowState);
            }
        }

        /// <summary>
        /// Toggles the restore window. It opens one when none exists; otherwise it stores the
        /// position, closes it and clears the handler, as the restore branch of Window_StateChanged
        /// does.
        /// </summary>
        private void HandleRestoreWindow()
        {
            if (restoreWinHdlr == null)
            {
                LaunchRestoreWindow();
            }
            else
            {
                posRestoreWindow = restoreWinHdlr.closePos;
                restoreWinHdlr.CloseWindow();
                CleanupRestoreWindow();
            }
        }
        /// <summary>
        /// Re-fits the canvas to the new window size, redraws at the current scale and updates the
        /// restore button in the note manager, in that order.
        /// </summary>
        private void WindowStateChanged()
        {
            ResetCanvasSize();
            multitouchCanvas.RescaleCanvasVisaully();
            PSNoteManager.SetRestoreButtonState();
        }
        /// <summary>
        /// Runs the load-time setup in a set order. The menus are set up first, then the pan
        /// window, the backup boards, the window closing and the eraser ratios, and the message
        /// hook is added last. The window must already have a handle when
        /// RegisterWindowForCustomCommands runs.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A transparent window is always maximised and cannot be resized, so the resize button
            // is disabled and the sheet expansion button is hidden. Other windows show the resize
            // button.
            if (isTransparent)
            {
                WindowState = System.Windows.WindowState.Maximized;
                PSNoteManager.EnableResizeButton(false);
                sheetExpansionBtnCanvas.Visibility = Visibility.Collapsed;
            }
            else
            {
                PSNoteManager.ShowResizeButton();
            }
            SetClassicOrSquareMenu();
            ((App)Application.Current).DefaultSelectedSelectionType = App.DefaultSettings.PensoftAppSettings.SelectType;
            // The saved pan window status is applied in every mode except Tokoroten.
            if (((App)App.Current).ApplicationMode != App.AppMode.Tokoroten)
                ShowOrHidePanwindowStatus(settingsForCurrentWindow.PensoftAppSettings.PANWindowStatus);
            // The position comes from MainTab.currentSettings and not from this window's settings,
            // and it is passed through CheckBounds after it is placed.
            var posPanWindow = MainTab.currentSettings.PensoftAppSettings.PanWindowCtrlPosition;
            panWindowCtrl.SetPanWindowPostion(posPanWindow.X, posPanWindow.Y);
            CheckBounds(panWindowCtrl);
            // A transparent window hides the pan window whatever the saved status says.
            if (IsTransparent)
            {
                panWindowCtrl.Visibility = Visibility.Collapsed;
            }
            // Removing before adding keeps a single subscription if Loaded is raised again for
            // this window; the removal does nothing when the handler was not attached.
            ImportImageNotifier.OnImageAdded -= ImportImageNotifier_OnImageAdded;
            ImportImageNotifier.OnImageAdded += ImportImageNotifier_OnImageAdded;
            // Auto resize is off only when the setting is exactly "FullScreen"; any other text,
            // including null, turns it on.
            var isAutoResize = settingsForCurrentWindow.PensoftAppSettings.WhiteBoardSize == "FullScreen" ? false : true;
            //Create White Board or Transparent Window If there is any backup file
            #region Create White Boards
            if (((App)Application.Current).BackUpNotes.Count > 0 && ((App)Application.Current).isBackUpFile)
            {
                // Only the first backup note whose page data is found and whose background is
                // white or transparent is acted on, because both branches break. Notes with no
                // page data or another background are skipped, so at most one board is created
                // here.
                foreach (NoteId noteid in ((App)(Application.Current)).BackUpNotes)
                {
                    PageData pageData = noteController.GetDefaultPageData(noteid);
                    if (pageData != null)
                    {
                        if (pageData.Background.BackgroundType == BackgroundTypes.White)
                        {
                            // Under the limit, a white board is created directly. At the limit,
                            // other windows not flagged createNewWindow are closed one at a time,
                            // and the count is checked after each close. The board is created once
                            // the count drops below MaximumNoOfWhiteBoards. If no window can be
                            // closed, no board is created.
                            if (((App)Application.Current).whiteBoardList.Count < MaximumNoOfWhiteBoards)
                            {
                                CreateWhiteBoard(false, string.Empty, Sharp.RenbeTix.SHPenData.Types.FileTypes.Unknown, Sharp.RenbeTix.SHPenData.Types.OpenTypes.None, isAutoResize, false);
                            }
                            else
                            {
                                foreach (MainWindow mainwindow_1 in ((App)Application.Current).whiteBoardList.Values)
                                {
                                    if (mainwindow_1 != this && !mainwindow_1.createNewWindow)
                                    {
                                        mainwindow_1.Close();
                                        if (((App)Application.Current).whiteBoardList.Count < MaximumNoOfWhiteBoards)
                                        {
                                            CreateWhiteBoard(false, string.Empty, Sharp.RenbeTix.SHPenData.Types.FileTypes.Unknown, Sharp.RenbeTix.SHPenData.Types.OpenTypes.None, isAutoResize, false);
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        }
                        else if (pageData.Background.BackgroundType == BackgroundTypes.Transparent)
                        {
                            // The first argument is true here and false for the white board, so
                            // transparent boards from backup are created with that option set.
                            CreateTransparentBoard(true, string.Empty, Sharp.RenbeTix.SHPenData.Types.FileTypes.Unknown, Sharp.RenbeTix.SHPenData.Types.OpenTypes.None, false);
                            break;
                        }
                    }
                }
            }
            #endregion
            // The ConvolController mode is taken only when localSquareMenu exists. The other two
            // modes reach the body without that test. The selection transform uses the square
            // menu's device id before the pan image is refreshed.
            if (primarySquareMenuMode == SquareMenuMode.ObjectSelection || primarySquareMenuMode == SquareMenuMode.Annotation
                || (primarySquareMenuMode == SquareMenuMode.ConvolController && localSquareMenu != null))
            {
                TransformSelectedObject(null, localSquareMenu.squareMenuControl.DeviceId);
                UpdatePanImage();
                // With the square menu style, the default indicator shows the Select submenu's
                // icon. With any other style, the classic menu switches to its list view and
                // selects its Select submenu.
                if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.SquareMenu)
                {
                    if (defaultIndicator != null && localSquareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Select] != null)
                        defaultIndicator.ChangeIndicatorImage(localSquareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Select].IconImage);
                }
                else
                {
                    PSClassicMenuControl.ChangeListView();
                    PSClassicMenuControl.setSelectSubMenu();
                }
                SetSquareMenuIndicatorSettings(localSquareMenu);
            }
            // Every open MainWindow of the application is counted. When this window is
            // transparent, other transparent windows are closed unless they are flagged
            // createNewWindow, so the new transparent window replaces older ones.
            var mainWindowList = ((App)(Application.Current)).Windows.OfType<MainWindow>();
            if (mainWindowList.Count() > 1)
            {
                if (IsTransparent)
                {
                    foreach (var mainWindow in mainWindowList)
                    {
                        if (mainWindow != this && mainWindow.IsTransparent && !mainWindow.createNewWindow)
                        {
                            mainWindow.Close();
                        }
                    }
                }
            }
            // On Michigan2STB the same rule applies to non-transparent windows. Count() enumerates
            // the application's windows again, after the closes above.
            if (Globals.IsMichigan2STB())
            {
                if (mainWindowList.Count() > 1)
                {
                    if (!IsTransparent)
                    {
                        foreach (var mainWindow in mainWindowList)
                        {
                            if (mainWindow != this && !mainWindow.IsTransparent && !mainWindow.createNewWindow)
                            {
                                mainWindow.Close();
                            }
                        }
                    }
                }
            }

            // mreExternalApp is also set at the end of SetClassicOrSquareMenu, which runs earlier
            // in this handler. Here it is set a second time, after the backup boards are created
            // and the duplicate windows are closed.
            mreExternalApp.Set();

            // The first connected device in the order BigPad2, BigPad1, area-eraser touch panel
            // decides the eraser ratios. A saved ratio is used only when it is above zero;
            // otherwise the fixed default applies, for example 1.4 by 0.7 for BigPad1. With none
            // of these connected, the ratios keep their current values.
            if (App.IsBigPad2Connected)
            {
                EraserSizeRatioX = App.DefaultSettings.PensoftAppSettings.EraserSizeRatioX > 0 ? App.DefaultSettings.PensoftAppSettings.EraserSizeRatioX : 0.7;
                EraserSizeRatioY = App.DefaultSettings.PensoftAppSettings.EraserSizeRatioY > 0 ? App.DefaultSettings.PensoftAppSettings.EraserSizeRatioY : 0.7;
            }
            else if (App.IsBigPad1Connected)
            {
                EraserSizeRatioX = App.DefaultSettings.PensoftAppSettings.EraserSizeRatioBigPad1X > 0 ? App.DefaultSettings.PensoftAppSettings.EraserSizeRatioBigPad1X : 1.4;
                EraserSizeRatioY = App.DefaultSettings.PensoftAppSettings.EraserSizeRatioBigPad1Y > 0 ? App.DefaultSettings.PensoftAppSettings.EraserSizeRatioBigPad1Y : 0.7;
            }
            else if (App.IsAreaEraserTouchPanelConnected)
            {
                EraserSizeRatioX = App.DefaultSettings.PensoftAppSettings.AreaEraserSizeRatioX > 0 ? App.DefaultSettings.PensoftAppSettings.AreaEraserSizeRatioX : App.AreaEraserRatioX;
                EraserSizeRatioY = App.DefaultSettings.PensoftAppSettings.AreaEraserSizeRatioY > 0 ? App.DefaultSettings.PensoftAppSettings.AreaEraserSizeRatioY : App.AreaEraserRatioY;
            }
            // The threshold is set on every load, whatever device is connected, with
            // App.AreaEraserThresh used when the saved value is zero or negative.
            EraserSizeThresh = App.DefaultSettings.PensoftAppSettings.AreaEraserSizeThresh > 0 ? App.DefaultSettings.PensoftAppSettings.AreaEraserSizeThresh : App.AreaEraserThresh;
            // The timer is started only for transparent windows and only when it is not already
            // running, so a second load does not restart it.
            ActivateWindow();
            if (IsTransparent && dtimer != null)
            {
                if (!dtimer.IsEnabled)
                {
                    dtimer.Start();
                }
            }
            //Attach to WndProc Handler for Custom Windows Message Handling
            RegisterWindowForCustomCommands();
            // Runs last, after the message hook is in place.
            CheckForBackGroundImage();
        }
        /// <summary>
        /// The handle exists here because this is called from Loaded. Each call adds
        /// HwndSourceHookHandler to the window's message chain, and that handler receives every
        /// message sent to this window.
        /// </summary>
        private void RegisterWindowForCustomCommands()
        {
            IntPtr handle = new WindowInteropHelper(this).Handle;
            HwndSource source = HwndSource.FromHwnd(handle);
            source.AddHook(HwndSourceHookHandler);
        }
        /// <summary>
        /// Does all of its work only when the current page is valid, except for the
        /// mreExternalApp.Set at the end, which runs in every case. Note manager visibility is
        /// chosen first, then the menus are created and shown, and then the default indicators are
        /// placed.
        /// </summary>
        private void SetClassicOrSquareMenu()
        {
            if (IsCurrentPageValid(currentPageId))
            {
                if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.SquareMenu)
                {
                    // With the square menu, the note manager is hidden only when it is not pinned
                    // and the square menu is not zoomed out; in every other case it is shown.
                    if (!(App.DefaultSettings.PensoftAppSettings.IsPinned) && (CheckSquaremenuState() != SquareMenuMainControl.SquaremenuState.ZoomedOut))
                    {
                        PSNoteManager.HideNoteManager();
                    }
                    else
                    {
                        PSNoteManager.ShowNoteManager();
                    }
                }
                else if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
                {
                    // The classic menu needs stylus input, so the stylus is engaged when the
                    // dynamic renderer is off.
                    if (!inputdynamicRenderer.Enabled)
                    {
                        EngaugeStylus();
                    }
                    if ((App.DefaultSettings.PensoftAppSettings.IsPinned))
                    {
                        PSNoteManager.ShowNoteManager();
                    }
                    else if (PSClassicMenuControl.ClassicmenurootGrid.Visibility == Visibility.Visible)
                    {
                        PSNoteManager.HideNoteManager();
                        // This tests the stored MenuStyle itself rather than getMenuStyle(true),
                        // so the classic menu stays visible when the stored style is FloatingMenu.
                        if (App.DefaultSettings.PensoftAppSettings.MenuStyle != MenuStyle.FloatingMenu)
                        {
                            PSClassicMenuControl.HideClassicMenu();
                        }
                    }
                }

                // The classic style still creates a local square menu, 350 units above the bottom
                // of the window. When the BigPad2 pen is on and the App has not created the
                // per-pen menus yet, four more are created offscreen at (-200,-200). After that,
                // every square menu is collapsed so that only the classic menu shows.
                if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
                {
                    CreateSquareMenuControlLocal(new Point(200, (this.ActualHeight) - 350));
                    if (MainTab.currentSettings.PensoftAppSettings.IsBigPad2PenOn && !((App)Application.Current).IsSquareMenuControlAlreadyCreated)
                    {
                        CreateSquareMenuControl(new Point(-200, -200), StylusDeviceId.BigPad2_01.DeviceId(), DeviceType.BigPad2Type);
                        CreateSquareMenuControl(new Point(-200, -200), StylusDeviceId.BigPad2_02.DeviceId(), DeviceType.BigPad2Type);
                        CreateSquareMenuControl(new Point(-200, -200), StylusDeviceId.BigPad2_03.DeviceId(), DeviceType.BigPad2Type);
                        CreateSquareMenuControl(new Point(-200, -200), StylusDeviceId.BigPad2_04.DeviceId(), DeviceType.BigPad2Type);
                    }
                    localSquareMenu.squareMenuControl.Visibility = Visibility.Collapsed;
                    foreach (KeyValuePair<int, Squaremenu> squaremenucontrol in ((App)Application.Current).squareMenuList)
                    {
                        squaremenucontrol.Value.squareMenuControl.Visibility = Visibility.Collapsed;
                    }
                    // On Michigan2STB a transparent window hides the classic menu and sheet
                    // navigation. Everywhere else the classic menu is shown.
                    if (Globals.IsMichigan2STB())
                    {
                        if (IsTransparent)
                        {
                            PSClassicMenuControl.Visibility = Visibility.Collapsed;
                            sheetNavigationControl.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            PSClassicMenuControl.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        PSClassicMenuControl.Visibility = Visibility.Visible;
                    }
                    ClassicMenuNavigationButton.SetVisibility();
                    // Only this branch sets IsClassicMenuMode; the square branch below leaves it
                    // unchanged.
                    IsClassicMenuMode = true;
                }
                else
                {
                    if (App.DefaultSettings.PensoftAppSettings.LoadSquareMenuOnStartUp)
                    {
                        // The default position is 200 across and 350 above the bottom of the
                        // primary screen's working area, scaled. For example, a height of 1040 at
                        // a factor of 1.5 gives (200, 1210). The saved position is used only when
                        // it equals this default, on the first board, in Normal mode, with no
                        // BigPad pen and a non-transparent window.
                        var defaultPosition = new Point(200, System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height * (Globals.GetCurrentScalingFactor().X) - 350);
                        var windowSize = GetWorkingArea();
                        if (!((App)Application.Current).IsSquareMenuControlAlreadyCreated && !App.DefaultSettings.PensoftAppSettings.IsBigPad1PenOn && !App.DefaultSettings.PensoftAppSettings.IsBigPad2PenOn && !IsTransparent
                       && ((App)Application.Current).whiteBoardList.Count == 1 && ((App)Application.Current).ApplicationMode == App.AppMode.Normal
                       && (App.DefaultSettings.PensoftAppSettings.SquareMenuPosition).Equals(defaultPosition))
                        {
                            CreateSquareMenuControlLocal(new Point(App.DefaultSettings.PensoftAppSettings.SquareMenuPosition.X, App.DefaultSettings.PensoftAppSettings.SquareMenuPosition.Y));
                        }
                        else
                        {
                            // Otherwise a transparent window places the menu 350 units above the
                            // bottom of the working area, and a window without an active pen
                            // places it 350 above its own bottom. An active-pen window creates the
                            // menu offscreen only if it has none yet.
                            if (IsTransparent)
                                CreateSquareMenuControlLocal(new Point(200, (windowSize.Height) - 350));
                            else if (App.DefaultSettings.PensoftAppSettings.ActivePenMode == UseActivePen.DonotUseActivePen)
                                CreateSquareMenuControlLocal(new Point(200, (this.ActualHeight) - 350));
                            else if (localSquareMenu == null)
                                CreateSquareMenuControlLocal(new Point(-200, -200));
                        }
                        // In this branch the four per-pen menus are created whenever the App has
                        // not created them yet, without the BigPad2 pen check used in the classic
                        // branch.
                        if (!((App)Application.Current).IsSquareMenuControlAlreadyCreated)
                        {
                            CreateSquareMenuControl(new Point(-200, -200), StylusDeviceId.BigPad2_01.DeviceId(), DeviceType.BigPad2Type);
                            CreateSquareMenuControl(new Point(-200, -200), StylusDeviceId.BigPad2_02.DeviceId(), DeviceType.BigPad2Type);
                            CreateSquareMenuControl(new Point(-200, -200), StylusDeviceId.BigPad2_03.DeviceId(), DeviceType.BigPad2Type);
                            CreateSquareMenuControl(new Point(-200, -200), StylusDeviceId.BigPad2_04.DeviceId(), DeviceType.BigPad2Type);
                        }
                    }
                    // On Michigan2STB a transparent window hides the local menu. Otherwise the
                    // local menu is shown only when no active pen is used. With an active pen its
                    // visibility is left as it was.
                    if (Globals.IsMichigan2STB())
                    {
                        if (IsTransparent)
                        {
                            localSquareMenu.squareMenuControl.Visibility = Visibility.Collapsed;
                        }
                        else if (App.DefaultSettings.PensoftAppSettings.ActivePenMode == UseActivePen.DonotUseActivePen)
                        {
                            localSquareMenu.squareMenuControl.Visibility = Visibility.Visible;
                        }
                    }
                    else if (App.DefaultSettings.PensoftAppSettings.ActivePenMode == UseActivePen.DonotUseActivePen)
                    {
                        localSquareMenu.squareMenuControl.Visibility = Visibility.Visible;
                    }
                    // Every per-pen menu except the finger one is shown, or hidden in a
                    // Michigan2STB transparent window. Its pen id label follows whether the
                    // BigPad2 pen is on.
                    foreach (KeyValuePair<int, Squaremenu> squaremenucontrol in ((App)Application.Current).squareMenuList)
                    {
                        if (squaremenucontrol.Key != (int)StylusDeviceId.FINGER)
                        {
                            if (Globals.IsMichigan2STB())
                            {
                                if (IsTransparent)
                                {
                                    squaremenucontrol.Value.squareMenuControl.Visibility = Visibility.Collapsed;
                                }
                                else
                                {
                                    squaremenucontrol.Value.squareMenuControl.Visibility = Visibility.Visible;
                                }
                            }
                            else
                            {
                                squaremenucontrol.Value.squareMenuControl.Visibility = Visibility.Visible;
                            }
                            squaremenucontrol.Value.squareMenuControl.PenIdVisibility(IsBigPad2PenOn);
                        }
                    }
                    PSClassicMenuControl.Visibility = Visibility.Collapsed;
                    ClassicMenuNavigationButton.SetVisibility();
                }
                // Default indicators are handled only when no active pen is used and a BigPad2,
                // digitizer or BigPad1 source is present. IsSquareMenuControlAlreadyCreated
                // becomes true only inside this block. Otherwise it keeps its value, and the
                // per-pen creation above runs again on the next call.
                if (MainTab.currentSettings.PensoftAppSettings.ActivePenMode == UseActivePen.DonotUseActivePen)
                {
                    if (IsBigPad2PenOn || ((App)Application.Current).isDigitizerMode || IsBigPad1PenOn)
                    {
                        if (((App)Application.Current).squareMenuList.ContainsKey((int)StylusDeviceId.BigPad2_01) || ((App)Application.Current).isDigitizerMode || IsBigPad1PenOn)
                        {
                            // A Michigan2STB transparent window attaches an indicator to itself
                            // only and keeps it hidden. Other windows set the indicators of every
                            // board: visible for the square menu with a drawing canvas, collapsed
                            // otherwise.
                            if (Globals.IsMichigan2STB() && isTransparent)
                            {
                                if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.SquareMenu && drawingCanvas != null)
                                {
                                    AddDefaultIndicatorToUICanvas(this);
                                    defaultIndicator.Visibility = Visibility.Hidden;
                                }
                            }
                            else
                            {
                                if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.SquareMenu && drawingCanvas != null)
                                {
                                    SetDefaultIndicatorsVisibility(Visibility.Visible);
                                }
                                else
                                {
                                    SetDefaultIndicatorsVisibility(Visibility.Collapsed);
                                }
                            }
                        }
                        ((App)Application.Current).IsSquareMenuControlAlreadyCreated = true;
                    }
                }
            }
            mreExternalApp.Set();
        }

        /// <summary>
        /// Does nothing once the App marks the default indicator as removed. Otherwise it makes
        /// sure each white board and transparent board has an attached indicator, then gives all of
        /// them the same visibility.
        /// </summary>
        private void SetDefaultIndicatorsVisibility(Visibility visibilityValue)
        {
            if (((App)Application.Current).isDefaultIndicatorRemoved)
                return;
            foreach (var mainwindow_1 in ((App)Application.Current).whiteBoardList.Values)
            {
                AddDefaultIndicatorToUICanvas(mainwindow_1);
                mainwindow_1.defaultIndicator.Visibility = visibilityValue;
            }
            foreach (var mainwindow_1 in ((App)Application.Current).transparentBoardList.Values)
            {
                AddDefaultIndicatorToUICanvas(mainwindow_1);
                mainwindow_1.defaultIndicator.Visibility = visibilityValue;
            }
        }

        /// <summary>
        /// Creates the indicator lazily and only once per window. It is placed at the saved square
        /// menu position when positions are saved, otherwise at (0,0). The Contains check keeps
        /// repeated calls from adding it to the UI canvas twice.
        /// </summary>
        private void AddDefaultIndicatorToUICanvas(MainWindow window)
        {
            if (window.defaultIndicator == null)
            {
                if (App.DefaultSettings.PensoftAppSettings.SaveSquareMenuPosition)
                {
                    window.defaultIndicator = new DefaultIndicator(window.drawingCanvas, App.DefaultSettings.PensoftAppSettings.SquareMenuPosition, window);
                }
                else
                {
                    window.defaultIndicator = new DefaultIndicator(window.drawingCanvas, new Point { X = 0, Y = 0 }, window);
                }
            }
            if (!window.UICanvas.Children.Contains(window.defaultIndicator))
            {
                window.UICanvas.Children.Add(window.defaultIndicator);
            }
        }

        /// <summary>
        /// Reapplies the selected pen and indicator after the menu style changes, for every white
        /// board and then every transparent board. penSubmenuControl and index are passed by
        /// reference, so each board overwrites them. After the loops they hold the values from the
        /// last board processed.
        /// </summary>
        private void SetSquareOrClassicMenuSelectedItem(MenuStyle menuStyle)
        {
            var penSubmenuControl = this.CreateSubmenuControl(this.localSquareMenu, Squaremenu.SubSquareMenu.Pen1) as PenSubmenuControl;
            int index = 0;
            if (this.settings != null)
            {
                // index starts at 0 and becomes the position of the first Pen2 or Pen3 entry, or
                // -1 when there is none. It stays 0 when there are no settings.
                index = this.settings.dynamicSettingsList.FindIndex(p => p == Squaremenu.SubSquareMenu.Pen2 || p == Squaremenu.SubSquareMenu.Pen3);
            }
            foreach (var mainwindow_1 in ((App)Application.Current).whiteBoardList.Values)
            {
                DisplayingIndicatorAfterChangingMenuStyle(menuStyle, ref penSubmenuControl, ref index, mainwindow_1);
                // The test and the assignment use this window's drawingCanvas and localSquareMenu,
                // not the board in the loop. With several boards, this window's local menu ends up
                // with the attributes cloned from the last board processed.
                if (drawingCanvas.GetIsFingerOrOther() || ((App)Application.Current).isDigitizerMode)
                {
                    localSquareMenu.squaremenuProperties.PenAttributes = (PenSubmenuControlAttributes)penSubmenuControl.CurrentPenAttributes.Clone();
                    SetSquareMenuIndicatorSettings(localSquareMenu);
                }
            }
            foreach (var mainwindow_1 in ((App)Application.Current).transparentBoardList.Values)
            {
                DisplayingIndicatorAfterChangingMenuStyle(menuStyle, ref penSubmenuControl, ref index, mainwindow_1);
                if (drawingCanvas.GetIsFingerOrOther() || ((App)Application.Current).isDigitizerMode)
                {
                    localSquareMenu.squaremenuProperties.PenAttributes = (PenSubmenuControlAttributes)penSubmenuControl.CurrentPenAttributes.Clone();
                    SetSquareMenuIndicatorSettings(localSquareMenu);
                }
            }
            // Special Case if BigPad2 is on
            if (IsBigPad2PenOn && menuStyle == MenuStyle.SquareMenu)
            {
                SetSquareMenuIndicatorSettings(localSquareMenu);
                foreach (var squaremenucontrol in ((App)Application.Current).squareMenuList)
                {
                    if (squaremenucontrol.Key != (int)StylusDeviceId.FINGER)
                    {
                        penSubmenuControl = this.CreateSubmenuControl(squaremenucontrol.Value, Squaremenu.SubSquareMenu.Pen1) as PenSubmenuControl;
                        if (settings != null)
                        {
                            // When Pen1 is not among the dynamic settings, the first Pen2 or Pen3
                            // entry is used instead; if neither is present, index is -1 and Pen1
                            // is kept.
                            if (!(settings.dynamicSettingsList.Contains(Squaremenu.SubSquareMenu.Pen1)))
                            {
                                index = settings.dynamicSettingsList.FindIndex(p => p == Squaremenu.SubSquareMenu.Pen2 || p == Squaremenu.SubSquareMenu.Pen3);
                                if (index >= 0)
                                    penSubmenuControl = this.CreateSubmenuControl(squaremenucontrol.Value, settings.dynamicSettingsList[index]) as PenSubmenuControl;
                            }
                        }
                        // The six pen attributes are copied one by one into the menu's existing
                        // PenAttributes, whereas the finger path above clones the whole attributes
                        // object.
                        squaremenucontrol.Value.squaremenuProperties.PenAttributes.PenColor = penSubmenuControl.CurrentPenAttributes.PenColor;
                        squaremenucontrol.Value.squaremenuProperties.PenAttributes.PenThickness = penSubmenuControl.CurrentPenAttributes.PenThickness;
                        squaremenucontrol.Value.squaremenuProperties.PenAttributes.IgnorePressure = penSubmenuControl.CurrentPenAttributes.IgnorePressure;
                        squaremenucontrol.Value.squaremenuProperties.PenAttributes.PenType = penSubmenuControl.CurrentPenAttributes.PenType;
                        squaremenucontrol.Value.squaremenuProperties.PenAttributes.IsPenTranslucent = penSubmenuControl.CurrentPenAttributes.IsPenTranslucent;
                        squaremenucontrol.Value.squaremenuProperties.PenAttributes.IsPenSmoothing = penSubmenuControl.CurrentPenAttributes.IsPenSmoothing;
                        squaremenucontrol.Value.squareMenuControl.SelectedPenSubmenuControl = penSubmenuControl;
                        squaremenucontrol.Value.squareMenuControl.previousSelectedSubmenu = penSubmenuControl;
                        // Every per-pen menu is switched with the BigPad2_01 device id, whichever
                        // pen key it is stored under.
                        squaremenucontrol.Value.squareMenuControl.SetSquareMenuCurrentMode(SquareMenuMode.PointSelect, (int)StylusDeviceId.BigPad2_01, false, null);
                        squaremenucontrol.Value.squareMenuControl.Visibility = Visibility.Visible;
                        SetSquareMenuIndicatorSettings(squaremenucontrol.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Updates one board after a style change and hands back, through the ref arguments, the
        /// pen submenu and the Pen2/Pen3 index it used. Classic and floating styles collapse the
        /// square menu. The square style shows it, through the digitizer rules when a digitizer or
        /// BigPad1 is in use. When BigPad2 is on, nothing is shown here and the caller's special
        /// case handles it.
        /// </summary>
        private void DisplayingIndicatorAfterChangingMenuStyle(MenuStyle menuStyle, ref PenSubmenuControl penSubmenuControl, ref int index, MainWindow mainWindow)
        {
            if (menuStyle == MenuStyle.ClassicMenu || menuStyle == MenuStyle.FloatingMenu)
            {
                mainWindow.PSClassicMenuControl.SetDefaultClassicMenuIcon();
                mainWindow.localSquareMenu.squareMenuControl.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (((App)Application.Current).isDigitizerMode || IsBigPad1PenOn)
                {
                    if (menuStyle == MenuStyle.SquareMenu)
                    {
                        HandleIndicatorDisplayinDigitizerMode(mainWindow);
                    }
                }
                else if (!IsBigPad2PenOn && menuStyle == MenuStyle.SquareMenu)
                {
                    SetLocalSquareMenuVisibilityAfterMenuChange(mainWindow);
                }
            }
            // for Classic Menu
            if (menuStyle == MenuStyle.SquareMenu)
            {
                mainWindow.PSClassicMenuControl.Visibility = Visibility.Collapsed;
            }
            // The board's updated dynamic settings are taken from its settings only when they are
            // missing or empty. After that, index becomes the first Pen2 or Pen3 entry, or -1 when
            // there is none.
            if (mainWindow.updatedDynamicSettings == null || mainWindow.updatedDynamicSettings.Count == 0)
            {
                if (mainWindow.settings != null)
                {
                    mainWindow.updatedDynamicSettings = mainWindow.settings.dynamicSettingsList;
                }
            }
            if (mainWindow.updatedDynamicSettings != null)
            {
                index = mainWindow.updatedDynamicSettings.FindIndex(p => p == Squaremenu.SubSquareMenu.Pen2 || p == Squaremenu.SubSquareMenu.Pen3);
            }
            // A fresh Pen1 submenu is created for the board and then replaced by whatever
            // SetPenAttributes returns for this style and index.
            penSubmenuControl = mainWindow.CreateSubmenuControl(mainWindow.localSquareMenu, Squaremenu.SubSquareMenu.Pen1) as PenSubmenuControl;
            penSubmenuControl = mainWindow.SetPenAttributes(menuStyle, penSubmenuControl, index, mainWindow);
            // A visible magnifier is closed as part of every style change.
            if (mainWindow.MagnifierPanel.Visibility == Visibility.Visible)
            {
                mainWindow.SetMagnifierVisibility(false);
            }
        }

        /// <summary>
        /// A digitizer pen or BigPad1 drawing state, read from this window and not the board,
        /// always shows the square menu. Otherwise a board that already shows its default indicator
        /// keeps the square menu collapsed, and a board without an indicator shows it.
        /// </summary>
        private void HandleIndicatorDisplayinDigitizerMode(MainWindow mainWindow)
        {
            if (drawingCanvas.IsDigitizerPen || InputRenderer.IsBigPad1PenDrawing == 1)
            {
                SetLocalSquareMenuVisibilityAfterMenuChange(mainWindow);
                return;
            }
            if (mainWindow.UICanvas.Children.Contains(mainWindow.defaultIndicator))
            {
                mainWindow.localSquareMenu.squareMenuControl.Visibility = Visibility.Collapsed;
                return;
            }
            SetLocalSquareMenuVisibilityAfterMenuChange(mainWindow);
        }

        /// <summary>
        /// Attaches the board's square menu to its UI canvas once. In Tokoroten mode this happens
        /// only for the App's active window. Visibility is set to Visible in every case, even when
        /// the control was not attached.
        /// </summary>
        private static void SetLocalSquareMenuVisibilityAfterMenuChange(MainWindow mainWindow)
        {
            if (!mainWindow.UICanvas.Children.Contains(mainWindow.localSquareMenu.squareMenuControl))
            {
                if (App.AppMode.Tokoroten == ((App)Application.Current).ApplicationMode)
                {
                    if (mainWindow == ((App)Application.Current).ActiveWindow)
                        mainWindow.UICanvas.Children.Add(mainWindow.localSquareMenu.squareMenuControl);
                }
                else
                {
                    mainWindow.UICanvas.Children.Add(mainWindow.localSquareMenu.squareMenuControl);
                }
            }
            mainWindow.localSquareMenu.squareMenuControl.Visibility = System.Windows.Visibility.Visible;
        }
        #endregion
    }
}
