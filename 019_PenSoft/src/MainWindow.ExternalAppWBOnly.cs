/*
 * Receives commands from an external application and turns each one into an action on this board
 * window. Every command passes through a fixed series of gates first: a busy check, the
 * full-screen sheet list, a visible settings panel, an open custom file dialog, whether a board
 * may be created, and an open board list. Any gate may drop the command or send it somewhere else.
 * The command then waits briefly on the mreExternalApp wait handle before a single switch sends it
 * to a HandleExternalApp* method. Most actions are run synchronously through Dispatcher.Invoke at
 * Background priority. The WMCOPYDATA commands are queued with BeginInvoke instead, and they
 * answer the sender at once through ReturnValue. State shared across the cases includes the App
 * instance's ActiveWindow, MOUSE_ID and squareMenuList, and Globals.customFileDialogFlag.
 */
using ConfigureTouchPanels;
using LibDCOSetting;
using LibProgressWindow;
using PenSoft.UtilityWindows;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using SquareMenu;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using static PenSoft.UtilityWindows.ExternalAppCommandHandler;

namespace PenSoft
{
    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// Event handler for one external command. The order of the gates matters, because an
        /// earlier gate can return before a later one sees the command. For the two WMCOPYDATA save
        /// commands, a refusal is reported by setting ReturnValue to IntPtr.Zero. Other dropped
        /// commands return without touching ReturnValue. Command types that no switch case lists
        /// pass every gate and then do nothing.
        /// </summary>
        private void ExternalAppCommandHandler_OnExternalAppCommandReceived(object sender, ExternalAppCommandHandlerEventArgs externalAppCmdEventArgs)
        {
            // While IsPerformingAnyOperation reports work in progress, every command is dropped
            // except those listed here. The exempt ones are the BIGPAD1 area eraser start/end, the
            // BIGPAD1 pen activate/deactivate, the close-board commands, the unsaved-data query,
            // the board-type query and the touch-pen query. Those still reach the switch while
            // another operation runs.
            if (IsPerformingAnyOperation(externalAppCmdEventArgs)
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMUSER3001_StartAreaEraserBIGPAD1Command
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMUSER301_EndAreaEraserBIGPAD1Command
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMUSER302_ActivateBigpad1PenCommand
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMUSER302_DeactivateBigpad1PenCommand
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP1050_CloseWhiteBoardWithoutConfirmationCommand
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP1051_CloseTransparentBoardWithoutConfirmationCommand
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP106_CloseWhiteboardOrTransparentCommand
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP1071_UnSavedDataCommand
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP1072_WhiteorTransferentBoardCommand
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP1073_TouchPenorOthersCommand
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP108_CloseAllBoardWithoutRemovingDataCommand)
            {
                // Only the two save commands get an explicit refusal value here. Any other blocked
                // command leaves ReturnValue as it was.
                if (ExternalAppCommands.WMCOPYDATA_SaveTransparentBoardCommand == externalAppCmdEventArgs.ExternalAppCommandType
                    || ExternalAppCommands.WMCOPYDATA_SaveWhiteboardCommand == externalAppCmdEventArgs.ExternalAppCommandType)
                {
                    // Zero is the "not accepted" answer. The switch sets IntPtr(1) when it accepts
                    // these same commands.
                    externalAppCmdEventArgs.ReturnValue = IntPtr.Zero;
                }

                return;
            }

            // While the sheet list is full screen (its next toggle hides it), nearly every
            // command first goes through the sheet-list handler with its own command type.
            // Execution then continues through the remaining gates, so the handler runs in
            // addition to the command, not in place of it.
            if (PSNoteManager.PageThumbnailsControl.NextSheetMode == PageThumbnailControl.NoteManagerSheetMode.HideAll)
            {
                // This exemption list is not the same as the busy gate's. It adds the sheet-list
                // command, image-file import, maximize and pin/unpin, and it leaves out the close
                // commands. For example, WMAPP10142_SheetListCommand is exempt, so it is not
                // routed here with its own type. It reaches HandleExternalAppSheetList only
                // through its switch case, which passes ExternalAppCommands.None.
                if (externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP10142_SheetListCommand
                    && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMCOPYDATA_ImportImageFilesCommand
                    && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMUSER302_ActivateBigpad1PenCommand
                    && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMUSER302_DeactivateBigpad1PenCommand
                    && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP10159_MaximizeCommand
                    && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMUSER3001_StartAreaEraserBIGPAD1Command
                    && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMUSER301_EndAreaEraserBIGPAD1Command
                    && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP10123_PinOrUnpinCommand
                    )
                {
                    // Receives the incoming command type itself, unlike the switch case for the
                    // sheet-list command, which passes None.
                    HandleExternalAppSheetList(externalAppCmdEventArgs.ExternalAppCommandType);
                }
            }

            // While the settings panel penSoftSettings is visible, only the close, unsaved-data,
            // board-type and touch-pen commands and WMAPP104_ActivateTransparentBoardCommand go
            // on. The BIGPAD1 pen and eraser commands are not exempt here, so they are dropped
            // while settings are shown. The save commands also leave without a ReturnValue being
            // set at this gate.
            if (penSoftSettings != null && penSoftSettings.Visibility == Visibility.Visible
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP1050_CloseWhiteBoardWithoutConfirmationCommand
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP1051_CloseTransparentBoardWithoutConfirmationCommand
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP106_CloseWhiteboardOrTransparentCommand
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP1071_UnSavedDataCommand
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP1072_WhiteorTransferentBoardCommand
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP1073_TouchPenorOthersCommand
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP108_CloseAllBoardWithoutRemovingDataCommand
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP104_ActivateTransparentBoardCommand)
            {
                return;
            }

            // Runs before any command is handled. If drawingCanvas's context menu is open, the
            // menu gives up mouse capture so the action that follows is not blocked by it.
            if (drawingCanvas != null && isContexmenuOpened)
            {
                drawingCanvas.ContextMenu.ReleaseMouseCapture();
            }

            // On a Michigan2STB device, activating a transparent board while settings are shown
            // first closes the settings panel. It then re-enables the canvas and note manager,
            // hides DummyPageCanvas and turns the menus back on. The same command then continues
            // through the remaining gates to its own switch case.
            if (penSoftSettings != null && penSoftSettings.Visibility == Visibility.Visible &&
                Globals.IsMichigan2STB() && externalAppCmdEventArgs.ExternalAppCommandType == ExternalAppCommands.WMAPP104_ActivateTransparentBoardCommand)
            {
                // Collapsing the panel here also means later checks of penSoftSettings.Visibility
                // no longer see it as visible.
                penSoftSettings.Visibility = Visibility.Collapsed;
                drawingCanvas.IsEnabled = true;
                PSNoteManager.IsEnabled = true;
                DummyPageCanvas.Visibility = Visibility.Collapsed;
                ChangeMenuAvailability(true);
            }

            // While a custom file dialog is open (Globals.customFileDialogFlag), only the listed
            // commands continue. Unlike the first two gates, this list omits
            // WMAPP108_CloseAllBoardWithoutRemovingDataCommand, so that command is dropped while
            // the flag is set. WMAPP104_ActivateTransparentBoardCommand is kept.
            if (Globals.customFileDialogFlag
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP1050_CloseWhiteBoardWithoutConfirmationCommand
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP1051_CloseTransparentBoardWithoutConfirmationCommand
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP106_CloseWhiteboardOrTransparentCommand
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP1071_UnSavedDataCommand
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP1072_WhiteorTransferentBoardCommand
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP1073_TouchPenorOthersCommand
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMAPP104_ActivateTransparentBoardCommand
                )
            {
                // Same refusal reply as in the busy gate, so a sender of a save command sees Zero
                // whenever a file dialog is in the way.
                if (ExternalAppCommands.WMCOPYDATA_SaveTransparentBoardCommand == externalAppCmdEventArgs.ExternalAppCommandType
                    || ExternalAppCommands.WMCOPYDATA_SaveWhiteboardCommand == externalAppCmdEventArgs.ExternalAppCommandType)
                {
                    externalAppCmdEventArgs.ReturnValue = IntPtr.Zero;
                }

                // Leaves before CheckBoardCanCreate and the board-list handling, so a file dialog
                // blocks those side effects as well.
                return;
            }

            // When CheckBoardCanCreate rejects the command, the active window is brought forward
            // and an error message is chosen by application mode. Normal mode gives
            // OpenMultiBoard, any other mode gives CloseMultiBoard, and WideBoard mode overrides
            // that with CloseWideBoard. An OpenWideBoardFile command overrides all of these with
            // OpenWideBoard. For example, in Tokoroten mode an OpenWideBoardFile command ends with
            // OpenWideBoard, not CloseMultiBoard.
            if (!CheckBoardCanCreate(externalAppCmdEventArgs))
            {
                (Application.Current as App).ActiveWindow.ActivateWindow();
                // First choice covers two cases only: Normal mode versus every other mode.
                string resString = (App.AppMode.Normal == (Application.Current as App).ApplicationMode) ? Properties.Resources.OpenMultiBoard : Properties.Resources.CloseMultiBoard;

                // WideBoard mode replaces the non-Normal default message.
                if (App.AppMode.WideBoard == (Application.Current as App).ApplicationMode)
                    resString = Properties.Resources.CloseWideBoard;
                // The command type is checked last, so it wins over both mode-based choices.
                if (ExternalAppCommands.WMCOPYDATA_OpenWideBoardFileCommand == externalAppCmdEventArgs.ExternalAppCommandType)
                    resString = Properties.Resources.OpenWideBoard;
                // The message box is posted with BeginInvoke, so this handler returns before the
                // box appears. ReturnValue is left unset for this rejection.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The message is owned by the App's active window, which may be a different
                    // window from this one.
                    Globals.ShowPensoftMessage(resString, MessageBoxButton.OK, MessageBoxImage.Error, (Application.Current as App).ActiveWindow,-1);
                }), System.Windows.Threading.DispatcherPriority.Normal);
                return;
            }

            // An open board list is closed for every command except image-file import and the
            // BIGPAD1 pen activate/deactivate commands. Those three leave the list showing.
            if (BoardListctrl != null && BoardListctrl.Visibility == Visibility.Visible
                  && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMCOPYDATA_ImportImageFilesCommand
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMUSER302_ActivateBigpad1PenCommand
                && externalAppCmdEventArgs.ExternalAppCommandType != ExternalAppCommands.WMUSER302_DeactivateBigpad1PenCommand
                 )
            {
                // The note manager's flag is cleared together with collapsing the control, so the
                // two stay in step.
                PSNoteManager.IsBoardListOpen = false;
                BoardListctrl.Visibility = Visibility.Collapsed;
            }

            // Waits up to 125 ms for mreExternalApp to be signalled. If it is not, the file
            // open/paste/import commands and the pen and eraser selection commands get a second
            // wait of up to 5000 ms. Every other command is dropped. The calling thread can
            // therefore block for up to about 5.1 seconds.
            if (!mreExternalApp.WaitOne(125, true))
            {
                switch (externalAppCmdEventArgs.ExternalAppCommandType)
                {
                    // The listed commands are the only ones allowed the longer wait. Moving a
                    // command in or out of this list changes whether it is dropped on a busy
                    // handle.
                    case ExternalAppCommands.WMCOPYDATA_OpenWhiteboardFileCommand:
                    case ExternalAppCommands.WMCOPYDATA_OpenTransparentBoardFileCommand:
                    case ExternalAppCommands.WMCOPYDATA_PastePenObjectCommand:
                    case ExternalAppCommands.WMCOPYDATA_PasteImageFileCommand:
                    case ExternalAppCommands.WMCOPYDATA_ImportImageFilesCommand:
                    case ExternalAppCommands.WMCOPYDATA_PasteImageFiletoWhiteBoardCommand:
                    case ExternalAppCommands.WMAPP1011_SelectPen1ColorWidthCommand:
                    case ExternalAppCommands.WMAPP1012_SelectPen1CustomColorWidthCommand:
                    case ExternalAppCommands.WMAPP10111_SelectSmallEraserCommand:
                    case ExternalAppCommands.WMAPP10112_SelectMediumEraserCommand:
                    case ExternalAppCommands.WMAPP10113_SelectLargeEraserCommand:
                    case ExternalAppCommands.WMAPP10114_SelectExtraSmallEraserCommand:
                        // The result of this second wait is ignored, so the command goes ahead
                        // even if the handle is still not signalled after 5000 ms.
                        mreExternalApp.WaitOne(5000, true);
                        break;
                    // Every command not listed is dropped after the short wait, with no reply
                    // value set.
                    default:
                        return;
                }
            }

            // Most cases follow one pattern: close submenus, activate this window, then
            // Dispatcher.Invoke at Background priority. Invoke is synchronous, so the case does
            // not finish until the queued action has run after any higher-priority dispatcher
            // work. WMCOPYDATA cases use BeginInvoke instead and set ReturnValue right away.
            switch (externalAppCmdEventArgs.ExternalAppCommandType)
            {
                // BIGPAD1 toggle: submenus are closed, then the square-menu toggle always runs for
                // the mouse id, unlike the BIGPAD2 toggle, which may use a pen id.
                case ExternalAppCommands.WMUSER300_ToggleSqaureMenuModesBIGPAD1Command:
                    {
                        HideAllSubmenuControls();

                        // Synchronous Invoke; the toggle finishes before the handler returns.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            HandleExternalAppToggle((Application.Current as App).MOUSE_ID);
                        }), System.Windows.Threading.DispatcherPriority.Background);
                        break;
                    }
                // The area eraser is started with the window handle carried in the command
                // arguments.
                case ExternalAppCommands.WMUSER3001_StartAreaEraserBIGPAD1Command:
                    drawingCanvas.drawingCanvas.HandleAreaEraserBIGPAD1(true, externalAppCmdEventArgs.hwndAreaEraserBIGPAD1);
                    break;
                // Ending the area eraser passes IntPtr.Zero, because no handle is needed to stop
                // it.
                case ExternalAppCommands.WMUSER301_EndAreaEraserBIGPAD1Command:
                    drawingCanvas.drawingCanvas.HandleAreaEraserBIGPAD1(false, IntPtr.Zero);
                    break;
                // Interlocked.Exchange writes the shared flag atomically with a full memory
                // barrier. Code that reads InputRenderer.IsBigPad1PenDrawing on another thread
                // therefore sees 1 while the BIGPAD1 pen is active.
                case ExternalAppCommands.WMUSER302_ActivateBigpad1PenCommand:
                    Interlocked.Exchange(ref InputRenderer.IsBigPad1PenDrawing, 1);
                    break;
                // Resets the same flag to 0 in the same atomic way.
                case ExternalAppCommands.WMUSER302_DeactivateBigpad1PenCommand:
                    Interlocked.Exchange(ref InputRenderer.IsBigPad1PenDrawing, 0);
                    break;
                // BIGPAD2 toggle. It acts only when this window is the App's active window. On
                // Michigan2STB it does nothing when that active window is transparent. The empty
                // catch swallows any exception, so a failed toggle leaves no trace.
                case ExternalAppCommands.WMUSER400_ToggleSqaureMenuModesBIGPAD2Command:
                    {
                        try
                        {
                            // The break inside try leaves the switch directly; nothing after it in
                            // this case runs.
                            if (Globals.IsMichigan2STB() &&
                                (Application.Current as App).ActiveWindow == this &&
                                (Application.Current as App).ActiveWindow.IsTransparent)
                            {
                                break;
                            }
                            // Other board windows also receive the event, and only the active one
                            // applies the toggle.
                            if ((Application.Current as App).ActiveWindow == this)
                            {
                                int penId;

                                // With the BIGPAD2 pen on, the pen id from the command is used and
                                // only that pen's submenus are hidden. Otherwise the mouse id is
                                // used and every submenu is hidden.
                                if (IsBigPad2PenOn)
                                {
                                    penId = externalAppCmdEventArgs.penId;
                                    HideAllSubmenuControls(penId);
                                }
                                else
                                {
                                    penId = (Application.Current as App).MOUSE_ID;
                                    HideAllSubmenuControls();
                                }

                                // penId is captured by the lambda. It is assigned on both branches
                                // above, so it is always set before use.
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    HandleExternalAppToggle(penId);
                                }), System.Windows.Threading.DispatcherPriority.Background);
                            }
                        }
                        catch { }

                        break;
                    }
                case ExternalAppCommands.WMUSER514_NavigateToNextPageCommand:
                    {
                        HideAllSubmenuControls();

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            HandleExternalAppCmdNavigateToNextPage(true);
                        }), System.Windows.Threading.DispatcherPriority.Background);

                        break;
                    }
                case ExternalAppCommands.WMUSER515_NavigateToPreviousPageCommand:
                    {
                        HideAllSubmenuControls();

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            this.NavigateToPreviousPage(false);
                        }), System.Windows.Threading.DispatcherPriority.Background);

                        break;
                    }
                // Pen 1 colour/width selection. The square menu is looked up on the calling
                // thread, before Invoke, for the mouse id at the centre of the current sheet,
                // converted from drawingCanvas to UICanvas coordinates. Inside the dispatched
                // action, this menu is used only when the multi-menu branch does not apply.
                case ExternalAppCommands.WMAPP1011_SelectPen1ColorWidthCommand:
                    {
                        Squaremenu squareMenu;
                        HideAllSubmenuControls();
                        this.ActivateWindow();
                        // TranslatePoint converts the sheet centre into UICanvas space, where
                        // square menus are placed.
                        squareMenu = RetrieveSquareMenu((Application.Current as App).MOUSE_ID, drawingCanvas.TranslatePoint(GetCurrentSheetCenterPoint(), this.UICanvas));
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            // With the BIGPAD2 pen on and a non-zero menu style from
                            // getMenuStyle(true), the command is applied to every square menu
                            // whose key is greater than zero. Entries with key 0 or below are
                            // skipped. Otherwise only the one menu found above is changed, and
                            // nothing happens if it is null.
                            if (IsBigPad2PenOn && (int)MainTab.currentSettings.PensoftAppSettings.getMenuStyle(true) != 0)
                            {
                                foreach (var item in (Application.Current as App).squareMenuList)
                                {
                                    if (item.Key > 0)
                                    {
                                        HandleExternalAppCmdSelectPen1ColorWidth(externalAppCmdEventArgs.externalPenProperties, externalAppCmdEventArgs.CurrentColorType, item.Value);
                                    }
                                }
                            }
                            else if (squareMenu != null)
                            {
                                HandleExternalAppCmdSelectPen1ColorWidth(externalAppCmdEventArgs.externalPenProperties, externalAppCmdEventArgs.CurrentColorType, squareMenu);
                            }
                        }), System.Windows.Threading.DispatcherPriority.Background);

                        break;
                    }
                // Same shape as pen 1 colour/width selection, but the multi-menu branch also
                // requires isDigitizerMode to be false. In digitizer mode, only the single
                // retrieved menu gets the new colour.
                case ExternalAppCommands.WMAPP101108_ChangePen1ColorCommand:
                    {
                        Squaremenu squareMenu;
                        HideAllSubmenuControls();
                        this.ActivateWindow();
                        squareMenu = RetrieveSquareMenu((Application.Current as App).MOUSE_ID, drawingCanvas.TranslatePoint(GetCurrentSheetCenterPoint(), this.UICanvas));

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (IsBigPad2PenOn && (int)MainTab.currentSettings.PensoftAppSettings.getMenuStyle(true) != 0
                            && !(Application.Current as App).isDigitizerMode)
                            {
                                foreach (var item in (Application.Current as App).squareMenuList)
                                {
                                    if (item.Key > 0)
                                    {
                                        HandleExternalAppCmdChangePen1Color(externalAppCmdEventArgs.externalPenProperties, externalAppCmdEventArgs.CurrentColorType, item.Value);
                                    }
                                }
                            }
                            else if (squareMenu != null)
                            {
                                HandleExternalAppCmdChangePen1Color(externalAppCmdEventArgs.externalPenProperties, externalAppCmdEventArgs.CurrentColorType, squareMenu);
                            }
                        }), System.Windows.Threading.DispatcherPriority.Background);

                        break;
                    }
                // Width change. Uses the same rule as the colour change, including the
                // isDigitizerMode exclusion from the multi-menu branch.
                case ExternalAppCommands.WMAPP101109_ChangePen1WidthCommand:
                    {
                        Squaremenu squareMenu;
                        HideAllSubmenuControls();
                        this.ActivateWindow();
                        squareMenu = RetrieveSquareMenu((Application.Current as App).MOUSE_ID, drawingCanvas.TranslatePoint(GetCurrentSheetCenterPoint(), this.UICanvas));

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (IsBigPad2PenOn && (int)MainTab.currentSettings.PensoftAppSettings.getMenuStyle(true) != 0
                            && !(Application.Current as App).isDigitizerMode)
                            {
                                foreach (var item in (Application.Current as App).squareMenuList)
                                {
                                    if (item.Key > 0)
                                    {
                                        HandleExternalAppCmdChangePen1Width(externalAppCmdEventArgs.externalPenProperties, externalAppCmdEventArgs.CurrentColorType, item.Value);
                                    }
                                }
                            }
                            else if (squareMenu != null)
                            {
                                HandleExternalAppCmdChangePen1Width(externalAppCmdEventArgs.externalPenProperties, externalAppCmdEventArgs.CurrentColorType, squareMenu);
                            }
                        }), System.Windows.Threading.DispatcherPriority.Background);

                        break;
                    }
                // Pen type change. Uses the same rule as the colour and width changes, including
                // the isDigitizerMode exclusion.
                case ExternalAppCommands.WMAPP101110_ChangePen1TypeCommand:
                    {
                        Squaremenu squareMenu;
                        HideAllSubmenuControls();
                        this.ActivateWindow();
                        squareMenu = RetrieveSquareMenu((Application.Current as App).MOUSE_ID, drawingCanvas.TranslatePoint(GetCurrentSheetCenterPoint(), this.UICanvas));

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (IsBigPad2PenOn && (int)MainTab.currentSettings.PensoftAppSettings.getMenuStyle(true) != 0
                            && !(Application.Current as App).isDigitizerMode)
                            {
                                foreach (var item in (Application.Current as App).squareMenuList)
                                {
                                    if (item.Key > 0)
                                    {
                                        HandleExternalAppCmdChangePen1Type(externalAppCmdEventArgs.externalPenProperties, externalAppCmdEventArgs.CurrentColorType, item.Value);
                                    }
                                }
                            }
                            else if (squareMenu != null)
                            {
                                HandleExternalAppCmdChangePen1Type(externalAppCmdEventArgs.externalPenProperties, externalAppCmdEventArgs.CurrentColorType, squareMenu);
                            }
                        }), System.Windows.Threading.DispatcherPriority.Background);

                        break;
                    }
                // The custom colour/width command calls the same handler as WMAPP1011. Like it,
                // and unlike the Change* cases, it does not check isDigitizerMode.
                case ExternalAppCommands.WMAPP1012_SelectPen1CustomColorWidthCommand:
                    {
                        Squaremenu squareMenu;
                        HideAllSubmenuControls();
                        this.ActivateWindow();
                        squareMenu = RetrieveSquareMenu((Application.Current as App).MOUSE_ID, drawingCanvas.TranslatePoint(GetCurrentSheetCenterPoint(), this.UICanvas));

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (IsBigPad2PenOn && (int)MainTab.currentSettings.PensoftAppSettings.getMenuStyle(true) != 0)
                            {
                                foreach (var item in (Application.Current as App).squareMenuList)
                                {
                                    if (item.Key > 0)
                                    {
                                        HandleExternalAppCmdSelectPen1ColorWidth(externalAppCmdEventArgs.externalPenProperties, externalAppCmdEventArgs.CurrentColorType, item.Value);
                                    }
                                }
                            }
                            else if (squareMenu != null)
                            {
                                HandleExternalAppCmdSelectPen1ColorWidth(externalAppCmdEventArgs.externalPenProperties, externalAppCmdEventArgs.CurrentColorType, squareMenu);
                            }
                        }), System.Windows.Threading.DispatcherPriority.Background);

                        break;
                    }
                // Eraser selection. The integer passed to HandleExternalAppCmdSelectEraser picks
                // the size. Across these four cases it is 20 for extra small, 40 for small, 60 for
                // medium and 80 for large.
                case ExternalAppCommands.WMAPP10111_SelectSmallEraserCommand:
                    {
                        Squaremenu squareMenu;
                        HideAllSubmenuControls();
                        this.ActivateWindow();

                        // Looked up before Invoke, so the menu found reflects the state at the
                        // time the command arrived.
                        squareMenu = RetrieveSquareMenu((Application.Current as App).MOUSE_ID, drawingCanvas.TranslatePoint(GetCurrentSheetCenterPoint(), this.UICanvas));

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (IsBigPad2PenOn && (int)MainTab.currentSettings.PensoftAppSettings.getMenuStyle(true) != 0)
                            {
                                foreach (var item in (Application.Current as App).squareMenuList)
                                {
                                    if (item.Key > 0)
                                    {
                                        HandleExternalAppCmdSelectEraser(40, item.Value);
                                    }
                                }
                                // Only the multi-menu branch switches all square menus to
                                // EraseMode afterwards. The single-menu branch relies on
                                // HandleExternalAppCmdSelectEraser alone.
                                SetAllSquaremenuMode(SquareMenu.SquareMenuMode.EraseMode);
                            }
                            else if (squareMenu != null)
                            {
                                HandleExternalAppCmdSelectEraser(40, squareMenu);
                            }
                        }), System.Windows.Threading.DispatcherPriority.Background);

                        break;
                    }
                // Medium eraser, size 60; otherwise the same as the small-eraser case.
                case ExternalAppCommands.WMAPP10112_SelectMediumEraserCommand:
                    {
                        Squaremenu squareMenu;
                        HideAllSubmenuControls();
                        this.ActivateWindow();

                        squareMenu = RetrieveSquareMenu((Application.Current as App).MOUSE_ID, drawingCanvas.TranslatePoint(GetCurrentSheetCenterPoint(), this.UICanvas));

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (IsBigPad2PenOn && (int)MainTab.currentSettings.PensoftAppSettings.getMenuStyle(true) != 0)
                            {
                                foreach (var item in (Application.Current as App).squareMenuList)
                                {
                                    if (item.Key > 0)
                                    {
                                        HandleExternalAppCmdSelectEraser(60, item.Value);
                                    }
                                }
                                SetAllSquaremenuMode(SquareMenu.SquareMenuMode.EraseMode);
                            }
                            else if (squareMenu != null)
                            {
                                HandleExternalAppCmdSelectEraser(60, squareMenu);
                            }
                        }), System.Windows.Threading.DispatcherPriority.Background);

                        break;
                    }
                // Large eraser, size 80; otherwise the same as the small-eraser case.
                case ExternalAppCommands.WMAPP10113_SelectLargeEraserCommand:
                    {
                        Squaremenu squareMenu;
                        HideAllSubmenuControls();
                        this.ActivateWindow();

                        squareMenu = RetrieveSquareMenu((Application.Current as App).MOUSE_ID, drawingCanvas.TranslatePoint(GetCurrentSheetCenterPoint(), this.UICanvas));

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (IsBigPad2PenOn && (int)MainTab.currentSettings.PensoftAppSettings.getMenuStyle(true) != 0)
                            {
                                foreach (var item in (Application.Current as App).squareMenuList)
                                {
                                    if (item.Key > 0)
                                    {
                                        HandleExternalAppCmdSelectEraser(80, item.Value);
                                    }
                                }
                                SetAllSquaremenuMode(SquareMenu.SquareMenuMode.EraseMode);
                            }
                            else if (squareMenu != null)
                            {
                                HandleExternalAppCmdSelectEraser(80, squareMenu);
                            }
                        }), System.Windows.Threading.DispatcherPriority.Background);

                        break;
                    }
                // Extra-small eraser, size 20; otherwise the same as the small-eraser case.
                case ExternalAppCommands.WMAPP10114_SelectExtraSmallEraserCommand:
                    {
                        Squaremenu squareMenu;
                        HideAllSubmenuControls();
                        this.ActivateWindow();

                        squareMenu = RetrieveSquareMenu((Application.Current as App).MOUSE_ID, drawingCanvas.TranslatePoint(GetCurrentSheetCenterPoint(), this.UICanvas));

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (IsBigPad2PenOn && (int)MainTab.currentSettings.PensoftAppSettings.getMenuStyle(true) != 0)
                            {
                                foreach (var item in (Application.Current as App).squareMenuList)
                                {
                                    if (item.Key > 0)
                                    {
                                        HandleExternalAppCmdSelectEraser(20, item.Value);
                                    }
                                }
                                SetAllSquaremenuMode(SquareMenu.SquareMenuMode.EraseMode);
                            }
                            else if (squareMenu != null)
                            {
                                HandleExternalAppCmdSelectEraser(20, squareMenu);
                            }
                        }), System.Windows.Threading.DispatcherPriority.Background);

                        break;
                    }
                // Next page from the menu. In Normal mode it goes through the dispatcher. In any
                // other mode the shared tokorotenArgs object gets NavigateToNextSheet and
                // OnTokorotenEventsChanged is raised directly on the calling thread.
                case ExternalAppCommands.WMAPP10136_NavigateToNextPageCommand:
                    {
                        HideAllSubmenuControls();
                        this.ActivateWindow();
                        if (App.AppMode.Normal ==
                            (Application.Current as App).ApplicationMode)
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                HandleExternalAppCmdNavigateToNextPage(true);
                            }), System.Windows.Threading.DispatcherPriority.Background);
                        }
                        else
                        {

                            // tokorotenArgs is one reused instance, so its SelectedEventType is
                            // overwritten on each call before the event is raised.
                            tokorotenArgs.SelectedEventType = TokorotenEventType.NavigateToNextSheet;
                            OnTokorotenEventsChanged(
                                 this, tokorotenArgs);
                        }

                        break;
                    }
                // Previous-page counterpart: in Normal mode it calls
                // NavigateToPreviousPage(false), otherwise it raises NavigateToPreviousSheet
                // through the tokoroten event.
                case ExternalAppCommands.WMAPP10137_NavigateToPreviousPageCommand:
                    {
                        HideAllSubmenuControls();
                        this.ActivateWindow();
                        if (App.AppMode.Normal ==
                            (Application.Current as App).ApplicationMode)
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                this.NavigateToPreviousPage(false);
                            }), System.Windows.Threading.DispatcherPriority.Background);
                        }
                        else
                        {

                            tokorotenArgs.SelectedEventType = TokorotenEventType.NavigateToPreviousSheet;
                            OnTokorotenEventsChanged(
                                 this, tokorotenArgs);
                        }
                        break;
                    }
                // Undo is run through the dispatcher after submenus are closed and the window is
                // activated.
                case ExternalAppCommands.WMAPP10121_UndoCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdUndo();
                    }), System.Windows.Threading.DispatcherPriority.Background);

                    break;
                // Redo follows the same pattern as undo.
                case ExternalAppCommands.WMAPP10122_RedoCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdRedo();
                    }), System.Windows.Threading.DispatcherPriority.Background);

                    break;
                // Pin/unpin is ignored while the note manager is animating. Unlike most cases, it
                // does not call HideAllSubmenuControls. Instead it zooms out any zoomed-in square
                // menu before pinning or unpinning.
                case ExternalAppCommands.WMAPP10123_PinOrUnpinCommand:
                    if (!PSNoteManager.IsAnimating)
                    {
                        // The local square menu is zoomed out only if the menu and its control
                        // exist and it is in the ZoomedIn state.
                        if (localSquareMenu != null && localSquareMenu.squareMenuControl != null && localSquareMenu.squareMenuControl.SqmenuState == SquareMenuMainControl.SquaremenuState.ZoomedIn)
                        {
                            localSquareMenu.squareMenuControl.ZoomOut();
                        }
                        // With the BIGPAD2 pen on, every menu in squareMenuList is checked. Here
                        // there is no key filter, so entries with key 0 or below are included as
                        // well.
                        if (IsBigPad2PenOn)
                        {
                            foreach (var item in (Application.Current as App).squareMenuList)
                            {
                                if (item.Value.squareMenuControl.SqmenuState == SquareMenuMainControl.SquaremenuState.ZoomedIn)
                                {
                                    item.Value.squareMenuControl.ZoomOut();
                                }
                            }
                        }

                        // Activation comes after the zoom-outs and before the pin/unpin itself.
                        this.ActivateWindow();

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            HandleExternalAppCmdPinOrUnpin();
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                    break;
                // Plain selection mode uses the parameterless overload. The point, rectangle and
                // lasso cases further down pass an explicit SelectMode.
                case ExternalAppCommands.WMAPP10124_SelectionCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.HandleExternalAppCmdSelection();
                    }), System.Windows.Threading.DispatcherPriority.Background);

                    break;
                case ExternalAppCommands.WMAPP10125_ViewModeCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdViewMode();
                    }), System.Windows.Threading.DispatcherPriority.Background);

                    break;
                // Open submenu uses the standard hide, activate and dispatch pattern.
                case ExternalAppCommands.WMAPP10126_OpenSubMenuCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdOpenSubMenu();
                    }), System.Windows.Threading.DispatcherPriority.Background);

                    break;
                // The false argument is passed to the save submenu handler as it stands.
                case ExternalAppCommands.WMAPP10127_SaveSubMenuCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdSaveSubMenu(false);
                    }), System.Windows.Threading.DispatcherPriority.Background);

                    break;
                // Opens the sheet property dialog through the dispatcher.
                case ExternalAppCommands.WMAPP10128_OpenSheetPropertyDialogCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdOpensSeetPropertyDialog();
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    break;
                // The extra block around the Invoke only adds a scope; behaviour matches the other
                // simple cases.
                case ExternalAppCommands.WMAPP10129_ImportImagesCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            HandleExternalAppCmdImportImages();
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                    break;
                // PrintRange.CurrentPage from System.Drawing.Printing limits printing to the
                // current page.
                case ExternalAppCommands.WMAPP10130_PrintCurrentSheetCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdPrint(System.Drawing.Printing.PrintRange.CurrentPage);
                    }), System.Windows.Threading.DispatcherPriority.Background);

                    break;
                // PrintRange.AllPages prints every page with the same handler.
                case ExternalAppCommands.WMAPP10131_PrintAllSheetCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdPrint(System.Drawing.Printing.PrintRange.AllPages);
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    break;
                // Sheet print of the current page. BlankPage becomes 1 only when currentPageId is
                // found in the collection from GetEditedPages. If it is not found, a warning is
                // shown and the whole handler returns. For example, a page with no entry among the
                // edited pages produces the BlankSheetMSG warning and nothing is printed.
                case ExternalAppCommands.WMAPP101106_PrintCurrentSheetCommand:
                    {
                        String message = PenSoft.Properties.Resources.BlankSheetMSG;

                        int BlankPage = 0;
                        // Fully qualified PageId collection; each entry is compared with Equals
                        // against the current page id.
                        System.Collections.ObjectModel.Collection<Sharp.RenbeTix.SHPenData.PageId> EditedPages = GetEditedPages();
                        foreach (var i in EditedPages)
                        {
                            // The loop stops at the first match; duplicate entries do not change
                            // the result.
                            if (i.Equals(currentPageId))
                            {
                                BlankPage = 1;
                                break;
                            }
                        }

                        // Any value other than 1 means no match was found.
                        if (BlankPage != 1)
                        {
                            // Shown directly on the calling thread, not through the dispatcher,
                            // owned by the App's active window.
                            Globals.ShowPensoftMessage(message, MessageBoxButton.OK, MessageBoxImage.Warning, (Application.Current as App).ActiveWindow,-1);
                            // return rather than break, so nothing after the switch runs either;
                            // here nothing follows the switch anyway.
                            return;
                        }

                        HideAllSubmenuControls();
                        this.ActivateWindow();

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            HandleExternalAppCmdPrintSheet(System.Drawing.Printing.PrintRange.CurrentPage);
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                    break;
                // Printing all sheets has no edited-page check, unlike the current-sheet variant
                // above.
                case ExternalAppCommands.WMAPP101107_PrintAllSheetCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                   {
                       HandleExternalAppCmdPrintSheet(System.Drawing.Printing.PrintRange.AllPages);
                   }), System.Windows.Threading.DispatcherPriority.Background);

                    break;
                // false keeps the confirmation step of the clear-sheet handler.
                case ExternalAppCommands.WMAPP10132_ClearSheetCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdClearSheet(false);
                    }), System.Windows.Threading.DispatcherPriority.Background);

                    break;
                // true is passed for the variant whose command name says no confirmation is asked.
                case ExternalAppCommands.WMAPP101111_ClearSheetCommandWithoutConfirmation:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdClearSheet(true);
                    }), System.Windows.Threading.DispatcherPriority.Background);

                    break;
                // Opens the settings dialog through the dispatcher.
                case ExternalAppCommands.WMAPP10133_SettingsDialogCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdSettingsDialog();
                    }), System.Windows.Threading.DispatcherPriority.Background);

                    break;
                // Zoom in does not activate the window. Because Invoke is synchronous, the
                // follow-up below runs only after the zoom is done. Without the BIGPAD2 pen,
                // temporary strokes are added back to the canvas; with it, all pen timers are
                // stopped.
                case ExternalAppCommands.WMAPP10134_ZoomInCommand:
                    HideAllSubmenuControls();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdZoomIn();
                    }), System.Windows.Threading.DispatcherPriority.Background);

                    // This follow-up runs on the calling thread, outside the dispatcher action.
                    if (!IsBigPad2PenOn)
                    {
                        AddTemporaryStrokesToCanvas();
                    }
                    else
                    {
                        StopAllPenTimers();
                    }


                    break;
                // Zoom out uses the same follow-up as zoom in.
                case ExternalAppCommands.WMAPP10135_ZoomOutCommand:
                    HideAllSubmenuControls();
                    this.Dispatcher.Invoke(new Action(() =>
                   {
                       HandleExternalAppCmdZoomOut();
                   }), System.Windows.Threading.DispatcherPriority.Background);

                    if (!IsBigPad2PenOn)
                    {
                        AddTemporaryStrokesToCanvas();
                    }
                    else
                    {
                        StopAllPenTimers();
                    }

                    break;
                // Minimize/restore is called directly, without activating the window and without
                // the dispatcher.
                case ExternalAppCommands.WMAPP10138_MinimizeRestoreWindowCommand:
                    HideAllSubmenuControls();
                    HandleExternalAppCmdMinimizeRestoreWindow();
                    break;
                // Insert shape uses the standard pattern.
                case ExternalAppCommands.WMAPP10143_InsertShapeCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdInsertShape();
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    break;
                // Figure pen for pen 1. It uses the same single-menu or multi-menu selection as
                // the pen colour cases. The multi-menu branch then sets all square menus to
                // HandDrawingPen mode.
                case ExternalAppCommands.WMAPP10144_FigurePenWithPen1Command:
                    {
                        HideAllSubmenuControls();
                        this.ActivateWindow();
                        Squaremenu squareMenu = RetrieveSquareMenu((Application.Current as App).MOUSE_ID, drawingCanvas.TranslatePoint(GetCurrentSheetCenterPoint(), this.UICanvas));

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (IsBigPad2PenOn && (int)MainTab.currentSettings.PensoftAppSettings.getMenuStyle(true) != 0)
                            {
                                foreach (var item in (Application.Current as App).squareMenuList)
                                {
                                    if (item.Key > 0)
                                    {
                                        HandleExternalAppCmdFigurePenWithPen1(item.Value);
                                    }
                                }
                                SetAllSquaremenuMode(SquareMenu.SquareMenuMode.HandDrawingPen);
                            }
                            else if (squareMenu != null)
                            {
                                HandleExternalAppCmdFigurePenWithPen1(squareMenu);
                            }
                        }), System.Windows.Threading.DispatcherPriority.Background);

                        break;
                    }
                // Insert text uses the standard pattern.
                case ExternalAppCommands.WMAPP10145_InsertTextCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdInsertText();
                    }), System.Windows.Threading.DispatcherPriority.Background);

                    break;
                // The open and save cases that show file dialogs re-check customFileDialogFlag
                // just before dispatching, and skip the dialog if the flag is set.
                case ExternalAppCommands.WMAPP10146_OpenNewFileCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    // If the flag is set here, the submenus are still hidden and the window
                    // activated; only the open action is skipped.
                    if (!Globals.customFileDialogFlag)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            HandleExternalAppCmdOpen(FolderSubmenuControl.OpenControlType.OpenNewly);
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                    break;
                // Merge-open uses the same flag guard as open-new.
                case ExternalAppCommands.WMAPP10147_OpenMergeCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    if (!Globals.customFileDialogFlag)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            HandleExternalAppCmdOpen(FolderSubmenuControl.OpenControlType.Merge);
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                    break;
                // Save as new file, guarded by the same file-dialog flag.
                case ExternalAppCommands.WMAPP10150_SaveNewCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    if (!Globals.customFileDialogFlag)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                       {
                           this.HandleExternalAppCmdSave(AllFunctionSubmenuItems.SaveNew);

                       }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                    break;
                // Overwrite save, guarded by the same file-dialog flag.
                case ExternalAppCommands.WMAPP10151_SaveOverwriteCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();
                    if (!Globals.customFileDialogFlag)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                       {
                           this.HandleExternalAppCmdSave(AllFunctionSubmenuItems.Overwrite);

                       }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                    break;
                // PDF save, guarded by the same file-dialog flag.
                case ExternalAppCommands.WMAPP10152_SavePdfCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();
                    if (!Globals.customFileDialogFlag)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                       {
                           this.HandleExternalAppCmdSave(AllFunctionSubmenuItems.SavePDF);

                       }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                    break;
                // The string argument picks the insert-image variant. This first-level call is not
                // guarded by the file-dialog flag.
                case ExternalAppCommands.WMAPP10155_InsertImage1stlevelCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // "InsertImage" is passed as it stands to select the first-level
                        // behaviour.
                        HandleExternalAppCmdInsertImage1stlevel("InsertImage");
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    break;
                // The file variant shares the handler but passes "InsertImageFile" and is guarded
                // by the file-dialog flag.
                case ExternalAppCommands.WMAPP10156_InsertImageFile2ndlevelCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    if (!Globals.customFileDialogFlag)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            HandleExternalAppCmdInsertImage1stlevel("InsertImageFile");
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                    break;
                // Screen capture insert is ignored entirely in Tokoroten mode, before any submenu
                // or window change.
                case ExternalAppCommands.WMAPP10157_InsertImageScreenCapture2ndlevelCommand:
                    {
                        // This break leaves the switch at once, so nothing is hidden or activated.
                        if (App.AppMode.Tokoroten == (Application.Current as App).ApplicationMode)
                            break;
                        HideAllSubmenuControls();
                        this.ActivateWindow();

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            HandleExternalAppCmdInsertImage1stlevel("ScreenCapture");
                        }), System.Windows.Threading.DispatcherPriority.Background);

                        break;
                    }
                // Maximize works only in Normal mode. The window is restored first. On
                // Michigan2STB the restore is the whole effect and the maximize handler is
                // skipped.
                case ExternalAppCommands.WMAPP10159_MaximizeCommand:
                    if (App.AppMode.Normal !=
                        (Application.Current as App).ApplicationMode)
                        break;
                    HideAllSubmenuControls();
                    this.ActivateWindow();
                    // RestoreWindow runs synchronously on the calling thread, before the
                    // dispatched maximize.
                    this.RestoreWindow();

                    // Device check: only non-Michigan2STB devices go on to maximize.
                    if (!Globals.IsMichigan2STB())
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            HandleExternalAppCmdMaximizeWindow();
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }

                    break;
                // Web search, like the board list, screen shade and spotlight below, runs only in
                // Normal mode; other modes break out without any change.
                case ExternalAppCommands.WMAPP10162_WebSearchCommand:
                    if (App.AppMode.Normal !=
                        (Application.Current as App).ApplicationMode)
                        break;
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdWebSearch();
                    }), System.Windows.Threading.DispatcherPriority.Background);

                    break;
                // Area zoom uses the standard pattern.
                case ExternalAppCommands.WMAPP10168_AreaZoomCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdAreaZoom();
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    break;
                // The board list opens only in Normal mode.
                case ExternalAppCommands.WMAPP10169_BoardListCommand:
                    if (App.AppMode.Normal !=
                        (Application.Current as App).ApplicationMode)
                        break;

                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdBoardList();
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    break;
                // Screen shade works only in Normal mode. On Michigan2STB the window is still
                // activated, but the shade handler is skipped.
                case ExternalAppCommands.WMAPP10170_ScreenShadeCommand:
                    if (App.AppMode.Normal != (Application.Current as App).ApplicationMode)
                        break;
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    // This device check runs after activation, so activation happens even when the
                    // shade is skipped.
                    if (!Globals.IsMichigan2STB())
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            HandleExternalAppCmdScreenShade();
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                    break;
                // Spotlight uses the same Normal-mode and device rules as screen shade.
                case ExternalAppCommands.WMAPP10171_SpotLightCommand:
                    if (App.AppMode.Normal !=
                        (Application.Current as App).ApplicationMode)
                        break;
                    HideAllSubmenuControls();
                    this.ActivateWindow();
                    if (!Globals.IsMichigan2STB())
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            HandleExternalAppCmdSpotLight();
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                    break;
                // Point selection passes SelectMode.PointSelect.
                case ExternalAppCommands.WMAPP10172_PointSelectCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // The explicit mode overrides whatever selection mode is current.
                        HandleExternalAppCmdSelection(SelectMode.PointSelect);
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    break;
                case ExternalAppCommands.WMAPP10173_RectSelectCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdSelection(SelectMode.RectSelect);
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    break;
                case ExternalAppCommands.WMAPP10174_LassoSelectCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdSelection(SelectMode.LassoSelect);
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    break;
                // Paste uses the standard pattern.
                case ExternalAppCommands.WMAPP10175_PasteCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdPaste();
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    break;
                // All-function menu; the extra block only adds a scope.
                case ExternalAppCommands.WMAPP10176_AllFunctionCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            HandleExternalAppCmdAllFunction();
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                    break;
                // Create-new open. Unlike OpenNewFile and Merge, it has no customFileDialogFlag
                // check here.
                case ExternalAppCommands.WMAPP10177_OpenNewCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdOpen(FolderSubmenuControl.OpenControlType.CreateNew);
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    break;
                // Image save, guarded by the file-dialog flag like the other save cases.
                case ExternalAppCommands.WMAPP10178_SaveImageCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    if (!Globals.customFileDialogFlag)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            this.HandleExternalAppCmdSave(AllFunctionSubmenuItems.SaveImage);

                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                    break;
                // Email sending uses the standard pattern.
                case ExternalAppCommands.WMAPP10179_SendEmailCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppSendEmail();
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    break;
                // Pen 1 selection. It uses the single-menu or multi-menu choice, then in the
                // multi-menu branch sets every square menu to HandDrawingPen mode.
                case ExternalAppCommands.WMAPP10180_SelectPen1Command:
                    {
                        HideAllSubmenuControls();
                        this.ActivateWindow();
                        Squaremenu squareMenu = RetrieveSquareMenu((Application.Current as App).MOUSE_ID, drawingCanvas.TranslatePoint(GetCurrentSheetCenterPoint(), this.UICanvas));

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (IsBigPad2PenOn && (int)MainTab.currentSettings.PensoftAppSettings.getMenuStyle(true) != 0)
                            {
                                foreach (var item in (Application.Current as App).squareMenuList)
                                {
                                    if (item.Key > 0)
                                    {
                                        HandleExternalAppSelectPen(Squaremenu.SubSquareMenu.Pen1, item.Value);
                                    }
                                }
                                SetAllSquaremenuMode(SquareMenu.SquareMenuMode.HandDrawingPen);
                            }
                            else if (squareMenu != null)
                            {
                                HandleExternalAppSelectPen(Squaremenu.SubSquareMenu.Pen1, squareMenu);
                            }
                        }), System.Windows.Threading.DispatcherPriority.Background);

                        break;
                    }
                // Pen 2 selection; same as pen 1 except for SubSquareMenu.Pen2.
                case ExternalAppCommands.WMAPP10181_SelectPen2Command:
                    {
                        HideAllSubmenuControls();
                        this.ActivateWindow();
                        Squaremenu squareMenu = RetrieveSquareMenu((Application.Current as App).MOUSE_ID, drawingCanvas.TranslatePoint(GetCurrentSheetCenterPoint(), this.UICanvas));

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (IsBigPad2PenOn && (int)MainTab.currentSettings.PensoftAppSettings.getMenuStyle(true) != 0)
                            {
                                foreach (var item in (Application.Current as App).squareMenuList)
                                {
                                    if (item.Key > 0)
                                    {
                                        HandleExternalAppSelectPen(Squaremenu.SubSquareMenu.Pen2, item.Value);
                                    }
                                }
                                SetAllSquaremenuMode(SquareMenu.SquareMenuMode.HandDrawingPen);
                            }
                            else if (squareMenu != null)
                            {
                                HandleExternalAppSelectPen(Squaremenu.SubSquareMenu.Pen2, squareMenu);
                            }
                        }), System.Windows.Threading.DispatcherPriority.Background);

                        break;
                    }
                // Pen 3 selection; same as pen 1 except for SubSquareMenu.Pen3.
                case ExternalAppCommands.WMAPP10182_SelectPen3Command:
                    {
                        HideAllSubmenuControls();
                        this.ActivateWindow();
                        Squaremenu squareMenu = RetrieveSquareMenu((Application.Current as App).MOUSE_ID, drawingCanvas.TranslatePoint(GetCurrentSheetCenterPoint(), this.UICanvas));

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (IsBigPad2PenOn && (int)MainTab.currentSettings.PensoftAppSettings.getMenuStyle(true) != 0)
                            {
                                foreach (var item in (Application.Current as App).squareMenuList)
                                {
                                    if (item.Key > 0)
                                    {
                                        HandleExternalAppSelectPen(Squaremenu.SubSquareMenu.Pen3, item.Value);
                                    }
                                }
                                SetAllSquaremenuMode(SquareMenu.SquareMenuMode.HandDrawingPen);
                            }
                            else if (squareMenu != null)
                            {
                                HandleExternalAppSelectPen(Squaremenu.SubSquareMenu.Pen3, squareMenu);
                            }
                        }), System.Windows.Threading.DispatcherPriority.Background);

                        break;
                    }
                // Sheet-level previous navigation passes true, where the page-level commands pass
                // false to the same method.
                case ExternalAppCommands.WMAPP10183_NavigateToPreviousSheetCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                   {
                       // No Normal/Tokoroten mode split here, unlike WMAPP10137.
                       this.NavigateToPreviousPage(true);
                   }), System.Windows.Threading.DispatcherPriority.Background);

                    break;
                // Overlay capture runs directly on the calling thread, with no submenu hiding and
                // no activation.
                case ExternalAppCommands.WMAPP10184_CaptureOverlayBoardCommand:
                    this.CaptureAndSetBackGroundScreenShot();
                    break;
                // Drawing/gesture switching activates the window but does not hide submenus before
                // OnSwitching runs.
                case ExternalAppCommands.WMAPP10185_SimultaneousDrawingOrGestureCommand:
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                   {
                       this.OnSwitching();
                   }), System.Windows.Threading.DispatcherPriority.Background);
                    break;
                // The target location comes from the command arguments and is passed to the
                // multitouch canvas.
                case ExternalAppCommands.WMAPP101101_MoveZoomedSheetCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        multitouchCanvas.HandleExternalAppMoveZoomSheet(externalAppCmdEventArgs.Location);
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    break;
                // Fit sheet size ends with the same strokes-or-timers follow-up as zoom in and
                // zoom out.
                case ExternalAppCommands.WMAPP101103_FitWhitboardSheetSizeCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        multitouchCanvas.HandleExternalAppFitWhitboardSheetSize();
                    }), System.Windows.Threading.DispatcherPriority.Background);

                    // Runs only after the synchronous fit has finished.
                    if (!IsBigPad2PenOn)
                    {
                        AddTemporaryStrokesToCanvas();
                    }
                    else
                    {
                        StopAllPenTimers();
                    }

                    break;
                // Exit with confirmation goes through the window's normal Close, so any close-time
                // handling runs.
                case ExternalAppCommands.WMAPP10139_ExitApplicationCommand:
                    HideAllSubmenuControls();

                    this.ActivateWindow();
                    // Close is called on the calling thread, after activation.
                    Close();
                    break;
                // Exit without confirmation skips both HideAllSubmenuControls and activation.
                case ExternalAppCommands.WMAPP101112_ExitApplicationWithoutConfirmationCommand:
                    CloseApplicationWithoutConfirmation();
                    break;
                // Magnifier zoom uses the standard pattern.
                case ExternalAppCommands.WMAPP10141_ZoomInmMagnifierCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppZoomInmMagnifier();

                    }), System.Windows.Threading.DispatcherPriority.Background);
                    break;
                // The sheet-list command reaches the sheet-list handler only here, with None as
                // the type, because the gate above exempts this command.
                case ExternalAppCommands.WMAPP10142_SheetListCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // None, as opposed to the real command type passed from the gate.
                        HandleExternalAppSheetList(ExternalAppCommands.None);
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    break;
                // Whiteboard activation passes false for the transparent flag. Like transparent
                // activation, it does not call ActivateWindow itself.
                case ExternalAppCommands.WMAPP104_ActivateWhiteboardCommand:
                    HideAllSubmenuControls();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdActivateBigpad2Window(false, externalAppCmdEventArgs);
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    break;
                // Transparent activation passes true. On Michigan2STB it may already have closed
                // the settings panel in the gate above.
                case ExternalAppCommands.WMAPP104_ActivateTransparentBoardCommand:
                    HideAllSubmenuControls();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdActivateBigpad2Window(true, externalAppCmdEventArgs);
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    break;
                // An existing transparent board is activated and then restored synchronously
                // before its handler is dispatched.
                case ExternalAppCommands.WMAPP104_ActivateExistingTransparentBoard:
                    HideAllSubmenuControls();
                    this.ActivateWindow();
                    // RestoreTransparentWindow runs on the calling thread, ahead of the dispatched
                    // action.
                    this.RestoreTransparentWindow();
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppActivateExistingTransparentBoard(true, externalAppCmdEventArgs);
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    break;
                // Each forced-close case passes a string literal that selects which boards are
                // closed: "WhiteBoard", "TransferentBoard", "Both" or "Reboot". The handler
                // receives the spelling exactly as written.
                case ExternalAppCommands.WMAPP1050_CloseWhiteBoardWithoutConfirmationCommand:
                    HideAllSubmenuControls();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Closes without confirmation, through the dispatcher.
                        HandleExternalAppCmdForceCloseOpenedBoard("WhiteBoard");
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    break;
                // Transparent-board forced close passes "TransferentBoard" with that spelling.
                case ExternalAppCommands.WMAPP1051_CloseTransparentBoardWithoutConfirmationCommand:
                    HideAllSubmenuControls();

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        HandleExternalAppCmdForceCloseOpenedBoard("TransferentBoard");

                    }), System.Windows.Threading.DispatcherPriority.Background);
                    break;
                // Close whiteboard or transparent board. Owned LocationZoomWindow instances are
                // closed first. The forced close then runs only if no custom file dialog is open,
                // no LibProgressWindow progress is running and IsBlockingToSleep is false.
                // Otherwise ExternalAppCmdHandlerSendMessage(1) is called instead.
                case ExternalAppCommands.WMAPP106_CloseWhiteboardOrTransparentCommand:
                    {
                        // Only owned windows of type LocationZoomWindow are closed; other owned
                        // windows stay open.
                        foreach (Window wnd in this.OwnedWindows)
                        {
                            if (wnd is LocationZoomWindow)
                                wnd.Close();
                        }
                        HideAllSubmenuControls();
                        this.ActivateWindow();

                        // All three conditions must hold, because this command passes the earlier
                        // file-dialog gate and needs its own check.
                        if (!Globals.customFileDialogFlag
                            && !LibProgressWindow.LibProgressWindow.bIsProgressRunning && !IsBlockingToSleep)
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                HandleExternalAppCmdForceCloseOpenedBoard("Both");
                            }), System.Windows.Threading.DispatcherPriority.Background);
                        }
                        else
                        {
                            // The fallback when closing is not possible right now.
                            ExternalAppCmdHandlerSendMessage(1);
                        }

                        break;
                    }
                // Unsaved-data query. Pen timers are stopped with true first, then submenus are
                // hidden. The handler is called directly rather than through the dispatcher, so
                // anything it sets on the arguments is in place before this event handler returns.
                case ExternalAppCommands.WMAPP1071_UnSavedDataCommand:
                    // Runs before HideAllSubmenuControls; the order is unchanged from the original
                    // sequence.
                    StopAllPenTimers(true);
                    HideAllSubmenuControls();

                    // Called on the calling thread, with no activation.
                    HandleExternalAppCmdUnSavedData(externalAppCmdEventArgs);

                    break;
                // Board-type query is dispatched synchronously through Invoke, so it has still
                // finished before this handler returns.
                case ExternalAppCommands.WMAPP1072_WhiteorTransferentBoardCommand:
                    HideAllSubmenuControls();

                    this.Dispatcher.Invoke(new Action(() =>
                {
                    HandleExternalAppCmdWhiteorTransferentBoard(externalAppCmdEventArgs);

                }), System.Windows.Threading.DispatcherPriority.Background);
                    break;
                // Touch-pen query is called directly, like the unsaved-data query.
                case ExternalAppCommands.WMAPP1073_TouchPenorOthersCommand:
                    HideAllSubmenuControls();

                    HandleExternalAppCmdTouchPenorOthers(externalAppCmdEventArgs);
                    break;
                // Close all boards without removing data skips HideAllSubmenuControls and runs on
                // the calling thread.
                case ExternalAppCommands.WMAPP108_CloseAllBoardWithoutRemovingDataCommand:
                    HandleExternalAppCmdForceCloseOpenedBoard("Reboot");
                    break;
                // Opening a whiteboard file queues the board creation at Normal priority and sets
                // ReturnValue to 1 at once. The sender is told the command was accepted before the
                // board exists.
                case ExternalAppCommands.WMCOPYDATA_OpenWhiteboardFileCommand:
                    this.ActivateWindow();

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        HandleExternalAppCmdCreateBoard(false, externalAppCmdEventArgs);
                    }), System.Windows.Threading.DispatcherPriority.Normal);
                    // IntPtr(1) means accepted; failures inside the queued work cannot change this
                    // reply.
                    externalAppCmdEventArgs.ReturnValue = new IntPtr(1);
                    break;
                // Transparent-board file open is the same, except that this window is not
                // activated first.
                case ExternalAppCommands.WMCOPYDATA_OpenTransparentBoardFileCommand:
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        HandleExternalAppCmdCreateBoard(true, externalAppCmdEventArgs);
                    }), System.Windows.Threading.DispatcherPriority.Normal);
                    externalAppCmdEventArgs.ReturnValue = new IntPtr(1);
                    break;
                // Pen-object paste from a file path is queued at Background priority and replies
                // 1.
                case ExternalAppCommands.WMCOPYDATA_PastePenObjectCommand:
                    HideAllSubmenuControls();
                    this.ActivateWindow();

                    this.Dispatcher.BeginInvoke(new Action(() =>
                     {
                         HandleExternalAppCmdPenObject(externalAppCmdEventArgs.FilePath);
                     }), System.Windows.Threading.DispatcherPriority.Background);
                    externalAppCmdEventArgs.ReturnValue = new IntPtr(1);
                    break;
                // Image-file paste is queued without activating the window.
                case ExternalAppCommands.WMCOPYDATA_PasteImageFileCommand:
                    HideAllSubmenuControls();

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        HandleExternalAppCmdImageObject(externalAppCmdEventArgs.FilePath);
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    externalAppCmdEventArgs.ReturnValue = new IntPtr(1);
                    break;
                // Image-file import goes to the App's active window, which may not be this one. It
                // is captured before queuing. If it is null nothing is queued, but ReturnValue is
                // still 1.
                case ExternalAppCommands.WMCOPYDATA_ImportImageFilesCommand:
                    {
                        // Captured now, so a later change of active window does not redirect the
                        // queued import.
                        MainWindow mw = (Application.Current as App).ActiveWindow;
                        // The null check covers only the BeginInvoke; the reply below is set
                        // either way.
                        if (mw != null)
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                mw.HandleExternalAppCmdImportImageFiles(externalAppCmdEventArgs.FilePath);
                            }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                    // Reply 1 regardless of whether an active window was found.
                    externalAppCmdEventArgs.ReturnValue = new IntPtr(1);

                    break;
                // Pasting an image file to a whiteboard uses the same handler as the plain image
                // paste, with true as the second argument.
                case ExternalAppCommands.WMCOPYDATA_PasteImageFiletoWhiteBoardCommand:
                    HideAllSubmenuControls();

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        HandleExternalAppCmdImageObject(externalAppCmdEventArgs.FilePath, true);
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    externalAppCmdEventArgs.ReturnValue = new IntPtr(1);
                    break;
                // Opening a wide-board file creates a multi-board through the active window. Here
                // ActiveWindow is read inside the lambda when it runs, not captured in advance.
                case ExternalAppCommands.WMCOPYDATA_OpenWideBoardFileCommand:
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        (Application.Current as App).ActiveWindow.HandleExternalAppCmdCreateMultiBoard(externalAppCmdEventArgs);
                    }),
                            System.Windows.Threading.DispatcherPriority.Background);
                    externalAppCmdEventArgs.ReturnValue = new IntPtr(1);
                    break;
                // Opening a multi-board file activates the current active window first, then
                // queues the same creation as the wide-board case.
                case ExternalAppCommands.WMCOPYDATA_OpenMultiBoardFileCommand:
                    (Application.Current as App).ActiveWindow.ActivateWindow();
                    // ActiveWindow is read again when the action runs and may differ from the
                    // window activated just above.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        (Application.Current as App).ActiveWindow.HandleExternalAppCmdCreateMultiBoard(externalAppCmdEventArgs);
                    }),
                             System.Windows.Threading.DispatcherPriority.Background);
                    externalAppCmdEventArgs.ReturnValue = new IntPtr(1);
                    break;
                // Whiteboard save: the path is given the Swsx extension if it has none, then
                // checked. A failed check replies Zero and nothing is queued. A passed check
                // queues the save and replies 1.
                case ExternalAppCommands.WMCOPYDATA_SaveWhiteboardCommand:
                    {
                        // Appends "." plus the lowercased enum name. For example "board" becomes
                        // "board.swsx". The path is written back into the arguments, so the queued
                        // save uses the extended path.
                        if (!Path.HasExtension(externalAppCmdEventArgs.FilePath))
                            externalAppCmdEventArgs.FilePath += '.' + Sharp.RenbeTix.SHPenData.Types.FileTypes.Swsx.ToString().ToLower();

                        // CheckExtForCopyDataCmdSave decides, with the expected file type, whether
                        // the path is acceptable; false stops the save.
                        if (!CheckExtForCopyDataCmdSave(externalAppCmdEventArgs.FilePath, Sharp.RenbeTix.SHPenData.Types.FileTypes.Swsx))
                        {
                            externalAppCmdEventArgs.ReturnValue = IntPtr.Zero;
                            break;
                        }

                        // Queued at Background priority, so the reply below is sent before the
                        // save runs.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            HandleWMCopyDataCmdSave(sender, externalAppCmdEventArgs.FilePath,
                            externalAppCmdEventArgs, Sharp.RenbeTix.SHPenData.Types.FileTypes.Swsx);
                        }), System.Windows.Threading.DispatcherPriority.Background);
                        // 1 only means the path passed the check and the save was queued.
                        externalAppCmdEventArgs.ReturnValue = new IntPtr(1);
                        break;
                    }
                // Transparent-board save: the same steps as the whiteboard save, using
                // FileTypes.Swso, so "board" becomes "board.swso".
                case ExternalAppCommands.WMCOPYDATA_SaveTransparentBoardCommand:
                    {
                        if (!Path.HasExtension(externalAppCmdEventArgs.FilePath))
                            externalAppCmdEventArgs.FilePath += '.' + Sharp.RenbeTix.SHPenData.Types.FileTypes.Swso.ToString().ToLower();

                        if (!CheckExtForCopyDataCmdSave(externalAppCmdEventArgs.FilePath, Sharp.RenbeTix.SHPenData.Types.FileTypes.Swso))
                        {
                            externalAppCmdEventArgs.ReturnValue = IntPtr.Zero;
                            break;
                        }

                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            HandleWMCopyDataCmdSave(sender, externalAppCmdEventArgs.FilePath,
                            externalAppCmdEventArgs, Sharp.RenbeTix.SHPenData.Types.FileTypes.Swso);
                        }), System.Windows.Threading.DispatcherPriority.Background);
                        externalAppCmdEventArgs.ReturnValue = new IntPtr(1);
                        break;
                    }
                // Sets the background from the given file path; queued, and replies 1 at once.
                case ExternalAppCommands.WMCOPYDATA_SetBackground:
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        HandleExternalAppCmdSetBackground(externalAppCmdEventArgs.FilePath);
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    externalAppCmdEventArgs.ReturnValue = new IntPtr(1);
                    break;
                // The whole open-new-board-with-background decision runs later on the dispatcher;
                // ReturnValue is 1 whatever it decides. Outside Normal mode, a warning is shown
                // for WideBoard or Tokoroten mode, and no board is created.
                case ExternalAppCommands.WMCOPYDATA_OpenNewBoardSetBackground:
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Normal mode is the only mode in which a new whiteboard may be created
                        // here.
                        if (App.AppMode.Normal ==
                            (Application.Current as App).ApplicationMode)
                        {
                            // A new whiteboard is created only while the open count is below
                            // MaxWhiteBoards. For example, with a maximum of 3 and 2 open, the
                            // background is set and a third board is created; with 3 open, the
                            // user is asked instead.
                            if ((Application.Current as App).whiteBoardList.Count <
                                MainTab.currentSettings.PensoftAppSettings.MaxWhiteBoards)
                            {
                                HandleExternalAppCmdSetBackground(externalAppCmdEventArgs.FilePath);
                                CreateWhiteBoard(false, "", Sharp.RenbeTix.SHPenData.Types.FileTypes.Swsx, Sharp.RenbeTix.SHPenData.Types.OpenTypes.None);
                            }
                            else
                            {
                                // At the limit, the last active whiteboard window is brought
                                // forward so the question appears over it.
                                MainWindow lastWindow = (Application.Current as App).LastActiveWhiteBoardWindow;
                                lastWindow.ActivateWindow();
                                string message = Properties.Resources.ResourceManager.GetString("MaxWhiteBoard");

                                // A maximum of exactly 1 uses the WhiteBoardAModel message instead
                                // of the general MaxWhiteBoard text.
                                if (1 == MainTab.currentSettings.PensoftAppSettings.MaxWhiteBoards)
                                    message = Properties.Resources.WhiteBoardAModel;

                                // On Yes, the background is set, the last window is marked to
                                // create a new window, and its exit routine is started. On No,
                                // nothing changes.
                                if (MessageBoxResult.Yes == Globals.ShowPensoftMessage(message, MessageBoxButton.YesNo, MessageBoxImage.Question, (Application.Current as App).ActiveWindow,-1))
                                {
                                    HandleExternalAppCmdSetBackground(externalAppCmdEventArgs.FilePath);
                                    // createNewWindow is set before ExitWindowFormalities so that
                                    // the exit routine sees it.
                                    lastWindow.createNewWindow = true;
                                    lastWindow.ExitWindowFormalities();
                                }
                            }
                        }
                        else
                        {
                            (Application.Current as App).ActiveWindow.ActivateWindow();
                            // WideBoard mode warns with CloseWideBoard and Tokoroten mode with
                            // CloseMultiBoard. Any other non-Normal mode shows nothing.
                            if (App.AppMode.WideBoard ==
                                 (Application.Current as App).ApplicationMode)
                            {
                                Globals.ShowPensoftMessage(Properties.Resources.CloseWideBoard, MessageBoxButton.OK, MessageBoxImage.Warning, (Application.Current as App).ActiveWindow,-1);
                            }
                            else if (App.AppMode.Tokoroten ==
                                (Application.Current as App).ApplicationMode)
                            {
                                Globals.ShowPensoftMessage(Properties.Resources.CloseMultiBoard, MessageBoxButton.OK, MessageBoxImage.Warning, (Application.Current as App).ActiveWindow,-1);
                            }
                        }
                    }), System.Windows.Threading.DispatcherPriority.Background);

                    // Set before the queued decision runs, so even a refused or cancelled board
                    // creation replies 1.
                    externalAppCmdEventArgs.ReturnValue = new IntPtr(1);
                    break;
                // PDF save runs directly on the calling thread. This case sets no ReturnValue
                // itself, so the sender receives whatever value it holds after SavePDFCommand
                // returns.
                case ExternalAppCommands.WMCOPYDATA_SavePDFCommand:
                    SavePDFCommand(sender, externalAppCmdEventArgs);
                    break;

                // Add-to-current-sheet: the file path must pass CheckExtForAddToSheetCmd,
                // otherwise the reply is Zero. On success the work is queued at Normal priority
                // and the reply is 1.
                case ExternalAppCommands.WMCOPYDATA_AddToCurrentSheetCommand:
                    if (!CheckExtForAddToSheetCmd(externalAppCmdEventArgs.FilePath))
                    {
                        externalAppCmdEventArgs.ReturnValue = IntPtr.Zero;
                        break;
                    }

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        HandleExternalAppCmdAddSheet(externalAppCmdEventArgs);
                    }), System.Windows.Threading.DispatcherPriority.Normal);
                    externalAppCmdEventArgs.ReturnValue = new IntPtr(1);
                    break;
                // Close-with-PDF-save shares SavePDFCommand, passing true as the extra argument.
                // As with the plain PDF save, this case sets no ReturnValue itself.
                case ExternalAppCommands.WMCOPYDATA_CloseApplicationWithSavePDFCommand:
                    SavePDFCommand(sender, externalAppCmdEventArgs, true);
                    break;
            }
        }
    }
}
