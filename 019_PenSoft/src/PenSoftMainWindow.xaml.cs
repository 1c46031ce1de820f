/*
 * Handles the main board window's shutdown, resizing, menu and pointer events. On close,
 * Window_Closing either cancels the close (to show the save prompt, or when a replacement board
 * can't be made) or takes this window out of the app's whiteboard list, writes its layout and pen
 * state into App.DefaultSettings, and hands off to Cleanup. StopAllPenStrokes and StopAllPenTimers
 * settle strokes still held by output controls; closing and the context menu call them before
 * anything reads or changes the canvas. The app-wide whiteBoardList and squareMenuList, plus
 * App.DefaultSettings and MainTab.currentSettings, are shared with other windows, so changes made
 * here affect every board.
 */
using PenSoft.StickyNotes.View;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using Sharp.RenbeTix.SHPenData.Types;
using GallaVan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using SDKApp = Sharp.RenbeTix.ElnoVo.MisaZo;

namespace PenSoft
{
    public partial class MainWindow
    {
        #region Event Handlers
        /// <summary>
        /// Each close attempt ends in one of three ways: an abrupt close that only shuts the
        /// external message receiver, a cancelled close (save prompt shown, replacement window
        /// failed, or save prompt still visible), or a full close that persists settings, runs
        /// Cleanup and unhooks events.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            LibProgressWindow.LibProgressWindow.HideProgressWindow(false);
            // A window whose drawingCanvas was never created is handled as an abrupt close, so the
            // save prompt, settings persistence and Cleanup are all skipped.
            if (null == drawingCanvas)
            {
                AbruptlyClosed = true;
            }

            if (AbruptlyClosed)
            {
                if (null != ExternalAppMsgReceiverWindow && ExternalAppMsgReceiverWindow.IsLoaded)
                {
                    UnRegisterExternalAppCmdMsgReceiver();
                    ExternalAppMsgReceiverWindow.Close();
                }
                return;
            }

            // Counted before this window is removed from whiteBoardList, so a value of 1 means
            // this is the last open board; the settings block below uses that to save app-wide pen
            // and menu state.
            int boardCount = ((App)System.Windows.Application.Current).whiteBoardList.Count + ((App)System.Windows.Application.Current).transparentBoardList.Count;
            MainWindow newCreatedWindow = null;

            // With the force-close flag set, strokes aren't stopped, no save prompt appears, the
            // window stays in whiteBoardList and no replacement board is created; only settings
            // persistence and Cleanup run.
            if (!IsForceCloseBoardFlag)
            {
                // Strokes are settled before the edit check below, so work still held in the
                // output controls reaches the canvas first.
                if (!IsBigPad2PenOn)
                {
                    #region StopAllPenStrokes
                    StopAllPenStrokes(true);
                    #endregion //StopAllPenStrokes
                }
                else
                {
                    #region StopAllPenTimers
                    StopAllPenTimers(true);
                    #endregion //StopAllPenTimers
                }
                #region SavePage
                // The prompt path runs only when CheckIsEmptyPage returns at least one entry and
                // the note controller reports edits; open sheet lists and menus are closed first
                // so the save prompt isn't covered.
                if (CheckIsEmptyPage().Count > 0 && noteController.IsEdited())
                {
                    ActivateWindow();
                    if (PSNoteManager.PageThumbnailsControl.IsSheetListFullScreen || PSNoteManager.IsSheetListOpen)
                    {
                        PSNoteManager.Unload();
                    }

                    #region CloseMenu
                    Squaremenu squaremenu = RetrieveSquareMenu(((App)System.Windows.Application.Current).MOUSE_ID);
                    if (null != squaremenu)
                    {
                        squaremenu.squareMenuControl.ZoomOut();
                        ZoomOutSubMenu();
                    }
                    if (isContextMenuSelected)
                    {
                        RemovedObjectsFromCanvas(true);
                    }
                    
                    #endregion //CloseMenu

                    // When saving is not set to be discarded without asking, the save/exit prompt
                    // is shown and the close is cancelled. The lambda watches for the prompt going
                    // from visible to hidden, detaches itself and raises a click on its Cancel
                    // button.
                    if (!((App)System.Windows.Application.Current).CustomSettingsData.ConfirmToSaveDiscarded)
                    {
                        Globals.StopSharpMail();
                        SaveExitControl.Visibility = System.Windows.Visibility.Visible;
                        // The stored delegate is detached before the field is replaced, and the
                        // new one is removed again before it is added. This keeps at most one
                        // handler attached even when Closing runs several times.
                        SaveExitControl.IsVisibleChanged -= SaveExitVisibilityEvent;
                        SaveExitVisibilityEvent = ((object sender1, System.Windows.DependencyPropertyChangedEventArgs eventArgs) =>
                        {
                            if (((bool)eventArgs.OldValue) && !(bool)eventArgs.NewValue)
                            {
                                SaveExitControl.IsVisibleChanged -= SaveExitVisibilityEvent;
                                SaveExitControl.btnCancel.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                            }
                        });
                        SaveExitControl.IsVisibleChanged -= SaveExitVisibilityEvent;
                        SaveExitControl.IsVisibleChanged += SaveExitVisibilityEvent;
                        // An open settings panel is collapsed, after
                        // DisableDrawingCanvasOperation(false), while the prompt is up.
                        if(null != penSoftSettings && System.Windows.Visibility.Visible == penSoftSettings.Visibility)
                        {
                            DisableDrawingCanvasOperation(false);
                            penSoftSettings.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        e.Cancel = true;
                        return;
                    }
                }
                #endregion //SavePage

                #region RemoveWhiteboard
                ((App)(System.Windows.Application.Current)).whiteBoardList.ToList().ForEach(p =>
                {
                    // whiteBoardList is keyed by consecutive ints. After this window's entry is
                    // removed, the remaining boards are re-keyed from 0 in the order Values
                    // returns. For example, {0:A, 1:this, 2:C} becomes {0:A, 1:C}. The loop walks
                    // a ToList copy, so changing the list inside it doesn't disturb the
                    // enumeration.
                    if (p.Value == this)
                    {
                        ((App)(System.Windows.Application.Current)).whiteBoardList.Remove(p);
                        var whiteBoards = ((App)(System.Windows.Application.Current)).whiteBoardList.Values.ToList();
                        ((App)(System.Windows.Application.Current)).whiteBoardList.Clear();
                        for (int i = 0; i < whiteBoards.Count; i++)
                        {
                            ((App)(System.Windows.Application.Current)).whiteBoardList.Add(i, whiteBoards[i]);
                        }
                    }
                });
                #endregion //RemoveWhiteboard

                ExternalAppCmdHandlerSendMessage(0);
                // A replacement board is created before this one closes: transparent or whiteboard
                // according to isTransparent, loading fileToOpen when it is non-empty (open type
                // 1), otherwise with both type casts set to -1.
                if (createNewWindow)
                {
                    if (isTransparent)
                    {
                        if (fileToOpen != String.Empty)
                        {
                            newCreatedWindow = CreateTransparentBoard(true, fileToOpen, fileTypeToOpen,
                                (Sharp.RenbeTix.SHPenData.Types.OpenTypes)1, isCustomFile);
                        }
                        else
                        {
                            newCreatedWindow = CreateTransparentBoard(true, String.Empty, (Sharp.RenbeTix.SHPenData.Types.FileTypes)(-1),
                                (Sharp.RenbeTix.SHPenData.Types.OpenTypes)(-1), isCustomFile);
                        }
                    }
                    else
                    {
                        if (fileToOpen != String.Empty)
                        {
                            newCreatedWindow = CreateWhiteBoard(false, fileToOpen, fileTypeToOpen,
                                (Sharp.RenbeTix.SHPenData.Types.OpenTypes)1, false, isCustomFile);
                        }
                        else
                        {
                            newCreatedWindow = CreateWhiteBoard(false, String.Empty, (Sharp.RenbeTix.SHPenData.Types.FileTypes)(-1),
                                (Sharp.RenbeTix.SHPenData.Types.OpenTypes)(-1), false, isCustomFile);
                        }
                    }

                    // If the replacement could not be created, the request is dropped and this
                    // window stays open and active.
                    if (newCreatedWindow == null)
                    {
                        createNewWindow = false;
                        e.Cancel = true;
                        Activate();
                        return;
                    }
                    // With isNoOverwrite set, the new window keeps no opened file path.
                    if (isNoOverwrite)
                        newCreatedWindow.openedfilePath = string.Empty;
                }

                // A save prompt still showing at this point also keeps the window open.
                if (System.Windows.Visibility.Visible == SaveExitControl.Visibility)
                {
                    e.Cancel = true;
                    Activate();
                    return;
                }
            }

            // Reached on a full close, whether forced or not.
            DeleteTempBackgroundImages();

            // Save the settings of current window to default window settings
            if (App.DefaultSettings != null)
            {
                // Default settings are rebuilt from the current window's settings, and the running
                // assembly version is stamped on both objects.
                MainTab.currentSettings.PensoftAppSettings.PANWindowStatus = PSNoteManager.panWindowIsChecked;
                App.DefaultSettings = new SettingsManager(MainTab.currentSettings);
                App.DefaultSettings.PensoftAppSettings.PensoftwareVersion = MainTab.currentSettings.PensoftAppSettings.PensoftwareVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

                // App-wide touch-pen mode, BigPad variables and menu style are written only when
                // this is the last board (see boardCount above).
                if (boardCount == 1)
                {
                    if (((App)(Application.Current)).postApplySettings.IsNeededSaveTouchPenMode)
                    {
                        App.DefaultSettings.PensoftAppSettings.OriginalActivePen = ((App)(Application.Current)).postApplySettings.TouchPenMode;
                        App.DefaultSettings.PensoftAppSettings.ActivePenMode = ((App)(Application.Current)).postApplySettings.TouchPenMode;
                    }

                    MainTab.SetBigPadVariableValues(App.DefaultSettings.PensoftAppSettings.ActivePenMode, App.DefaultSettings.PensoftAppSettings.MultiTouch);
                    App.DefaultSettings.PensoftAppSettings.MenuStyle = ((App)(Application.Current)).postApplySettings.MenuStyle;
                }

                // Window geometry is chosen in this order: this window's own state for a
                // non-transparent board in Normal mode; otherwise the last active whiteboard's
                // state if any whiteboards remain; otherwise, unless transparent or in Tokoroten
                // mode, the previously stored current-settings values.
                if (!IsTransparent && App.AppMode.Normal == ((App)(Application.Current)).ApplicationMode)
                {
                    App.DefaultSettings.PensoftAppSettings.LastState = this.WindowState;
                    App.DefaultSettings.PensoftAppSettings.WhiteBoardLastStatePosition = this.GetWindowLocationUsingWin32();
                    App.DefaultSettings.PensoftAppSettings.WhiteBoardLastStateSize = new Size(this.ActualWidth, this.ActualHeight);
                }
                else if (0 < ((App)(Application.Current)).whiteBoardList.Count() && null != ((App)(Application.Current)).LastActiveWhiteBoardWindow)
                {
                    App.DefaultSettings.PensoftAppSettings.LastState = ((App)(Application.Current)).LastActiveWhiteBoardWindow.WindowState;
                    App.DefaultSettings.PensoftAppSettings.WhiteBoardLastStatePosition = new Point(((App)(Application.Current)).LastActiveWhiteBoardWindow.Left, ((App)(Application.Current)).LastActiveWhiteBoardWindow.Top);
                    App.DefaultSettings.PensoftAppSettings.WhiteBoardLastStateSize = new Size(((App)(Application.Current)).LastActiveWhiteBoardWindow.ActualWidth, ((App)(Application.Current)).LastActiveWhiteBoardWindow.ActualHeight);
                }
                else if (!isTransparent && App.AppMode.Tokoroten != ((App)(Application.Current)).ApplicationMode)
                {
                    App.DefaultSettings.PensoftAppSettings.LastState = MainTab.currentSettings.PensoftAppSettings.LastState;
                    App.DefaultSettings.PensoftAppSettings.WhiteBoardLastStatePosition = MainTab.currentSettings.PensoftAppSettings.WhiteBoardLastStatePosition;
                    App.DefaultSettings.PensoftAppSettings.WhiteBoardLastStateSize = MainTab.currentSettings.PensoftAppSettings.WhiteBoardLastStateSize;
                }

                App.DefaultSettings.PensoftAppSettings.IsPinned = App.IsPinned;

                // 再起動後の設定初期化
                // To fix settings reinit, when MainTab is opened and Reboot operation is done
                // no need to update the file

                if (!IsRebooting)
                {
                    Globals.SerializeSettings(App.DefaultSettings);
                }
            }
            // newCreatedWindow is null unless a replacement board was created above.
            Cleanup(newCreatedWindow);

            // Unregister external messages
            if (null != ExternalAppMsgReceiverWindow && ExternalAppMsgReceiverWindow.IsLoaded)
            {
                // The receiver is unregistered before its window is closed, as in the abrupt-close
                // path.
                UnRegisterExternalAppCmdMsgReceiver();
                ExternalAppMsgReceiverWindow.Close();
            }
            UnregisterPanWindowControlEvents();
        }

        /// <summary>
        /// Detaching works with freshly constructed delegates because delegate equality compares
        /// target and method. The pan control's own unregistration is skipped in Tokoroten mode.
        /// </summary>
        private void UnregisterPanWindowControlEvents()
        {
            panWindowCtrl.PanDragstarted -= new EventHandler<PanWindowControl.PanEventDragArgs>(PanControl_PanDragStarted);
            panWindowCtrl.PanDragDelta -= new EventHandler<PanWindowControl.PanEventDragArgs>(PanControl_PanDragDelta);
            panWindowCtrl.PanDragComplete -= new EventHandler<PanWindowControl.PanEventDragArgs>(PanControl_PanDragCompleted);
            panWindowCtrl.PanFit -= new EventHandler<PanWindowControl.PanEventFitArgs>(PanControl_PanFit);
            PSNoteManager.ShowOrHideStatusChanged -= new NoteManagerControl.ShowOrHideStatus(ShowOrHidePanwindowStatus);
            panWindowCtrl.SheetExpansionEventChanged -= new PanWindowControl.SheetExpansionEvent(panWindowCtrl_SheetExpansionEventChanged);
            if (App.AppMode.Tokoroten != ((App)(Application.Current)).ApplicationMode)
            {
                panWindowCtrl.UnRegisterPanWindowControlEvents();
            }
        }

        /// <summary>
        /// Stops Stroke and sets the current stroke into ink presenter. 
        /// Sets the temporary strokes to persistance canvas
        /// Clears the Outputed Ink and sets to Input Ink Strokes to Input Canvas.
        /// </summary>
        /// <param name="ClearAreaEraserStylusPlugin">To clear the AreaEraser StylusPlugin Data</param>
        protected void StopAllPenStrokes(bool ClearAreaEraserStylusPlugin = true)
        {
            #region Stop the Backstroke
            // The mouse's output control is settled only when the local square menu and its
            // control exist.
            if (null != localSquareMenu && null != localSquareMenu.squareMenuControl)
            {
                PenTimer.StopTimerAndSetTemporaryStrokesToCanvas(inputdynamicRenderer.GetOutputControl(((App)(Application.Current)).MOUSE_ID),
                    objectCanvas.drawingCanvas, null, false);
            }
            #endregion //Stop the Backstroke
            #region Stop all Timers
            // Every key in squareMenuList is treated as a device id, and each device's pending
            // strokes are moved onto the drawing canvas.
            foreach (int timerID in ((App)(Application.Current)).squareMenuList.Keys)
            {
                PenTimer.StopTimerAndSetTemporaryStrokesToCanvas(inputdynamicRenderer.GetOutputControl(timerID),
                    objectCanvas.drawingCanvas, null, false);
            }
            #endregion //Stop all Timers
            #region Clear out all the Outputted and Inputted Strokes
            // The output controls are recreated only when a drawing canvas exists. The list is
            // copied first so Recreate can't disturb the dictionary while it is enumerated. Each
            // pen's control first stores its unsettled strokes (the loops above reach only the
            // mouse's control off BigPad2), as StopAllPenTimers does; the mouse's control, held
            // apart by the canvas, is recreated too.
            if (null != drawingCanvas)
            {
                System.Collections.Generic.List<SDKApp.OutputControl> outputControls =
                        inputdynamicRenderer.outrendererDict.Values.ToList<SDKApp.OutputControl>();
                outputControls.Add(drawingCanvas.MouseOutputControl);

                for (int i = 0; i < outputControls.Count; i++)
                {
                    PenTimer.StopTimerAndSetTemporaryStrokesToCanvas(outputControls[i], objectCanvas.drawingCanvas, null, false);
                    outputControls[i].Recreate(true);
                }
            }
            #endregion //Clear out all the Outputted and Inputted Strokes
            #region AreaEraser StylusPlugin Clear
            // The area-eraser canvas is rebuilt only on request and when it exists.
            if (ClearAreaEraserStylusPlugin && null != erasercanvas)
            {
                erasercanvas.ReCreate(true);
            }
            #endregion //AreaEraser StylusPlugin Clear
        }

        /// <summary>
        /// Window Action Called When Layout of window is changed
        /// </summary>
        /// <param name="sender">Sender Control</param>
        /// <param name="e">Event Arguments</param>
        private void RootGrid_SizeChanged_1(object sender, SizeChangedEventArgs e)
        {
            //Nop.
        }

        /// <summary>
        /// On resize, the classic menu is told first (when in use), then the pan frame is kept in
        /// bounds, the multitouch canvas is rescaled, the canvas is resized and the sheet list is
        /// re-laid out.
        /// </summary>
        private void SubGrid_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            if (MenuStyle.ClassicMenu == settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true))
            {
                PSClassicMenuControl.ParentWindowSizeChanged(sender, e);
            }

            CheckBounds(this.panWindowCtrl);
            UpdateClassicmenuPanFrame();
            multitouchCanvas.RescaleCanvasVisaully();
            ResetCanvasSize();
            PSNoteManager.PageThumbnailsControl.MaximizedModeSheetList();
        }

        /// <summary>
        /// Updated Locations of PenSoft based upon the Location Change
        /// </summary>
        /// <param name="sender">Sender Control</param>
        /// <param name="e">EventArgument</param>
        private void MainWindow_OnLocationChanged(object sender, EventArgs e)
        {
            // The startup location is recorded only for non-transparent, non-maximized windows;
            // OnWindowStateChanged sets it for the maximized case.
            if (false == IsTransparent && WindowState.Maximized != WindowState)
            {
                currentWindowStatus.StartupLocation = new Point(this.Left, this.Top);
            }

            // An open sheet-list popup is scrolled to the selected item and its menu shown again,
            // so it follows the moved window.
            if (PSNoteManager.IsSheetListOpen && PSNoteManager.PageThumbnailsControl.sheetListPopup.IsOpen)
            {
                PSNoteManager.PageThumbnailsControl.ScrollToSelectedItem();
                PSNoteManager.PageThumbnailsControl.ShowSheetListMenu(null);
            }
        }

        /// <summary>
        /// Invoked in Classic Menu Control for moving the canvas towards canvas.
        /// </summary>
        /// <param name="sender">Parameter Not Required</param>
        /// <param name="e">StylusEventArgs</param>
        internal void CommonControls_StylusUp(object sender, StylusEventArgs e)
        {
            // Runs when a stylus lifts over a control other than the drawing canvas. In Stroke
            // mode, with a stroke in progress, the lift point is appended, the stroke is committed
            // to the ink presenter, and the pen timer is restarted for that menu's device.
            isClassicmenustylusDown = false;
            if (e.OriginalSource != drawingCanvas)
            {
                Point stylusPoint = e.GetPosition(drawingCanvas);

                SDKApp.OutputControl outputctrl;
                Squaremenu squaremenu;

                if (IsBigPad2PenOn)
                {
                    ActivePenBModeSquareMenuZoomOutFlag = false;

                    // With BigPad2, a pressure factor that maps to pen id 0 and is itself 0
                    // returns early when InputRenderer.IsBigPad1PenDrawing is also 0.
                    if (0 == GetPenIdinPressureFactor(e.GetStylusPoints(drawingCanvas)[0].PressureFactor))
                    {
                        if ((0 == e.GetStylusPoints(drawingCanvas)[0].PressureFactor) &&
                            (0 == InputRenderer.IsBigPad1PenDrawing))
                        {
                            return;
                        }
                    }
                    // TryGetValue leaves outputctrl null when the device has no entry; that case
                    // skips the stroke handling below.
                    inputdynamicRenderer.outrendererDictforUI.TryGetValue(e.StylusDevice.Id, out outputctrl);

                    squaremenu = RetrieveSquareMenu(e.StylusDevice.Id, stylusPoint, SquareMenu.DeviceType.Stylus);
                    // IsBigPad2PenOn is already true here. With the classic menu, the window's
                    // local square menu replaces the per-device one.
                    if ((IsBigPad2PenOn) && (MenuStyle.ClassicMenu == settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true)))
                    {
                        squaremenu = localSquareMenu;
                    }
                }
                else
                {
                    outputctrl = inputdynamicRenderer.GetOutputControl(e.StylusDevice.Id);
                    squaremenu = RetrieveSquareMenu(e.StylusDevice.Id, stylusPoint, SquareMenu.DeviceType.Stylus);
                }

                if (squaremenu == null)
                {
                    return;
                }
                // A null or empty st means there is nothing to finish, so the method returns.
                if (squaremenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.Stroke && outputctrl != null)
                {
                    if(outputctrl.st == null || outputctrl.st.Count == 0)
                    {
                        return;
                    }
                    // Continues only when the sheet list is open or the default settings use the
                    // classic menu; App.DefaultSettings is read here, not
                    // settingsForCurrentWindow.
                    if (!PSNoteManager.IsSheetListOpen && App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) != MenuStyle.ClassicMenu)
                    {
                        return;
                    }
                    // Storing Last Stroke Point
                    outputctrl.st.Add(new StylusPoint(stylusPoint.X, stylusPoint.Y));

                    // Order matters: the lift point is added before the stroke is pushed to the
                    // ink presenter, and the timer starts only after that.
                    outputctrl.SetCurrentStrokeToInkPresenter(true);
                    PenTimer.StartTimer(outputctrl, objectCanvas, squaremenu.squareMenuControl.DeviceId);
                }
            }
        }

        public double GetNoteManagerHeight()
        {
            return this.PSNoteManager.GetNoteMangerHeight();
        }

        public void LockObjectCanvas(Boolean toViewMode)
        {
            // NOP.
        }

        #endregion

        #region SelectAll

        /// <summary>
        /// Any exception from SelectAllObjects is treated as running short of memory. The partial
        /// selection is removed, a warning is shown and a garbage collection is forced.
        /// </summary>
        private void SelectAllMenuClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                SelectAllObjects();
            }
            catch (Exception)
            {
                RemovedObjectsFromCanvas(false);
                Globals.ShowPensoftMessage("System is running on very less virtual memory.\n Please select less number of objects to continue with the operation.", MessageBoxButton.OK, MessageBoxImage.Warning);
                System.GC.Collect();
            }
        }

        #endregion

        #region PasteAll

        private void PasteAllMenuClicked(object sender, RoutedEventArgs e)
        {
            PasteAllObjects();
        }

        #endregion

        #region Contex

        /// <summary>
        /// Opening the context menu cancels lasso and rectangle selection first, then ends a mouse
        /// eraser drag that has started and holds points. When the menu is visible, it clears the
        /// magnifier, selection and text object and settles strokes the same way Window_Closing
        /// does.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            this.CancelLassoSelect();
            this.CancelRectSelect();

            Squaremenu squaremenu = RetrieveSquareMenu(((App)(System.Windows.Application.Current)).MOUSE_ID);
            // All conditions must hold: mouse menu in EraseMode, mouse active, eraser control
            // present, EraserStarted equal to 1, and at least one point in st.
            if (null != squaremenu && SquareMenu.SquareMenuMode.EraseMode == squaremenu.squareMenuControl.Mode &&
                IsMouseOn && (null != this.MouseOutputControlForEraser) && (1 == MouseOutputControlForEraser.EraserStarted) && 0 < MouseOutputControlForEraser.st.Count)
            {
                EraserMouseLeave();
            }

            if (((ContextMenu)sender).Visibility == Visibility.Visible)
            {
                SetMagnifierVisibility(false);
                RemovedObjectsFromCanvas(false);
                RemoveTextObject(true);

                if (!this.IsBigPad2PenOn)
                {
                    StopAllPenStrokes(true);
                }
                else
                {
                    StopAllPenTimers(true);
                }
            }
            // Set whether or not the menu is visible; cleared only by ContextMenu_Closed.
            isContexmenuOpened = true;
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            isContexmenuOpened = false;
        }
        #endregion

        #region MouseEventsObjectMode

        /// <summary>
        /// Mouse Up Event of the common controls
        /// </summary>
        /// <param name="sender">Sender Control</param>
        /// <param name="e">MouseEventArguments</param>
        internal void CommonControls_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Mouse events promoted from a stylus carry a StylusDevice and are ignored, so
            // noteManagerMouseDown is not reset for them.
            if (null != e.StylusDevice)
            {
                return;//Not to process if its stylus event
            }

            // noteManagerMouseDown is set by CommonControls_MouseDown. EraserMouseLeave runs on
            // release only when the press didn't start on these controls, and the flag is cleared
            // after every non-stylus mouse-up.
            if (noteManagerMouseDown == false)
            {
                if (MouseButtonState.Released == e.ButtonState)
                {
                    EraserMouseLeave();
                }
            }
            noteManagerMouseDown = false;
        }

        /// <summary>
        /// Mouse Down Event of the common controls
        /// </summary>
        /// <param name="sender">Sender Control</param>
        /// <param name="e">MouseEventArguments</param>
        internal void CommonControls_MouseDown(object sender, MouseButtonEventArgs e)
        {
            noteManagerMouseDown = true;
        }
        #endregion //MouseEventsObjectMode

        #region Stylus 
        /// <summary>
        /// The Stylus Down event Class
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Event Args</param>
        internal void CommonControls_StylusDown(object sender, StylusDownEventArgs e)
        {
            // Cleared again in CommonControls_StylusUp.
            isClassicmenustylusDown = true;
        }
        #endregion //stylus

        #region WindowProperties
        /// <summary>
        /// Window state Changed Property
        /// </summary>
        /// <param name="newState">Window State</param>
        protected override void OnWindowStateChanged(WindowState newState)
        {
            // On maximize, Left/Top are moved to the screen position of the client origin, and
            // that point becomes the stored startup location.
            if (newState == WindowState.Maximized)
            {
                Point p = this.PointToScreen(new Point(0, 0));
                this.Left = p.X;
                this.Top = p.Y;
                currentWindowStatus.StartupLocation = p;
            }
        }
        #endregion //WindowProperties
        /// <summary>
        /// When Pensoft Loaded Invoked
        /// Updates Square menu state.
        /// </summary>
        /// <param name="sender">Sender Control</param>
        /// <param name="e">EventArguments</param>
        private void PSClassicMenuControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            // On load, the long-press handler is hooked, then every square menu's mode is synced
            // to the classic menu's BackupMode, indicator settings are applied, and the canvas
            // default mode follows the local menu.
            if (this.PSClassicMenuControl.LongpressMenu != null)
            {
                this.PSClassicMenuControl.LongpressMenu.LongPressmanager.OnLongPressUIElementShown += new EventHandler<EventArgs>(longPressmanager_OnLongPressUIElementShown);
            }

            // With finger selection and a non-square menu, an ObjectMode backup sets every menu to
            // Stroke with a cloned copy of the local properties. Any other backup mode becomes
            // each menu's Mode and previousMode, and currentSelected is set to the first classic
            // item with that mode, or null if there is none.
            if (IsSelectWithFinger() && settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true) != MenuStyle.SquareMenu)
            {
                if (PSClassicMenuControl.BackupMode == SquareMenu.SquareMenuMode.ObjectMode)
                {
                    ((App)(Application.Current)).squareMenuList.Values.ToList().ForEach(sqrMenuItem =>
                    {
                        sqrMenuItem.squareMenuControl.Mode = SquareMenu.SquareMenuMode.Stroke;
                        sqrMenuItem.squaremenuProperties = (SquaremenuProperties)this.localSquareMenu.squaremenuProperties.Clone();
                    });
                }
                else
                {
                    ((App)(Application.Current)).squareMenuList.Values.ToList().ForEach((Squaremenu sqrMenuItem) =>
                    {
                        sqrMenuItem.squareMenuControl.Mode = this.PSClassicMenuControl.BackupMode;
                        sqrMenuItem.squareMenuControl.previousMode = this.PSClassicMenuControl.BackupMode;

                        this.PSClassicMenuControl.currentSelected =
                                    this.PSClassicMenuControl.ClassicMenuItemsList.
                                        Where(x => x.classicmenuMode == this.PSClassicMenuControl.BackupMode).FirstOrDefault();
                    });
                }
            }

            // Without finger selection, an ObjectMode backup also falls back to Stroke, but only
            // the pen attributes are cloned.
            if (!IsSelectWithFinger() &&
                MenuStyle.SquareMenu != settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true) &&
                PSClassicMenuControl.BackupMode == SquareMenu.SquareMenuMode.ObjectMode)
            {
                ((App)(Application.Current)).squareMenuList.Values.ToList().ForEach(sqrMenuItem =>
                {
                    sqrMenuItem.squareMenuControl.Mode = SquareMenu.SquareMenuMode.Stroke;
                    sqrMenuItem.squaremenuProperties.PenAttributes = (PenSubmenuControlAttributes)this.localSquareMenu.squaremenuProperties.PenAttributes.Clone();
                });
            } 
            
            ((App)(Application.Current)).squareMenuList.Values.ToList().ForEach( sqrMenuItem =>
            {
                SetSquareMenuIndicatorSettings(sqrMenuItem);
            });

            // With any non-square menu style, the canvas default mode is taken from the local
            // square menu's mode after conversion to the SDK mode.
            if (MenuStyle.SquareMenu != settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true))
            {
                drawingCanvas.drawingCanvas.SetCurrentDefaultOperationalMode(ConverttoSDKMode(this.localSquareMenu.squareMenuControl.Mode));
            }
        }

        /// <summary>
        /// If any square menu has a key above 0, setDefaultSqareMenuSettings is replaced by an
        /// empty action and nothing is copied. Otherwise each entry gets its own clone of the local
        /// pen attributes (plus the font settings, if any), and every sticky note on the multitouch
        /// canvas receives the same pen settings and the local eraser size.
        /// </summary>
        private void InitializeDefaultSquaremenuList()
        {                        
            bool squaremenuListExits = ((App)(Application.Current)).squareMenuList.ToList().Exists(sqrItem => sqrItem.Key > 0);
            if (squaremenuListExits)
            {
                setDefaultSqareMenuSettings = () => { };//No default square menu list settings, at the startup...//
            }

            if (!squaremenuListExits)
            {
                ((App)(Application.Current)).squareMenuList.ToList().ForEach(sqrItem =>
                {
                    sqrItem.Value.squaremenuProperties.PenAttributes = (PenSubmenuControlAttributes)localSquareMenu.squaremenuProperties.PenAttributes.Clone();
                    if (null != localSquareMenu.fontPropertyEventArgs)
                    {
                        sqrItem.Value.fontPropertyEventArgs = localSquareMenu.fontPropertyEventArgs;
                        UpdateSquareMenuFontSettings(sqrItem.Value);
                    }
                });

                // A single clone is enough here because the sticky notes only read its values.
                var penSettings = (PenSubmenuControlAttributes)localSquareMenu.squaremenuProperties.PenAttributes.Clone();
                multitouchCanvas.Children.OfType<StickyNoteView>().ToList().ForEach(stickynoteview =>
                {
                    stickynoteview.sdkCanvas.SetDefaultPenSettings(
                        penSettings.PenColor,
                        penSettings.PenType.ToString(),
                        penSettings.PenThickness,
                        penSettings.IsPenSmoothing,
                        penSettings.IsPenTranslucent,
                        penSettings.IgnorePressure,
                        localSquareMenu.squaremenuProperties.EraserSize);
                });
            }
        }

        /// <summary>
        /// Long Press Event is hooked for moving the menu around the screen
        /// this sets Classic Menu positions to all square menus
        /// </summary>
        /// <param name="sender">Sender Control</param>
        /// <param name="e">Event Argument</param>
        public virtual void longPressmanager_OnLongPressUIElementShown(object sender, EventArgs e)
        {
            // Before the menu's new position is stored, the mouse's pending strokes are moved to
            // the canvas and its current stroke is cancelled.
            var outputControl = this.inputdynamicRenderer.GetOutputControl(((App)(Application.Current)).MOUSE_ID);
            
            if ((null != outputControl) && null != outputControl)
            {
                PenTimer.StopTimerAndSetTemporaryStrokesToCanvas(outputControl,this.objectCanvas, ((App)(Application.Current)).MOUSE_ID);
                outputControl.CancelCurrentStroke();
            }

            // Canvas.GetLeft/GetTop return NaN when the attached property was never set, and that
            // value would be stored as the floating position.
            var left = Canvas.GetLeft(this.PSClassicMenuControl.ClassicmenurootGrid);
            var top = Canvas.GetTop(this.PSClassicMenuControl.ClassicmenurootGrid);

            Point longpressitem = new Point(left, top);
            MainTab.currentSettings.PensoftAppSettings.classicMenuFloatingPosition = longpressitem;
            App.DefaultSettings.PensoftAppSettings.classicMenuFloatingPosition = longpressitem;
        }

        /// <summary>
        /// For the classic menu only the classic control is toggled. For the square menu the local
        /// menu is toggled, and with BigPad2 on, every per-device menu is toggled as well.
        /// </summary>
        public void ChangeMenuAvailability(bool menuState)
        {
            if (MenuStyle.ClassicMenu == settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true))
            {
                this.PSClassicMenuControl.IsEnabled = menuState;
            }

            if (MenuStyle.SquareMenu == settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true))
            {
                if (IsBigPad2PenOn)
                {
                    foreach (var item in ((App)(Application.Current)).squareMenuList)
                    {
                        item.Value.squareMenuControl.IsEnabled = menuState;
                    }
                }

                localSquareMenu.squareMenuControl.IsEnabled = menuState;
            }
        }
        #region palm Rejection
        public void RefreshSubmenuControls()
        {
            ////NOP.
        }        
        #endregion //palm Rejection
    }
}
