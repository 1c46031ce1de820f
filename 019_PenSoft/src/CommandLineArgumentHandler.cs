/*
 * Turns the program's command-line switches into startup state and then opens the first board to
 * match it. The constructor reads the arguments from the front of a list, setting mode flags, a
 * window state, a startup point, a file path and a bit set of CommandLineCommands, then checks the
 * file type, snaps the startup point to a screen and may copy a background image.
 * HandleWindowCreation must run afterwards: it reads those flags to choose a Tokoroten,
 * wide-board, transparent or white board. IsSupportedFile also sets inputFileType and openTypes,
 * which the board-creating methods pass on to MainWindow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.PenPressureLib;
using System.Windows.Media;

namespace PenSoft
{
    public class CommandLineArgumentHandler
    {
        public string CommandLineFilePath = string.Empty;
        /// <summary>
        /// Sent as the message value to the receiving window when a -merge file is handed over in
        /// ExecuteMergeFileCmd.
        /// </summary>
        private const int MERGE_COMMAND_VALUE = 2;
        public bool IsOverlayMode = false;
        internal bool IsTokorotenMode = false;
        internal bool IsWideBoard = false;
        public bool IsNoConfirmation = false;
        public bool IsNoOverwrite = false;
        public bool IsBackground = false;
        public string BackgroundFileLocation;
        /// <summary>
        /// An empty value means CreateNewWhiteBoard takes the window state from the saved settings;
        /// -window, -maximized and the Michigan2STB check fill it in.
        /// </summary>
        private string windowState = string.Empty;
        /// <summary>
        /// Written as a side effect of each IsSupportedFile call that finds an existing file of a
        /// known extension, together with openTypes.
        /// </summary>
        public FileTypes inputFileType = FileTypes.Unknown;
        private OpenTypes openTypes = OpenTypes.None;
        /// <summary>
        /// Starts from the saved whiteboard position, so without -displayx/-displayy the board
        /// opens where it was last placed.
        /// </summary>
        private Point startupLocation = new Point(App.DefaultSettings.PensoftAppSettings.WhiteBoardLastStatePosition.X, App.DefaultSettings.PensoftAppSettings.WhiteBoardLastStatePosition.Y);
        /// <summary>
        /// The default delegate does nothing and returns false; -merge swaps in
        /// ExecuteMergeFileCmd, which clears this field again after one use.
        /// </summary>
        public MergeFile MergeFileCmdLine = new MergeFile((arguments) => { return false; });
        /// <summary>
        /// A bit set; each switch ORs in its own flag, so flags from several switches accumulate
        /// and are never cleared while parsing.
        /// </summary>
        public CommandLineCommands CommandLineArguments { get; set; }
        /// <summary>
        /// Filled by -cx and -cy; it is handed to Globals only when both sides end up greater than
        /// zero.
        /// </summary>
        private System.Windows.Size michiganWorkSize;
        private const string DEFAULT_BACKGROUND_FILENAME = "DefaultBackgroundImage.png";
        public delegate bool MergeFile(string[] arguments);
        /// <summary>
        /// Set by CreateNewTransparentBoard: true when the file was a PDF and no board was made,
        /// false once a transparent board is shown.
        /// </summary>
        public bool showError = false;
        /// <summary>
        /// Method to Parse and Execute the Command Line Arguements
        /// </summary>
        /// <param name="commandLineArgs">Command Line Arguements</param>
        public CommandLineArgumentHandler(string[] commandLineArgs)
        {
            // Any exception during parsing is swallowed, so fields set before the failure keep
            // their values and the later steps of the constructor are skipped.
            try
            {
                List<String> CommandLineArgsArray = new List<string>(commandLineArgs);

                CommandLineArguments = CommandLineCommands.None;

                // A Michigan2STB device starts maximized unless a later -window switch changes
                // windowState.
                if (Globals.IsMichigan2STB())
                {
                    windowState = "maximized";
                }


                // Both must be set before the startup point is snapped to a screen below; one
                // coordinate alone leaves the point as parsed.
                bool isXavailable = false, isYavailable = false;
                // Arguments are consumed from index 0; each case removes what it used, so the list
                // shrinks until empty.
                while (CommandLineArgsArray.Count > 0)
                {
                    // Size before this pass, compared after the switch to see whether the case
                    // removed anything.
                    int CommandLineArgsCount = CommandLineArgsArray.Count;
                    // Switch names match case-insensitively, so "-Overlay" and "-OVERLAY" act the
                    // same.
                    switch (CommandLineArgsArray[0].ToLowerInvariant())
                    {
                        case "-overlay":
                        case "-transparent":
                            IsOverlayMode = true;
                            CommandLineArguments |= CommandLineCommands.Transparent;
                            CommandLineArgsArray.RemoveAt(0);
                            break;

                        case "-window":
                            // Order matters: "-overlay -window" keeps the overlay and ignores
                            // -window, while "-window -overlay" sets a normal window state and the
                            // Normal flag before overlay mode is turned on.
                            if (!IsOverlayMode)
                            {
                                windowState = "normal";
                                CommandLineArguments |= CommandLineCommands.Normal;
                            }
                            CommandLineArgsArray.RemoveAt(0);
                            break;

                        case "-maximized":
                            windowState = "maximized";
                            CommandLineArguments |= CommandLineCommands.Maximized;
                            CommandLineArgsArray.RemoveAt(0);
                            break;

                        case "-displayx":
                            // With no value after the switch nothing is removed here; the check
                            // after the switch then drops the lone switch.
                            if (CommandLineArgsArray.Count < 2)
                                break;

                            int value;
                            // TryParse leaves 0 for text that is not an integer, so "-displayx
                            // abc" behaves like "-displayx 0".
                            Int32.TryParse(CommandLineArgsArray[1], out value);
                            startupLocation.X = value;
                            // Only a non-zero coordinate removes the switch and its value and sets
                            // the Location flag; isXavailable is set either way.
                            if (0 != startupLocation.X)
                            {
                                CommandLineArguments |= CommandLineCommands.Location;
                                CommandLineArgsArray.RemoveAt(0);
                                CommandLineArgsArray.RemoveAt(0);
                            }
                            isXavailable = true;
                            break;

                        case "-displayy":
                            if (CommandLineArgsArray.Count < 2)
                                break;

                            int y_value;
                            Int32.TryParse(CommandLineArgsArray[1], out y_value);
                            startupLocation.Y = y_value;

                            if (0 != startupLocation.Y)
                            {
                                CommandLineArguments |= CommandLineCommands.Location;
                                CommandLineArgsArray.RemoveAt(0);
                                CommandLineArgsArray.RemoveAt(0);
                            }
                            isYavailable = true;
                            break;

                        case "-writing":
                            // The file after -writing must already exist; otherwise the case does
                            // nothing and only the switch is dropped by the check after the
                            // switch.
                            if (CommandLineArgsArray.Count < 2 || !File.Exists(CommandLineArgsArray[1]))
                                break;

                            CommandLineFilePath = CommandLineArgsArray[1];
                            CommandLineArguments |= CommandLineCommands.Writing;
                            CommandLineArgsArray.RemoveAt(0);
                            CommandLineArgsArray.RemoveAt(0);
                            break;

                        case "-cx":
                            if (CommandLineArgsArray.Count < 2)
                                break;

                            int cx_value;
                            Int32.TryParse(CommandLineArgsArray[1], out cx_value);
                            // The width is kept as a double in michiganWorkSize and published
                            // after the loop together with the height.
                            michiganWorkSize.Width = cx_value;

                            if (0 != startupLocation.Y)
                            {
                                CommandLineArgsArray.RemoveAt(0);
                                CommandLineArgsArray.RemoveAt(0);
                            }
                            break;

                        case "-cy":
                            if (CommandLineArgsArray.Count < 2)
                                break;

                            int cy_value;
                            Int32.TryParse(CommandLineArgsArray[1], out cy_value);
                            // Same handling as -cx, for the height of the work size.
                            michiganWorkSize.Height = cy_value;

                            if (0 != startupLocation.Y)
                            {
                                CommandLineArgsArray.RemoveAt(0);
                                CommandLineArgsArray.RemoveAt(0);
                            }
                            break;

                        case "-noconfirmation":
                            // Set before the reboot file is read, so it stays true even when the
                            // file is missing or unreadable.
                            IsNoConfirmation = true;

                            // Reboot.cnf in the application data folder holds a single word naming
                            // the mode to restore: overlay, tokoroten or wideboard.
                            string location = Path.Combine(Globals.GetAppDataFolder(), "Reboot.cnf");
                            try
                            {
                                // A missing or locked file throws here and the empty catch skips
                                // both the mode read and the delete.
                                using (StreamReader sr = new StreamReader(location))
                                {
                                    if (sr != null)
                                    {
                                        // Only the first line is read and trimmed; any other word
                                        // sets no mode.
                                        string str = sr.ReadLine();
                                        if (str != null)
                                        {
                                            if ((str.Trim() == "overlay"))
                                            {
                                                IsOverlayMode = true;
                                                CommandLineArguments |= CommandLineCommands.Transparent;
                                            }
                                            if ((str.Trim() == "tokoroten"))
                                            {
                                                IsTokorotenMode = true;
                                                CommandLineArguments |= CommandLineCommands.Maximized;
                                            }
                                            if ((str.Trim() == "wideboard"))
                                            {
                                                IsWideBoard = true;
                                                CommandLineArguments |= CommandLineCommands.Normal;
                                            }
                                            sr.Close();
                                        }
                                    }
                                }
                                // The file is deleted after one read, so the restored mode applies
                                // to a single start only.
                                File.Delete(location);
                            }
                            catch
                            {
                            }
                            // The switch itself is not removed in this case; the check after the
                            // switch drops it because the list size did not change.
                            break;
                        case "-nooverwrite":
                            // Only the flag is set; the check after the switch removes the switch.
                            IsNoOverwrite = true;
                            break;

                        case "-tokoroten":
                            IsTokorotenMode = true;
                            // Tokoroten mode also adds the Maximized flag, as the reboot-file path
                            // does.
                            CommandLineArguments |= CommandLineCommands.Maximized;
                            CommandLineArgsArray.RemoveAt(0);
                            break;
                        case "-wideboard":
                            IsWideBoard = true;
                            // Wide board mode is marked with the Normal flag, as the reboot-file
                            // path does.
                            CommandLineArguments |= CommandLineCommands.Normal;
                            CommandLineArgsArray.RemoveAt(0);
                            break;
                        case "-background":

                            // The value is taken as given without an existence check;
                            // SetDefaultBackgroundImage and ImportBackgroundList check or use it
                            // later.
                            if (CommandLineArgsArray.Count < 2)
                                break;

                            IsBackground = true;
                            // Either an image path or an .xml list of images; IsImportList tells
                            // the two apart by extension.
                            BackgroundFileLocation = CommandLineArgsArray[1].ToString();
                            CommandLineArguments |= CommandLineCommands.Normal;
                            CommandLineArgsArray.RemoveAt(0);
                            CommandLineArgsArray.RemoveAt(0);
                            break;

                        case "-merge":
                            if (CommandLineArgsArray.Count < 2)
                                break;

                            // The merge path is stored in CommandLineFilePath; the delegate is
                            // only invoked by code outside this class.
                            MergeFileCmdLine = ExecuteMergeFileCmd;
                            CommandLineFilePath = CommandLineArgsArray[1];

                            CommandLineArgsArray.RemoveAt(0);
                            CommandLineArgsArray.RemoveAt(0);
                            break;

                        default:
                            // A bare argument that names an existing file becomes the file to
                            // open; a later one replaces an earlier one. Anything else unknown is
                            // dropped by the check below.
                            if (File.Exists(CommandLineArgsArray[0]))
                            {
                                this.CommandLineFilePath = CommandLineArgsArray[0];
                                // An .xml file is treated as a custom tools file, which
                                // CreateXMLObject loads into the board's canvas.
                                if (string.Equals(Path.GetExtension(CommandLineFilePath), ".xml", StringComparison.OrdinalIgnoreCase))
                                    CommandLineArguments |= CommandLineCommands.CustomToolsFilePath;
                                CommandLineArgsArray.RemoveAt(0);
                            }
                            break;
                    }

                    // If the case removed nothing, the head argument is dropped here, so every
                    // pass shortens the list and the loop always ends.
                    if (CommandLineArgsCount == CommandLineArgsArray.Count)
                        CommandLineArgsArray.RemoveAt(0);
                }

                // Example: "-cx 1920 -cy 1080" publishes 1920x1080; if either side is 0 or
                // missing, Globals keeps its current size.
                if (michiganWorkSize.Height > 0 && michiganWorkSize.Width > 0)
                    Globals.Michigan2STBWorkSize = michiganWorkSize;

                // IsSupportedFile fills inputFileType and openTypes here, which the board creators
                // later use.
                if (!string.IsNullOrEmpty(this.CommandLineFilePath) && this.IsSupportedFile(this.CommandLineFilePath))
                {
                    var ext = Path.GetExtension(this.CommandLineFilePath);
                    // The file's extension can switch overlay mode on or off; see
                    // CheckOverlayMode.
                    this.IsOverlayMode = CheckOverlayMode(ext);

                    // Overlay mode takes precedence, so a wide board request is cancelled when the
                    // board will be transparent.
                    this.IsWideBoard = (!IsOverlayMode && this.IsWideBoard);
                }

                if (isXavailable && isYavailable)
                {
                    // The doubles are truncated to whole pixels for the Windows Forms screen test.
                    var position = new System.Drawing.Point((int)this.startupLocation.X, (int)this.startupLocation.Y);

                    // The first screen whose bounds hold the point wins, and the startup point
                    // becomes that screen's top-left corner.
                    for (int i = 0; i < System.Windows.Forms.Screen.AllScreens.Length; i++)
                    {
                        if (System.Windows.Forms.Screen.AllScreens[i].Bounds.Contains(position))
                        {
                            this.startupLocation.X = System.Windows.Forms.Screen.AllScreens[i].Bounds.X;
                            this.startupLocation.Y = System.Windows.Forms.Screen.AllScreens[i].Bounds.Y;

                            // The snapped point is also saved as the last whiteboard position in
                            // the default settings.
                            App.DefaultSettings.PensoftAppSettings.WhiteBoardLastStatePosition = this.startupLocation;
                            break;
                        }
                    }
                }

                // 014 passes an image to use as the background; 017 passes its file.xml list of
                // images, which ImportBackgroundList imports once the board is up.
                if (IsBackground && BackgroundFileLocation != null && !IsImportList)
                {
                    // A plain image is copied as the default background now, before any board
                    // exists; an .xml list is left for ImportBackgroundList.
                    SetDefaultBackgroundImage(BackgroundFileLocation);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Method to Handle the Window Creation
        /// </summary>
        /// <param name="newStartUpLocation">Window Startup Location</param>
        internal void HandleWindowCreation(System.Drawing.Rectangle newStartUpLocation)
        {
            // Exceptions here are passed on to the caller, unlike in the constructor.
            try
            {
                //Check whether the startup location is specified explicitly while creating the boards
                startupLocation = !newStartUpLocation.IsEmpty ? new Point(newStartUpLocation.X, newStartUpLocation.Y) : new Point(startupLocation.X, startupLocation.Y);
                // The DPI scaling factors are used below to convert the startup point before a
                // board is created.
                Point dpiFactor = Globals.GetCurrentScalingFactorForDPI();

                if (IsTokorotenMode)
                {
                    // Tokoroten needs multi-board support from the touch panel or a multiboard.cnf
                    // file in the app data folder; without either, a message is shown and the
                    // application shuts down.
                    if (!(Globals.CheckTouchPanel.CheckMultiBoardAvailable()) && !System.IO.File.Exists(Path.Combine(Globals.GetAppDataFolder(), "multiboard.cnf")))
                    {
                        Globals.ShowPensoftMessage(PenSoft.Properties.Resources.MultiBoardModelLimit, MessageBoxButton.OK, MessageBoxImage.Information, (Application.Current as App).ActiveWindow, -1);
                        Application.Current.Shutdown();
                        return;
                    }
                    // The screen layout must have at least Constants.MinNoOfBoardsInTokoroten
                    // screens, or the application shuts down after a message.
                    if (TokorotenUtilityClass.GetSortedScreenLayout().Count < Constants.MinNoOfBoardsInTokoroten)
                    {
                        Globals.ShowPensoftMessage(PenSoft.Properties.Resources.SingleDisplayMessage, MessageBoxButton.OK, MessageBoxImage.Information, (Application.Current as App).ActiveWindow, -1);
                        Application.Current.Shutdown();
                        return;
                    }

                    // An unsupported or missing file yields an empty path, so the controller
                    // starts without opening a file.
                    var FilePath = IsSupportedFile(this.CommandLineFilePath) ? this.CommandLineFilePath : String.Empty;

                    TokorotenMultipageController tmc = new TokorotenMultipageController();
                    tmc.Start(FilePath, openTypes, inputFileType);
                }
                else if (IsWideBoard)
                {
                    // When multiboard.cnf exists in the app data folder, every hardware and screen
                    // check below is skipped.
                    if (!System.IO.File.Exists(System.IO.Path.Combine(Globals.GetAppDataFolder(), "multiboard.cnf")))
                    {
                        if (!(Globals.CheckTouchPanel.CheckMultiBoardAvailable()))
                        {
                            Globals.ShowPensoftMessage(PenSoft.Properties.Resources.WideBoardFunction, MessageBoxButton.OK, MessageBoxImage.Information, (Application.Current as App).ActiveWindow, -1);
                            Application.Current.Shutdown();
                            return;
                        }

                        // Example: with WIDEBOARDWIDTH w and WIDEBOARDHEIGHT h, the first screen
                        // must be 2w or 3w wide and exactly h high; any other size stops the
                        // start.
                        if (((System.Windows.Forms.Screen.AllScreens[0].Bounds.Width != App.WIDEBOARDWIDTH * 2) && (System.Windows.Forms.Screen.AllScreens[0].Bounds.Width != App.WIDEBOARDWIDTH * 3))
                            || (System.Windows.Forms.Screen.AllScreens[0].Bounds.Height != App.WIDEBOARDHEIGHT))
                        {
                            Globals.ShowPensoftMessage(PenSoft.Properties.Resources.WideBoardintegratesdisplayscreenbydriverfunction, MessageBoxButton.OK, MessageBoxImage.Information, (Application.Current as App).ActiveWindow, -1);
                            Application.Current.Shutdown();
                            return;
                        }

                        uint sx = 0x00;
                        uint sy = 0x00;
                        // The driver call must return 1, and the reported sx must be 1; sy is read
                        // but not checked.
                        var result = PenIODllAPI.GetWideBoardMode(ref sx, ref sy);
                        if (1 != result)
                        {
                            Globals.ShowPensoftMessage(PenSoft.Properties.Resources.WideBoardTouchPenSetup, MessageBoxButton.OK, MessageBoxImage.Information, (Application.Current as App).ActiveWindow, -1);
                            Application.Current.Shutdown();
                            return;
                        }
                        if (sx != 0x01)
                        {
                            Globals.ShowPensoftMessage(PenSoft.Properties.Resources.WideBoardintegratesdisplayscreenbydriverfunction, MessageBoxButton.OK, MessageBoxImage.Information, (Application.Current as App).ActiveWindow, -1);
                            Application.Current.Shutdown();
                            return;
                        }
                    }

                    // Wide board wins over Tokoroten, so both modes are never active at once.
                    IsTokorotenMode = false;

                    var FilePath = IsSupportedFile(this.CommandLineFilePath) ? this.CommandLineFilePath : String.Empty;

                    WideboardController wbc = new WideboardController();

                    if (IsOverlayMode)
                    {
                        IsWideBoard = false;
                        // In this branch the startup point is divided by the DPI factor before the
                        // transparent board is placed.
                        CreateNewTransparentBoard((int)(startupLocation.X / dpiFactor.X), (int)(startupLocation.Y / dpiFactor.Y));
                    }
                    else
                        wbc.Start(FilePath, openTypes, inputFileType);
                }
                else
                {
                    // Neither multi-screen mode applies, so both flags are cleared before a single
                    // board is made.
                    IsTokorotenMode = false;
                    IsWideBoard = false;

                    if (IsOverlayMode)
                        CreateNewTransparentBoard((int)(startupLocation.X * dpiFactor.X), (int)(startupLocation.Y * dpiFactor.Y));
                    else
                    {
                        // Example at a factor of 1.5: with "fullscreen", a point of (300, 300)
                        // becomes (450, 450); otherwise X stays 300 because it is positive and Y
                        // becomes 200.
                        if (App.DefaultSettings.PensoftAppSettings.WhiteBoardSize.ToLower().Equals("fullscreen"))
                        {
                            startupLocation.X = (int)(startupLocation.X * dpiFactor.X);
                            startupLocation.Y = (int)(startupLocation.Y * dpiFactor.Y);
                        }
                        else
                        {
                            startupLocation.X = startupLocation.X > 0 ? startupLocation.X : (int)(startupLocation.X / dpiFactor.X);
                            startupLocation.Y = (int)(startupLocation.Y / dpiFactor.Y);
                        }

                        CreateNewWhiteBoard((int)startupLocation.X, (int)startupLocation.Y);
                    }
                }
                // Reached after any branch that did not shut down, so an .xml background list is
                // queued whichever kind of board was created.
                ImportBackgroundList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private bool IsImportList
        {
            // The extension match is exact, so only a lowercase ".xml" counts as an import list.
            get { return IsBackground && Path.GetExtension(BackgroundFileLocation) == ".xml"; }
        }

        /// <summary>
        /// Hands a -background file.xml to the active board once it has been activated, as a
        /// running board gets the same list by WM_COPYDATA.
        /// </summary>
        private void ImportBackgroundList()
        {
            // Queued at Background priority so the import runs after the board has been shown and
            // activated; if there is no active window by then, nothing is imported.
            if (IsImportList)
                Application.Current.Dispatcher.BeginInvoke(new Action(() => (Application.Current as App).ActiveWindow?.HandleExternalAppCmdImportImageFiles(BackgroundFileLocation)), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Method to handle the File Path that is opened by Windows Explorer or Double Click
        /// </summary>
        /// <param name="filePath">File Path to be opened</param>
        /// <returns>True if valid file is obtained</returns>
        internal bool IsSupportedFile(string filePath)
        {
            // Returns false for a missing file or an unlisted extension, and in that case leaves
            // inputFileType and openTypes as they were.
            var supportedfileFormat = false;

            if (System.IO.File.Exists(filePath))
            {
                // The extension is lowercased, so "PICTURE.JPG" matches the .jpg case.
                var extn = Path.GetExtension(filePath).ToLowerInvariant();

                switch (extn)
                {
                    case ".swsx":
                        inputFileType = FileTypes.Swsx; openTypes = OpenTypes.Import;
                        supportedfileFormat = true;
                        break;

                    case ".sws":
                        inputFileType = FileTypes.Sws; openTypes = OpenTypes.Import;
                        supportedfileFormat = true;
                        break;

                    case ".swso":
                        inputFileType = FileTypes.Swso; openTypes = OpenTypes.Import;
                        supportedfileFormat = true;
                        break;

                    case ".jpg":
                    case ".jpeg":
                        inputFileType = FileTypes.Jpeg; openTypes = OpenTypes.Import;
                        supportedfileFormat = true;
                        break;

                    case ".tif":
                    case ".tiff":
                        inputFileType = FileTypes.Tiff; openTypes = OpenTypes.Import;
                        supportedfileFormat = true;
                        break;

                    case ".bmp":
                        inputFileType = FileTypes.Bmp; openTypes = OpenTypes.Import;
                        supportedfileFormat = true;
                        break;

                    case ".png":
                        inputFileType = FileTypes.Png; openTypes = OpenTypes.Import;
                        supportedfileFormat = true;
                        break;

                    case ".pdf":
                        inputFileType = FileTypes.Pdf; openTypes = OpenTypes.Import;
                        supportedfileFormat = true;
                        break;
                }
            }
            return supportedfileFormat;
        }
        /// <summary>
        /// Method to create New White Board
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        public void CreateNewWhiteBoard(int left, int top)
        {
            // An empty path opens a blank board.
            var FilePath = IsSupportedFile(this.CommandLineFilePath) ? this.CommandLineFilePath : String.Empty;

            var MainWindowObj = new MainWindow(false, FilePath, inputFileType, openTypes, new Point(left, top));
            //Set the Windows Height and Width
            Size winSize = App.DefaultSettings.PensoftAppSettings.WhiteBoardLastStateSize;
            MainWindowObj.Width = winSize.Width;
            MainWindowObj.Height = winSize.Height;

            // With -nooverwrite the board forgets the path it opened, so the opened file is not
            // used as the save target.
            if (IsNoOverwrite) { MainWindowObj.openedfilePath = string.Empty; }

            // Gives the root grid an opaque light gray background, unlike the transparent board.
            MainWindowObj.RootGrid.Background = new SolidColorBrush(System.Windows.Media.Colors.LightGray);

            // If the window flagged an abrupt close while being built, it is not registered, shown
            // or given the tool file.
            if (!MainWindowObj.AbruptlyClosed)
            {
                // Turns transparency off, then adds the window to the app's white-board list under
                // key 0.
                MainWindowObj.SetAllowTransparency(false);

                (Application.Current as App).whiteBoardList.Add(0, MainWindowObj);

                if (!string.IsNullOrEmpty(this.CommandLineFilePath) && this.IsSupportedFile(this.CommandLineFilePath))
                {
                    // The title shows the opened file's name without extension, followed by the
                    // application title from resources.
                    MainWindowObj.Title = Path.GetFileNameWithoutExtension(CommandLineFilePath) + " - " + PenSoft.Properties.Resources.ResourceManager.GetString("ApplicationTitle");
                }

                // Without a switch, the WhiteBoardSize setting decides: "LastState" restores the
                // saved state with Minimized mapped to Normal, "Normal" gives a normal window, and
                // any other value maximizes.
                if (String.IsNullOrEmpty(windowState))
                {
                    if (App.DefaultSettings.PensoftAppSettings.WhiteBoardSize == "LastState")
                    {
                        WindowState state = App.DefaultSettings.PensoftAppSettings.LastState;

                        if (state == WindowState.Normal || state == WindowState.Minimized)
                            MainWindowObj.WindowState = WindowState.Normal;
                        else if (state == WindowState.Maximized)
                            MainWindowObj.WindowState = WindowState.Maximized;
                    }
                    else if (App.DefaultSettings.PensoftAppSettings.WhiteBoardSize == "Normal")
                        MainWindowObj.WindowState = WindowState.Normal;
                    else
                        MainWindowObj.WindowState = WindowState.Maximized;
                }
                else if (windowState.Equals("maximized", StringComparison.InvariantCultureIgnoreCase))
                    MainWindowObj.WindowState = WindowState.Maximized;
                else if (windowState.Equals("normal", StringComparison.InvariantCultureIgnoreCase))
                    MainWindowObj.WindowState = WindowState.Normal;
                else
                    MainWindowObj.WindowState = WindowState.Maximized;

                // The tool file is created after the window is shown, and the path is cleared last
                // so that CreateXMLObject can still read it.
                MainWindowObj.Show();
                MainWindowObj.Activate();

                this.CreateXMLObject(MainWindowObj);

                // Cleared so a board opened later does not reopen the same file.
                CommandLineFilePath = string.Empty;
            }
        }
        /// <summary>
        /// Method to create New Transparent Board
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        public void CreateNewTransparentBoard(int left, int top)
        {
            var FilePath = IsSupportedFile(this.CommandLineFilePath) ? this.CommandLineFilePath : String.Empty;

            // A PDF is not opened as a transparent board; showError is set instead and no window
            // is made.
            if (FileTypes.Pdf != inputFileType)
            {
                if ((Application.Current as App).ActiveWindow != null)
                {
                    var monitor = Globals.GetCurrentMonitorLocation((Application.Current as App).ActiveWindow);
                }

                var MainWindowObj = new MainWindow(true, FilePath, inputFileType, openTypes, new Point(left, top));
                // An abruptly closed window is neither registered nor shown, and showError and the
                // path keep their values.
                if (MainWindowObj.AbruptlyClosed)
                    return;
                //Set the Windows Height and Width
                Size winSize = App.DefaultSettings.PensoftAppSettings.WhiteBoardLastStateSize;
                MainWindowObj.Width = winSize.Width;
                MainWindowObj.Height = winSize.Height;
                if (IsNoOverwrite) { MainWindowObj.openedfilePath = string.Empty; }
                MainWindowObj.SetAllowTransparency(true);
                MainWindowObj.WindowStyle = WindowStyle.None;
                // A borderless, maximized, transparent window covers the screen as an overlay; it
                // goes into the transparent-board list under key 0.
                MainWindowObj.WindowState = WindowState.Maximized;

                (Application.Current as App).transparentBoardList.Add(0, MainWindowObj);

                MainWindowObj.Show();
                // Reset because a board was made from a non-PDF input.
                showError = false;
                this.CreateXMLObject(MainWindowObj);

                CommandLineFilePath = string.Empty;
            }
            else
            {
                showError = true;
            }
        }

        /// <summary>
        /// Method used to create pensofttoolplus xml object
        /// </summary>
        /// <param name="mainWindow"></param>
        private void CreateXMLObject(MainWindow mainWindow)
        {
            //create pensofttoolplus objects if the XMLFilePath is proper
            //customToolsFilePath is retrived based on command line
            if (CommandLineCommands.CustomToolsFilePath == (CommandLineArguments & CommandLineCommands.CustomToolsFilePath) && mainWindow.ObjectCanvas() != null)
            {
                // The flag is only set for an .xml argument, and the file must still exist and the
                // board must have an object canvas.
                if (System.IO.File.Exists(CommandLineFilePath))
                    mainWindow.ObjectCanvas().CreateObject(CommandLineFilePath);
            }
        }

        /// <summary>
        /// This method Merges the Passed files
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        private bool ExecuteMergeFileCmd(string[] arguments)
        {
            // No step checks the result of the send, so this is always returned as true.
            bool response = true;

            WindowsMessageHelper wndMsgHelper = new WindowsMessageHelper();

            // Looks up the window named "SHWndMessageReceiver" and sends it the path in
            // arguments[1] with MERGE_COMMAND_VALUE; arguments must hold at least two entries.
            int id = wndMsgHelper.GetWindowHandlerID(null, "SHWndMessageReceiver");
            wndMsgHelper.SendWindowsStringMessage(id, 0, MERGE_COMMAND_VALUE, arguments[1]);

            // Cleared after one use, so calling MergeFileCmdLine again finds it null.
            MergeFileCmdLine = null;

            return response;
        }
        private void SetDefaultBackgroundImage(string imagePath, FitTypes fitType = FitTypes.FitSheet)
        {
            if (!string.IsNullOrEmpty(imagePath))
            {
                // The copy always has the same name, so each new background replaces the previous
                // one.
                string destFileName = Path.Combine(Globals.GetAppDataFolder(), DEFAULT_BACKGROUND_FILENAME);
                // The target is the app data folder whether or not a file with the default name
                // exists in the current directory.

                if (File.Exists(imagePath))
                {
                    // The copy overwrites, and Normal attributes clear a read-only flag carried
                    // over from the source. Both the current and the default settings then point
                    // to the copy; a missing source changes nothing.
                    File.Copy(imagePath, destFileName, true);
                    File.SetAttributes(destFileName, FileAttributes.Normal);
                    MainTab.currentSettings.PensoftAppSettings.SheetSettings.DefaultBackgroundImage = destFileName;
                    App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackgroundImage = destFileName;
                    MainTab.currentSettings.PensoftAppSettings.SheetSettings.FileFitType = fitType;
                    App.DefaultSettings.PensoftAppSettings.SheetSettings.FileFitType = fitType;
                }
            }
        }
        /// <summary>
        /// Example: ".swso" gives true unless Tokoroten mode is on, where it clears the file path
        /// and gives false; ".swsx" or ".sws" gives false in every case; any other extension keeps
        /// the current overlay flag.
        /// </summary>
        internal bool CheckOverlayMode(string fileExtn)
        {
            if (string.Compare(fileExtn, ".swso", true) == 0)
            {
                if (!IsTokorotenMode)
                {
                    return true;
                }
                else
                {
                    CommandLineFilePath = string.Empty;
                    return false;
                }

            }
            else if (string.Compare(fileExtn, ".swsx", true) == 0 || string.Compare(fileExtn, ".sws", true) == 0)
            {
                if (IsOverlayMode)
                    return false;
            }

            return (IsOverlayMode);
        }
    }

}
