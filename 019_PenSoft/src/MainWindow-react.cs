/*
 * Handles commands that arrive from an external launcher application and turns them into board
 * actions: saving to PDF, creating, opening or activating whiteboard and transparent boards,
 * adding sheets, clearing a sheet, switching selection modes, pasting, inserting text and opening
 * settings. CheckBoardCanCreate and IsPerformingAnyOperation are gate checks that decide from the
 * application mode, the command type and the board's current activity whether a command may
 * proceed. Board-level handlers share the application-wide whiteBoardList and transparentBoardList
 * to decide whether to reuse an existing window or open a new one. Square-menu handlers follow one
 * order: get the current square menu, load all of its submenu controls, find the submenu by its
 * mode, then set mode, cursor, button background and PrimaryMode before re-engaging the stylus.
 */
using System;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using CustomizeSettingsTool;
using PenSoft.Properties;
using PenSoft.UtilityWindows;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using SquareMenu;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using Cursors = System.Windows.Input.Cursors;
using FontFamily = System.Windows.Media.FontFamily;
using FontWeight = System.Windows.FontWeight;
using Image = System.Windows.Controls.Image;
using MenuItem = System.Windows.Controls.MenuItem;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// CloseApplication Without Confirmation
        /// </summary>
        private void CloseApplicationWithoutConfirmation()
        {
            // Submenus are hidden and the window activated first so the close starts from a plain,
            // focused board. Clearing the edited status before Close means the closing sequence
            // sees no pending edits to ask about.
            HideAllSubmenuControls();
            ActivateWindow();
            noteController.ClearEditedStatus();
            Close();
        }

        /// <summary>
        /// Replies to a save-as-PDF command through externalAppCmdEventArgs.ReturnValue: zero when
        /// the path's extension is rejected, 1 once the save has been queued. The reply only means
        /// the command was accepted, because the save itself runs later on the dispatcher. With
        /// isToCloseApplication set, the window closes without confirmation after that queued save.
        /// </summary>
        private void SavePDFCommand(object sender, ExternalAppCommandHandlerEventArgs externalAppCmdEventArgs, bool isToCloseApplication = false)
        {            
            const int Ok = 1;

            // A path with no extension gets the lower-cased enum name appended. For example
            // "D:\out\lesson" becomes "D:\out\lesson.pdf", while "D:\out\lesson.png" is left
            // unchanged and then goes to the extension check below.
            if (!Path.HasExtension(externalAppCmdEventArgs.FilePath))
            {
                externalAppCmdEventArgs.FilePath = externalAppCmdEventArgs.FilePath + '.' + FileTypes.Pdf.ToString().ToLower();
            }

            if (!CheckExtForCopyDataCmdSave(externalAppCmdEventArgs.FilePath, FileTypes.Pdf))
            {
                externalAppCmdEventArgs.ReturnValue = IntPtr.Zero;
                return;
            }

            // The save and the optional close run together in one Background-priority dispatcher
            // action, so the close always follows the save. The handler itself returns at once
            // without waiting for either.
            Dispatcher.BeginInvoke(new Action(()
                =>
            {
                HandleWMCopyDataCmdSave(sender, externalAppCmdEventArgs.FilePath, externalAppCmdEventArgs, FileTypes.Pdf);
                if (isToCloseApplication)
                {
                    CloseApplicationWithoutConfirmation();
                }
            }), DispatcherPriority.Background, null);
            // Sets return value
            externalAppCmdEventArgs.ReturnValue = (IntPtr)Ok;
        }

        /// <summary>
        /// If the board type is transparent, it brings the already active transparent board to top.
        /// </summary>
        /// <param name="isTransparent"></param>
        /// <param name="externalAppCmdEventArgs"></param>
        private void HandleExternalAppActivateExistingTransparentBoard(bool isTransparent, ExternalAppCommandHandlerEventArgs externalAppCmdEventArgs)
        {
            // Only a transparent board request is served here; for a whiteboard request the method
            // does nothing.
            if (isTransparent)
            {
                // The board looked up is entry 0 of the application's transparentBoardList. If
                // that element is not hosted in a MainWindow, the as-cast gives null and nothing
                // happens.
                MainWindow transparentWindow =
                    Window.GetWindow(((App)Application.Current).transparentBoardList[0]) as MainWindow;
                if (transparentWindow != null)
                {
                    // Resizing is allowed only while the window is moved to the left edge of the
                    // monitor holding the command location and maximized, then it is locked to
                    // NoResize again. The position comes from CheckMonitorWrtLocation, so Top is
                    // always 0.
                    transparentWindow.ResizeMode = System.Windows.ResizeMode.CanResize;
                    var point = CheckMonitorWrtLocation(externalAppCmdEventArgs);
                    transparentWindow.Left = point.X;
                    transparentWindow.Top = point.Y;
                    transparentWindow.ActivateWindow();

                    transparentWindow.MaximizeWindow();
                    transparentWindow.ResizeMode = System.Windows.ResizeMode.NoResize;
                }
            }
        }


        /// <summary>
        /// checks if Board can create or not.
        /// </summary>
        /// <param name="externalAppCmdEventArgs"></param>
        /// <returns></returns>
        private static bool CheckBoardCanCreate(ExternalAppCommandHandlerEventArgs externalAppCmdEventArgs)
        {
            // The result starts as true, so any application mode not tested below, or any command
            // type not listed for a mode, is allowed.
            var response = true;   
            // In Normal mode the multi-board and wide-board open commands are refused straight
            // away. Returning here skips the mode checks that follow.
            if (App.AppMode.Normal == ((App)Application.Current).ApplicationMode)
            {
                if (ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_OpenMultiBoardFileCommand ==
                    externalAppCmdEventArgs.ExternalAppCommandType ||
                    ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_OpenWideBoardFileCommand ==
                    externalAppCmdEventArgs.ExternalAppCommandType)
                {
                    response = false;
                    return response;
                }
            }

            // In Tokoroten mode, opening a whiteboard, transparent board or wide board, and
            // activating a transparent board, are refused. Other command types stay allowed.
            if (App.AppMode.Tokoroten == ((App)Application.Current).ApplicationMode)
            {
                if (ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_OpenWhiteboardFileCommand ==
                    externalAppCmdEventArgs.ExternalAppCommandType ||
                    ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_OpenTransparentBoardFileCommand ==
                    externalAppCmdEventArgs.ExternalAppCommandType ||
                    ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_OpenWideBoardFileCommand ==
                    externalAppCmdEventArgs.ExternalAppCommandType ||
                    ExternalAppCommandHandler.ExternalAppCommands.WMAPP104_ActivateTransparentBoardCommand ==
                    externalAppCmdEventArgs.ExternalAppCommandType)
                {
                    response = false;
                }
            }
            else if(App.AppMode.WideBoard == ((App)Application.Current).ApplicationMode)
            {
                // In WideBoard mode the result is true unless the command is a multi-board open,
                // whiteboard open, transparent board open or transparent-board activation. For
                // example, a wide-board open gives true, while a whiteboard open gives false.
                response = ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_OpenMultiBoardFileCommand !=
                            externalAppCmdEventArgs.ExternalAppCommandType &&
                            ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_OpenWhiteboardFileCommand !=
                            externalAppCmdEventArgs.ExternalAppCommandType &&
                            ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_OpenTransparentBoardFileCommand !=
                            externalAppCmdEventArgs.ExternalAppCommandType &&
                            !(ExternalAppCommandHandler.ExternalAppCommands.WMAPP104_ActivateTransparentBoardCommand ==
                            externalAppCmdEventArgs.ExternalAppCommandType);
            }
            return response;
        }

        /// <summary>
        /// IsPerformingAnyOperation
        /// </summary>
        /// <param name="externalAppCmdEventArgs"></param>
        /// <returns></returns>
        private bool IsPerformingAnyOperation(ExternalAppCommandHandlerEventArgs externalAppCmdEventArgs)
        {
            // Returns true when the board is busy with something a command should not interrupt.
            // The checks run in order: active erasing, pen or mouse capture, shape or text
            // editing, multitouch mode, an open dialog or message, Tokoroten-wide state, a named
            // external process, and finally a pending window move.
            var response = false;
            foreach (var key in inputdynamicRenderer.outrendererDict.Keys)
            {
                // An erase counts as in progress when an eraser flag equals 1 and its st
                // collection holds items, either for a renderer in outrendererDict or for the
                // mouse eraser control.
                if(inputdynamicRenderer.outrendererDict[key].EraserFlag==1 && inputdynamicRenderer.outrendererDict[key].st.Count>0 || drawingCanvas.MouseOutputControlForEraser.EraserFlag == 1 && drawingCanvas.MouseOutputControlForEraser.st.Count > 0)
                        {
                            response = true;
                        }
            }
            bool isShapePanelReadyToShow =false ,isStrayDevicePresent =false;
            // With BigPad2 pen mode on, every square menu in the application is checked, and stray
            // pen devices count when their st collection is not empty and Isusing is set.
            // Otherwise only this window's localSquareMenu is checked.
            if(IsBigPad2PenOn)
            {
                // A square menu is busy while it is drawing a shape, holds a text box, or has a
                // lasso selection line.
                isShapePanelReadyToShow = ((App)Application.Current).squareMenuList.Any(p => p.Value != null && (p.Value.isDrawingShape || p.Value.textBox != null || p.Value.squareMenuControl.LassoSelectionLine != null));
                foreach (var key in inputdynamicRenderer.outrendererDictforAPIPenId)
                {
                    if(key.Value.st.Count>0 && key.Value.Isusing)
                        isStrayDevicePresent = true;
                }
            }
            else
            {
                isShapePanelReadyToShow = (localSquareMenu.isDrawingShape || localSquareMenu.textBox != null || localSquareMenu.squareMenuControl.LassoSelectionLine != null);

            }
                    if (drawingCanvas.drawingCanvas.IsStylusCaptured || drawingCanvas.drawingCanvas.IsMouseCaptured || response || isShapePanelReadyToShow || multitouchCanvas.MultiTouchModeEnabled ||isStrayDevicePresent)
                        return true;

            // These lookups use the windows' types, so the variable names do not describe them:
            // the first finds an open SheetSizeSelectionWindow and the second an ImageTrimWindow.
            // Each blocks only while it is the active window.
            Window windowClosingDialog =
                            Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x is SheetSizeSelectionWindow);
            Window windowFileDialog =
                            Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x is ImageTrimWindow);


            // Blocks on a displayed message, a magnifier panel being moved, an active zoom window,
            // selection rectangles on the UI canvas, an active dialog found above, or a visible
            // save/exit control.
            if (Globals.isMessageDisplayed ||
                (MagnifierPanel.Visibility == Visibility.Visible && MagnifierPanel.IsMagnifierPanelMoving) ||
                ((zoomWnd != null) && zoomWnd.IsActive) || UICanvas.IsSelectionRectanglesPresent() ||
                (windowClosingDialog != null && windowClosingDialog.IsActive) ||
                (windowFileDialog != null && windowFileDialog.IsActive) ||
                (SaveExitControl != null && SaveExitControl.Visibility == Visibility.Visible))
            {
                return true;
            }

            // Tokoroten mode also looks across every view in tokorotenViews. Any view showing its
            // save/exit control or its settings panel counts as busy, and so does the active
            // window's visible dummy page canvas.
            if (App.AppMode.Tokoroten == ((App)Application.Current).ApplicationMode)
            {
                var isunSavedpageExist =
                    TokorotenMultipageController.tokorotenViews.Values.ToList()
                        .Any(win => win.SaveExitControl.Visibility == Visibility.Visible);
                var isPropertiesSettingsWindowOpen =
                    TokorotenMultipageController.tokorotenViews.Values.ToList().Any(
                        win => win.penSoftSettings != null && win.penSoftSettings.Visibility == Visibility.Visible);

                if (Globals.isMessageDisplayed ||
                    (MagnifierPanel.Visibility == Visibility.Visible && MagnifierPanel.IsMagnifierPanelMoving) ||
                    ((zoomWnd != null) && zoomWnd.IsActive) || UICanvas.IsSelectionRectanglesPresent() ||
                    (windowClosingDialog != null && windowClosingDialog.IsActive) ||
                    (windowFileDialog != null && windowFileDialog.IsActive) || isunSavedpageExist ||
                    isPropertiesSettingsWindowOpen ||
                    ((App)Application.Current).ActiveWindow.DummyPageCanvas.Visibility == Visibility.Visible)
                {
                    return true;
                }
            }

            // The board also counts as busy while any process with this exact name is running.
            if (System.Diagnostics.Process.GetProcessesByName("SPSCreateMail").Length != 0)
            {
                return true;
            }

            // Only for a non-transparent window in Normal state that has recorded a move. The move
            // flag is reset here as a side effect, so only the first check after a move sees it.
            if (isWindowMoving && !isTransparent && !Globals.IsMichigan2STB() && WindowState == WindowState.Normal)
            {
                isWindowMoving = false;
                var isOperationValid = true;
                // After a move, a whiteboard-open command is refused in Tokoroten and WideBoard
                // modes, and a maximize command is refused in Normal mode. The method returns true
                // (busy) for exactly those refused cases.
                if (((App)Application.Current).ApplicationMode == App.AppMode.Tokoroten ||
                    ((App)Application.Current).ApplicationMode == App.AppMode.WideBoard)
                {
                    if (ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_OpenWhiteboardFileCommand ==
                        externalAppCmdEventArgs.ExternalAppCommandType)
                    {
                        isOperationValid = false;
                    }
                }
                if (App.AppMode.Normal == ((App)Application.Current).ApplicationMode)
                {
                    if (ExternalAppCommandHandler.ExternalAppCommands.WMAPP10159_MaximizeCommand ==
                    externalAppCmdEventArgs.ExternalAppCommandType)
                    {
                        isOperationValid = false;
                    }
                }
                return !isOperationValid;
            }

            return false;
        }

        private void extAppLaunchControl_OnExtAppLaunchPropertyChanged(object sender, BaseSMSubmenuPropertyChangedEventArgs e)
        {
            // Both casts use as, so the sender must be an ExtAppLaunchControl and the args must be
            // ExtAppLaunchControlEventArgs. The square menu is found through the control's ID.
            var launchControl = sender as ExtAppLaunchControl;
            var extArgs = e as ExtAppLaunchControlEventArgs;
            var idTobeClosed = launchControl.GetID();
            var currentSqMenu = RetrieveSquareMenu(idTobeClosed);

            // Acts only on a close notification for a square menu that can still be found. It
            // zooms that menu out, then unloads its external-application-launch submenu.
            if (extArgs.IsClosing && currentSqMenu != null)
            {
                currentSqMenu.squareMenuControl.ZoomOut();
                currentSqMenu.subMenuControlList[Squaremenu.SubSquareMenu.ExternalApplicationLaunch].UnloadSubmenu();
            }
        }

        public void ExternalAppCmdHandlerSendMessage(int messageToSend)
        {
            // If no external command handler has been set up, the message is dropped without any
            // notice.
            if (externalAppCommandHandler != null)
            {
                externalAppCommandHandler.PostMessageToLauncher(messageToSend);
            }
        }

        /// <summary>
        /// Handles ZOOM IN externalAppCommand from Bigpad
        /// </summary>
        private void HandleExternalAppCmdZoomIn()
        {
            // Zoom-in is applied only to whiteboards; a transparent board ignores the command.
            if (!IsTransparent)
            {   
                multitouchCanvas.ExternalAppCmdPageZoomIn();
            }
        }

        /// <summary>
        /// Handles WMCommands for Bigpad2. Brings the board window to top.
        /// </summary>
        /// <param name="isTransparentBoardParam"></param>
        /// <param name="externalAppCmdEventArgs"></param>
        private void HandleExternalAppCmdActivateBigpad2Window(bool isTransparentBoardParam, ExternalAppCommandHandlerEventArgs externalAppCmdEventArgs)
        {
            int count = 0;
            int transcount = 0;
            count = ((App)Application.Current).whiteBoardList.Count;
            transcount = ((App)Application.Current).transparentBoardList.Count;
            // For a transparent request: with no transparent board, a new one is created.
            // Otherwise the shared handler's event args are retyped to
            // WMAPP104_ActivateExistingTransparentBoard and published again, so the existing board
            // is handled by whatever subscribes to that event.
            if (isTransparentBoardParam)
            {
                if (transcount == 0)
                {
                    HandleExternalAppCreateTransparentBoard(externalAppCmdEventArgs);
                }
                else
                {
                    externalAppCommandHandler.externalAppCommandHandlerEventArgs.ExternalAppCommandType = ExternalAppCommandHandler.ExternalAppCommands.WMAPP104_ActivateExistingTransparentBoard;
                    externalAppCommandHandler.PublishExternalAppCommandReceivedEvent(externalAppCommandHandler.externalAppCommandHandlerEventArgs);
                }
            }
            else
            {
                // For a whiteboard request: with no whiteboard, an empty Swsx board opens.
                // Otherwise the last active whiteboard is brought forward, and its state-change
                // handling runs if it is not maximized.
                if (count == 0)
                {
                    OpenFileInNewWindow(false, string.Empty, FileTypes.Swsx, OpenTypes.None);
                }
                else
                {
                    MainWindow win=((App)Application.Current).LastActiveWhiteBoardWindow;
                    if (win != null)
                    {
                        win.ActivateWindow();

                        if (win.WindowState == WindowState.Normal)
                            win.WindowStateChanged();

                        // The window is moved to the command's location and maximized only when
                        // Globals.IsValid104WparamValue accepts the X coordinate. Otherwise it
                        // keeps its current position.
                        if(Globals.IsValid104WparamValue(externalAppCmdEventArgs.Location.X))
                        {
                           win.Left = externalAppCmdEventArgs.Location.X;
                           win.Top = externalAppCmdEventArgs.Location.Y;
                            win.MaximizeWindow();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles wm commands for bigpad1.5
        /// </summary>
        /// <param name="externalAppCmdEventArgs"></param>
        private void HandleExternalAppCreateTransparentBoard(ExternalAppCommandHandlerEventArgs externalAppCmdEventArgs)
        {
            // The window is created at the left edge of the monitor holding the command location.
            // It is then sized to the work area of the monitor at that position, so it fills the
            // usable screen rather than the full bounds.
            var point = CheckMonitorWrtLocation(externalAppCmdEventArgs);
            MainWindow transparentBoardWindow = new MainWindow(true, string.Empty,
                                                  FileTypes.Swso, OpenTypes.Import, point);
            Rect rect = Globals.GetCurrentMonitorWorkAreaForLocation(transparentBoardWindow.Left, transparentBoardWindow.Top, transparentBoardWindow);
            transparentBoardWindow.Width = rect.Width;
            transparentBoardWindow.Height = rect.Height;
            SetTransparentBoardProperties(string.Empty, FileTypes.Swso, false, transparentBoardWindow);
        }


        /// <summary>
        /// CheckMonitorWrtLocation
        /// </summary>
        /// <param name="externalAppCmdEventArgs"></param>
        /// <returns></returns>
        private Point CheckMonitorWrtLocation(ExternalAppCommandHandlerEventArgs externalAppCmdEventArgs)
        {
            // Returns the X of the left edge of the screen whose bounds contain the command
            // location, with Y always 0. If several screens contain it, the last one in AllScreens
            // wins. If none does, the result is (0,0).
            var point = new Point();
            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                var rect = screen.Bounds;
                // The location is cut to integers for the pixel-rectangle test, so for example X
                // 1919.7 is tested as 1919.
                if (rect.Contains((int)externalAppCmdEventArgs.Location.X, (int)externalAppCmdEventArgs.Location.Y))
                {
                    rect = screen.Bounds;
                    point = new Point(rect.X, 0);
                }
            }
            return point;
        }

        /// <summary>
        /// Handles WMCommands for bigpad1.5 and Bigpad2. To create a new Board.
        /// </summary>
        /// <param name="isTransparentBoardParam"></param>
        /// <param name="externalAppCmdEventArgs"></param>
        private void HandleExternalAppCmdCreateBoard(bool isTransparentBoardParam, ExternalAppCommandHandlerEventArgs externalAppCmdEventArgs)
        {
            // The extension check is wrapped so that a path which Path.GetExtension or Equals
            // cannot handle leaves isXmlFile false. Such a path is then judged by the empty and
            // File.Exists tests instead.
            bool isXmlFile = false;
            try
            {
                isXmlFile = Path.GetExtension(externalAppCmdEventArgs.FilePath).Equals(".xml");
            }
            catch (System.Exception)
            {
            }
            // Only an existing, non-.xml file is opened with its type. An empty, missing or .xml
            // path falls to the else branch, which opens a blank board of the requested kind.
            if (!(String.IsNullOrEmpty(externalAppCmdEventArgs.FilePath)) && File.Exists(externalAppCmdEventArgs.FilePath) && !isXmlFile)
            {
                var selectedFileType = FileTypes.Unknown;
                // The extension is lower-cased before matching, so "Lesson.JPG" maps to Jpeg and
                // ".tif" and ".tiff" both map to Tiff. An extension not listed stays Unknown and
                // is still passed on to the open.
                switch (Path.GetExtension(externalAppCmdEventArgs.FilePath).ToLowerInvariant())
                {
                    case ".swsx": selectedFileType = FileTypes.Swsx; break;
                    case ".sws": selectedFileType = FileTypes.Sws; break;
                    case ".swso": selectedFileType = FileTypes.Swso; break;
                    case ".png": selectedFileType = FileTypes.Png; break;
                    case ".jpeg":
                    case ".jpg": selectedFileType = FileTypes.Jpeg; break;
                    case ".tif":
                    case ".tiff": selectedFileType = FileTypes.Tiff; break;
                    case ".bmp": selectedFileType = FileTypes.Bmp; break;
                    case ".pdf": selectedFileType = FileTypes.Pdf; break;
                }
                // Transparent boards refuse Pdf, Swsx and Sws files with an error message.
                // Whiteboards refuse Swso, so each board kind only takes its own note format plus
                // images and any Unknown type.
                if (isTransparentBoardParam)
                {
                    switch (selectedFileType)
                    {
                        case FileTypes.Pdf:
                        case FileTypes.Swsx:
                        case FileTypes.Sws:
                            Globals.ShowPensoftMessage(Properties.Resources.InvalidFileFormat,
                                                       MessageBoxButton.OK,
                                                       MessageBoxImage.Hand,
                                                       ((App)Application.Current).ActiveWindow);
                            return;
                    }
                }

                if (!isTransparentBoardParam && (selectedFileType == FileTypes.Swso))
                {
                    Globals.ShowPensoftMessage(Properties.Resources.InvalidFileFormat,
                                               MessageBoxButton.OK,
                                               MessageBoxImage.Hand,
                                               ((App)Application.Current).ActiveWindow);
                    return;
                }

                // The path and type are stored in the window's fileToOpen and fileTypeToOpen
                // fields before the open. IsBlockingToSleep stays true until OpenFileInNewWindow
                // returns.
                fileToOpen = externalAppCmdEventArgs.FilePath;

                fileTypeToOpen = selectedFileType;
                IsBlockingToSleep = true;

                // Boards that exist before the open are recorded here, so that Except below picks
                // out only the boards the open has just created.
                var boards = ((App)Application.Current).whiteBoardList.Values.Concat(((App)Application.Current).transparentBoardList.Values).ToList();
                OpenFileInNewWindow(isTransparentBoardParam,
                            fileToOpen,
                            fileTypeToOpen,
                            OpenTypes.Import,
                            externalAppCmdEventArgs.isCustomFile,
                            externalAppCmdEventArgs.IsNoOverwrite);
                // As at a first start with -nooverwrite, the board the file opened on keeps no
                // path to save back to (a board it replaces later, after the save prompt, gets
                // isNoOverwrite and is cleared in Window_Closing).
                if (externalAppCmdEventArgs.IsNoOverwrite)
                    foreach (MainWindow board in ((App)Application.Current).whiteBoardList.Values.Concat(((App)Application.Current).transparentBoardList.Values).Except(boards))
                        board.openedfilePath = string.Empty;

                IsBlockingToSleep = false;
            }
            else
            {
                OpenFileInNewWindow(isTransparentBoardParam, string.Empty, FileTypes.Unknown,
                                    OpenTypes.None);
            }
        }

        /// <summary>
        /// Handles WMCommands for bigpad1.5 and bigpad2. To add a new sheet.
        /// </summary>
        /// <param name="externalAppCmdEventArgs"></param>
        private void HandleExternalAppCmdAddSheet(ExternalAppCommandHandlerEventArgs externalAppCmdEventArgs)
        {
            // Unlike board creation, this path has no existence or .xml check. The mapped type,
            // including Unknown, goes straight to OpenAndMergeNote, which merges into this board
            // using its own transparent setting.
            var selectedFileType = FileTypes.Unknown;
            switch (Path.GetExtension(externalAppCmdEventArgs.FilePath).ToLowerInvariant())
            {
                case ".swsx": selectedFileType = FileTypes.Swsx; break;
                case ".sws": selectedFileType = FileTypes.Sws; break;
                case ".swso": selectedFileType = FileTypes.Swso; break;
                case ".png": selectedFileType = FileTypes.Png; break;
                case ".jpeg":
                case ".jpg": selectedFileType = FileTypes.Jpeg; break;
                case ".tif":
                case ".tiff": selectedFileType = FileTypes.Tiff; break;
                case ".bmp": selectedFileType = FileTypes.Bmp; break;
                case ".pdf": selectedFileType = FileTypes.Pdf; break;
            }
            OpenAndMergeNote(externalAppCmdEventArgs.FilePath, selectedFileType, IsTransparent);
        }

        /// <summary>
        /// Handles WMCommands for bigpad2. To create a new Board .
        /// </summary>
        /// <param name="externalAppCmdEventArgs"></param>
        private void HandleExternalAppCmdCreateMultiBoard(ExternalAppCommandHandlerEventArgs externalAppCmdEventArgs)
        {
            // Same .xml guard as board creation. Here the board is always a whiteboard, and the
            // file is opened with OpenTypes.None rather than Import.
            bool isXmlFile = false;
            try
            {
                isXmlFile = Path.GetExtension(externalAppCmdEventArgs.FilePath).Equals(".xml");
            }
            catch (System.Exception)
            {
            }
            if (!(String.IsNullOrEmpty(externalAppCmdEventArgs.FilePath)) && File.Exists(externalAppCmdEventArgs.FilePath) && !isXmlFile)
            {
                var selectedFileType = FileTypes.Unknown;
                switch (Path.GetExtension(externalAppCmdEventArgs.FilePath).ToLowerInvariant())
                {
                    case ".swsx": selectedFileType = FileTypes.Swsx; break;
                    case ".sws": selectedFileType = FileTypes.Sws; break;
                    case ".swso": selectedFileType = FileTypes.Swso; break;
                    case ".png": selectedFileType = FileTypes.Png; break;
                    case ".jpeg":
                    case ".jpg": selectedFileType = FileTypes.Jpeg; break;
                    case ".tif":
                    case ".tiff": selectedFileType = FileTypes.Tiff; break;
                    case ".bmp": selectedFileType = FileTypes.Bmp; break;
                    case ".pdf": selectedFileType = FileTypes.Pdf; break;
                }

                // Swso is refused because a multi-board is always a whiteboard.
                if ((selectedFileType == FileTypes.Swso))
                {
                    Globals.ShowPensoftMessage(Properties.Resources.InvalidFileFormat,
                                               MessageBoxButton.OK,
                                               MessageBoxImage.Hand,
                                               ((App)Application.Current).ActiveWindow);
                    return;
                }
                OpenFileInNewWindow(false,
                            externalAppCmdEventArgs.FilePath,
                            selectedFileType,
                            OpenTypes.None);
            }
            else
            {
                // With no usable file, an empty Swsx board opens. Board creation instead passes
                // FileTypes.Unknown in the same case.
                OpenFileInNewWindow(false, string.Empty, FileTypes.Swsx, OpenTypes.None);
            }
        }

        /// <summary>
        /// Handles CLEAR SHEET external App Command
        /// </summary>
        /// <param name="isNoConfirmationCommand"></param>
        private void HandleExternalAppCmdClearSheet(bool isNoConfirmationCommand = false)
        {
            // Does nothing when no current square menu can be found.
            var currentSquareMenu = HandleExternalAppCmdRetrieveSquareMenu();
            if (currentSquareMenu == null)
            {
                return;
            }

            // Submenu controls are loaded first because ClearCurrentSheet receives the square
            // menu's subMenuControlList and works from it. isNoConfirmationCommand is passed
            // through to decide whether confirmation is skipped.
            LoadAllSubmenuControl(currentSquareMenu);
            
            ClearCurrentSheet(currentSquareMenu, currentSquareMenu.subMenuControlList, isNoConfirmationCommand);            
            EngaugeStylus();
        }

        /// <summary>
        /// Opens the settings dialog as if its button had been pressed.
        /// </summary>
        private void HandleExternalAppCmdSettingsDialog()
        {
            // Before the settings open, the sheet list thumbnail is hidden, the classic menu timer
            // is restarted and a visible save/exit control is hidden.
            if (PSNoteManager.IsSheetListOpen)
                PSNoteManager.HideSheetListThumbnail(false);

            
            PSClassicMenuControl.StartClassicMenuTimer();
            if (SaveExitControl.Visibility == Visibility.Visible)
                SaveExitControl.Visibility = Visibility.Hidden;
                        // A PreviewMouseUp event with the left button and timestamp 0 is raised
                        // directly on the settings button, so that button's normal click handling
                        // opens the dialog.
                        PSNoteManager.BtnSettings.RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice,0,MouseButton.Left){RoutedEvent = Mouse.PreviewMouseUpEvent});
        }

        /// <summary>
        /// Handles the Point Select,Lasso select and Rect Select external app commands.
        /// </summary>
        /// <param name="selectMode"></param>
        private SelectionSubmenuControl HandleExternalAppCmdSelection(SelectMode selectMode)
        {
            // Returns the selection submenu after switching it to the requested mode. It returns
            // null when there is no current square menu or no selection button. A selectMode
            // outside the three cases leaves the mode unchanged but still runs the common steps
            // below.
            var currentSquareMenu = HandleExternalAppCmdRetrieveSquareMenu();
            if (currentSquareMenu == null)
            {
                return null;
            }

            LoadAllSubmenuControl(currentSquareMenu); 

            var submenuControl = GetSelectionControlFromSquaremenu(currentSquareMenu);

            if (submenuControl == null)
            {
                return null;
            }     

            // Each mode sets the same four things in the same order: the submenu's mode, the
            // square menu's current mode, the submenu's selection, and its square-menu icon.
            switch (selectMode)
            {
                case SelectMode.PointSelect:
                    submenuControl.SubmenuSquareMenuMode = SquareMenu.SquareMenuMode.PointSelect;                    
                    currentSquareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenu.SquareMenuMode.PointSelect, -1, false, null);                      
                    submenuControl.SetSelection(SelectMode.PointSelect);                    
                    submenuControl.SetSelectionSquaremenuIconFromExternalApp(SelectMode.PointSelect);
                    break;
                case SelectMode.RectSelect:
                    submenuControl.SubmenuSquareMenuMode = SquareMenu.SquareMenuMode.RectSelect;
                    currentSquareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenu.SquareMenuMode.RectSelect, -1, false, null);
                    submenuControl.SetSelection(SelectMode.RectSelect);
                    submenuControl.SetSelectionSquaremenuIconFromExternalApp(SelectMode.RectSelect);
                    break;
                case SelectMode.LassoSelect:
                    submenuControl.SubmenuSquareMenuMode = SquareMenu.SquareMenuMode.LassoSelect;
                    currentSquareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenu.SquareMenuMode.LassoSelect, -1, false, null);
                    submenuControl.SetSelection(SelectMode.LassoSelect); 
                    submenuControl.SetSelectionSquaremenuIconFromExternalApp(SelectMode.LassoSelect);
                    break;
            }
            SetCursor(submenuControl.SubmenuCursor, null);
            SetBtnBackGroundFromExtApp(submenuControl, currentSquareMenu);
            currentSquareMenu.squareMenuControl.PrimaryMode = submenuControl.SubmenuSquareMenuMode;
            // With the square menu style, the Select entry is replaced by a newly created
            // selection control for the menu's device, and the default indicator takes that
            // control's icon. This is done only when an indicator exists.
            if (defaultIndicator != null)
            {
                if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.SquareMenu)
                {
                    currentSquareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Select] =
                         CreateSelectionControl(currentSquareMenu.squareMenuControl.DeviceId);
                    defaultIndicator.ChangeIndicatorImage(currentSquareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Select].IconImage);
                }
            }

            // The mode is spread to all square menus in the square menu style. The classic menu
            // style instead refreshes its own properties.
            if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.SquareMenu)
            {
                SetAllSquaremenuMode(currentSquareMenu);
            }
            else
            {
                SetClassicmenuProperties();
            }
            EngaugeStylus();
            return submenuControl;
        }

        /// <summary>
        /// Returns the SelectionSubmenu which is coresponding to the square menu
        /// </summary>
        /// <param name="squareMenu"></param>
        /// <returns></returns>
        private static SelectionSubmenuControl GetSelectionControlFromSquaremenu(Squaremenu squareMenu)
        {
            // Picks the first button assignment whose submenu is in point, rectangle or lasso
            // select mode. The as-cast gives null if that submenu is not a
            // SelectionSubmenuControl, and no matching button also gives null.
            SelectionSubmenuControl response = null;
            var selectionButton =
                   squareMenu.squareMenuControl.SquareMenuButtonAssignmentList.Where
                   (itemTemp => itemTemp.Value.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.PointSelect
                        || itemTemp.Value.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.RectSelect ||
                    itemTemp.Value.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.LassoSelect);

            if (selectionButton.Count() > 0)
            {
                response = selectionButton.FirstOrDefault().Value as SelectionSubmenuControl;
            }
            return response;
        }

        /// <summary>
        /// Handles the external app paste command.
        /// </summary>
        private void HandleExternalAppCmdPaste()
        {
            Squaremenu currentSquareMenu = HandleExternalAppCmdRetrieveSquareMenu();
            if (currentSquareMenu == null)
            {
                return;
            }
            // The paste runs only when the submenu created for Paste is a PasteControl. The board
            // is then put in point-select mode, so the pasted content can be picked and moved
            // next.
            var pasteControl = CreateSubmenuControl(currentSquareMenu, Squaremenu.SubSquareMenu.Paste) as PasteControl;
            if (pasteControl != null)
            {
                PerformPasteOperation(currentSquareMenu);
                HandleExternalAppCmdSelection(SelectMode.PointSelect);
            }
        }

        /// <summary>
        /// Handles the All function button click to open the all function control. 
        /// </summary>
        private void HandleExternalAppCmdAllFunction()
        {
            var currentSquareMenu = HandleExternalAppCmdRetrieveSquareMenu();
            if (currentSquareMenu == null)
            {
                return;
            }

            LoadAllSubmenuControl(currentSquareMenu);
            AllFunctionControl control = null;
            // The scan does not stop at a match, so if several submenus are in AllFunctionMode the
            // last one in the list is shown.
            currentSquareMenu.subMenuControlList.ToList().ForEach(p =>
            {
                if (p.Value != null)
                {
                    if (p.Value.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.AllFunctionMode)
                    {
                        control = p.Value as AllFunctionControl;
                    }
                }
            });

            if (control != null)
            {
                ShowSubmenuFromExternalApplication(currentSquareMenu, control);
            }
        }

        /// <summary>
        /// Handles the Insert Text command from the external app implemented .
        /// </summary>
        private void HandleExternalAppCmdInsertText()
        {
            var currentSquareMenu = HandleExternalAppCmdRetrieveSquareMenu();
            if (currentSquareMenu == null)
            {
                return;
            }

            LoadAllSubmenuControl(currentSquareMenu);

            // Finds the font submenu the same way, with the last FontControl-mode entry winning.
            // Nothing changes when no such submenu exists.
            FontSubmenuControl control = null;
            currentSquareMenu.subMenuControlList.ToList().ForEach(p =>
            {
                if (p.Value != null)
                {
                    if (p.Value.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.FontControl)
                    {
                        control = p.Value as FontSubmenuControl;
                    }

                }
            });

            if (control != null)
            {
                // Font properties are created on first use so that font mode always has event args
                // to read.
                if (currentSquareMenu.fontPropertyEventArgs == null)
                {
                    currentSquareMenu.fontPropertyEventArgs = new FontPropertyEventArgs();
                }

                control.SubmenuSquareMenuMode = SquareMenu.SquareMenuMode.FontControl;
                currentSquareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenu.SquareMenuMode.FontControl, -1, false, null);
                SetCursor(control.SubmenuCursor, null);
                SetBtnBackGroundFromExtApp(control, currentSquareMenu);
                currentSquareMenu.squareMenuControl.PrimaryMode = control.SubmenuSquareMenuMode;
                // With the BigPad2 pen on and this window's square menu in sticky font editing,
                // FontControl mode is pushed to all square menus, taking them out of sticky
                // editing.
                if(IsBigPad2PenOn && this.localSquareMenu!=null && localSquareMenu.squareMenuControl.Mode== SquareMenu.SquareMenuMode.FontControlStickyEdit)
                {                    
                    SetAllSquaremenuMode(SquareMenu.SquareMenuMode.FontControl);
                }                
            }
        }
    }
}
