/*
 * Builds and runs one pen-input drawing window, either an opaque sheet or a transparent overlay,
 * and keeps it in step with its sibling windows held in
 * TokorotenMultipageController.tokorotenViews. The constructor sets up the canvas and the input
 * flags, places and sizes the window on a monitor, and calls InitializeNoteManager. That method
 * picks the content to show: the named document, a matching backup note, or an empty state, with
 * any image file imported onto it. OpenPage switches the page on one window, and
 * HandleMultiSheetOpenInTokorotenMode spreads the neighbouring pages across the other windows.
 * Page deletion, thumbnail refresh and square menu updates read or write every window in that
 * shared collection.
 */
#region Namespace Inclusions
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Forms = System.Windows.Forms;
using Media = System.Windows.Media;
using System.Windows.Media.Animation;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using SquareMenu;
using System.Windows.Interop;
using System.Reflection.Emit;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using Sharp.RenbeTix.ElnoVo.Note;
using PenSoft.StickyNotes;
using PenSoft.Properties;
using System.Windows.Documents;
using System.Security.Permissions;
using Image = System.Windows.Controls.Image;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using ObjectSelectionControl;
using System.Xml.Linq;
using ConfigureTouchPanels;
using Microsoft.Win32;
using GallaVan;
#endregion

namespace PenSoft
{
    public partial class MainWindow : PensoftWindow
    {
        #region Static Variables
        int firstStylusId = -1;
        public List<int> pageIDStobeSelected = new List<int>();

        /// <summary>
        /// TimeSpan.FromMilliseconds(10).TotalMilliseconds is 10.0, so the cast stores the plain
        /// value 10, a duration counted in milliseconds.
        /// </summary>
        int ANIMATIONDURATION = (int)TimeSpan.FromMilliseconds(10).TotalMilliseconds;
        /// <summary>
        /// Stays -1 until the constructor gives this instance the next number from the shared
        /// windowCount.
        /// </summary>
        int Window_id = -1;
        public System.Windows.Ink.DrawingAttributes daMain = new System.Windows.Ink.DrawingAttributes();
        public int MaxPenNum = 12;
        /// <summary>
        /// A ref-returning property, so callers read and write the AreaEraserReady field inside the
        /// inner drawing canvas directly rather than a copy held by this window.
        /// </summary>
        public ref int AreaEraserReady { get { return ref drawingCanvas.drawingCanvas.AreaEraserReady; } }

        /// <summary>
        /// Handles the One shot capture from canvas
        /// </summary>
        internal ManualResetEvent manualResetEvent = new ManualResetEvent(true);

        /// <summary>
        /// Used to wait until an external application uses the clipboard content for a specific period to clear clipboard
        /// </summary>
        private ManualResetEvent mreExternalApp = new ManualResetEvent(false);

        /// <summary>
        /// Defaults only; the constructor overwrites both intervals with the values held by the App
        /// object.
        /// </summary>
        protected int dynamicinterval = 20;
        protected int staticinterval = 20;

        /// <summary>
        /// Defines the Selectedfunctionmode
        /// </summary>
        private SquareMenu.SquareMenuMode SelectedAllfunctionmode = SquareMenu.SquareMenuMode.LongPress;

        #endregion

        #region Public Variables
        /// <summary>
        /// Defines the selectedSheets
        /// </summary>
        internal Collection<PageId> selectedSheets = new Collection<PageId>();

        /// <summary>
        /// Defines the pageThumbnailSize
        /// </summary>
        protected Size pageThumbnailSize = new Size(150, 150);

        /// <summary>
        /// Defines the fileToOpen
        /// </summary>
        public string fileToOpen = string.Empty;
        #endregion


        #region Private Variables
        /// <summary>
        /// Defines the MaximumNoOfWhiteBoards
        /// </summary>
        private short MaximumNoOfWhiteBoards = 1;

        /// <summary>
        /// Defines the activeDeviceIds
        /// </summary>
        List<Int32> activeDeviceIds = new List<Int32>();

        /// <summary>
        /// Defines the settingsForCurrentWindow
        /// </summary>
        internal SettingsManager settingsForCurrentWindow = new SettingsManager();

        /// <summary>
        /// Defines the currentlydrawingpenid
        /// </summary>
        public int currentlydrawingpenid = -1;

        /// <summary>
        /// Defines the openedfilePath
        /// </summary>
        public string openedfilePath = string.Empty;

        /// <summary>
        /// Defines the saveFileType
        /// </summary>
        public FileTypes saveFileType = FileTypes.Unknown;

        /// <summary>
        /// Defines the viewModeStartPoint
        /// </summary>
        System.Windows.Point viewModeStartPoint = new System.Windows.Point(0, 0);

        /// <summary>
        /// Defines the viewModeImage
        /// </summary>
        BitmapSource viewModeImage = new BitmapImage();

        /// <summary>
        /// Defines the viewModeImageContainer
        /// </summary>
        Image viewModeImageContainer = new Image();

        /// <summary>
        /// Defines the currentSclaefactor
        /// </summary>
        public double currentSclaefactor = 1;

        /// <summary>
        /// Defines the fileName
        /// </summary>
        public string fileName = string.Empty;

        /// <summary>
        /// Defines the selectedThumbnailIds
        /// </summary>
        Collection<PageId> selectedThumbnailIds = new Collection<PageId>();

        /// <summary>
        /// Defines the hitObjectDiameter
        /// </summary>
        private double hitObjectDiameter = 10.0d;

        /// <summary>
        /// Defines the maxPointSelectDistance
        /// </summary>
        private int maxPointSelectDistance = 5;

        /// <summary>
        /// Defines the maxMargin
        /// </summary>
        private int maxMargin = 60;

        /// <summary>
        /// Defines the setCurrentModetoSDK
        /// </summary>
        private SetModetoSDK setCurrentModetoSDK = () => { };

        /// <summary>
        /// Defines the setDefaultSqareMenuSettings
        /// </summary>
        private InitializeDefaultSquareMenuSettings setDefaultSqareMenuSettings = () => { };

        /// <summary>
        /// Defines the setClassicMenu
        /// </summary>
        private SetClassicMenuIcon setClassicMenu = (Squaremenu a) => { };
        #endregion

        #region Protected Variables

        /// <summary>
        /// Guid.Empty until CommonInitializationForTokoroten assigns a new Guid;
        /// UpdateSqauremenuForAllWindows uses it as the key into the App's squareMenuWindowList.
        /// </summary>
        internal Guid windowNumber = Guid.Empty;
        #endregion

        #region Public Variables
        /// <summary>
        /// Defines the SquareMenuIconList
        /// </summary>
        public IDictionary<int, SquaremenuSubmenuInfo> SquareMenuIconList = new Dictionary<int, SquaremenuSubmenuInfo>();

        /// <summary>
        /// Defines the lstOfTempFiles
        /// </summary>
        ObservableDictionary<string, BackgroundImageSettings> lstOfTempFiles = new ObservableDictionary<string, BackgroundImageSettings>();

        /// <summary>
        /// Defines the bgFitType
        /// </summary>
        FitTypes bgFitType = FitTypes.FitSheet;

        /// <summary>
        /// Defines the insertImglocX
        /// </summary>
        double insertImglocX = 32;

        /// <summary>
        /// Defines the insertImglocY
        /// </summary>
        double insertImglocY = 32;

        /// <summary>
        /// Defines the insertImgInfodata
        /// </summary>
        public List<Point> insertImgInfodata = new List<Point>();
        #endregion

        #region Private Variables
        /// <summary>
        /// Defines the previousText
        /// </summary>
        string previousText = string.Empty;
        Image pageCurrent = new Image();
        /// <summary>
        /// Defines the ValidationBeforePaste
        /// </summary>
        private ValidationBeforePasteDelegate ValidationBeforePaste = () => { };

        /// <summary>
        /// Defines the defaultScaleFactor
        /// </summary>
        public double defaultScaleFactor = 1.0;
        #endregion

        #region Constants
        /// <summary>
        /// Defines the EraserSizeRatioX
        /// </summary>
        private double EraserSizeRatioX = 0.7;

        /// <summary>
        /// Defines the EraserSizeRatioY
        /// </summary>
        private double EraserSizeRatioY = 0.7;

        /// <summary>
        /// Defines the EraserSizeThresh
        /// </summary>
        private double EraserSizeThresh = 170;

        /// <summary>
        /// Defines the otList
        /// </summary>
        List<ObjectSelectionControl.SelectionControl> otList = new List<ObjectSelectionControl.SelectionControl>();

        /// <summary>
        /// Defines the lstObjColection
        /// </summary>
        List<ObjectCollection> lstObjColection = new List<ObjectCollection>();

        /// <summary>
        /// Defines the hitObjects
        /// </summary>
        OperationObjects hitObjects = new OperationObjects();

        /// <summary>
        /// Defines the selectionFirstStylusId
        /// </summary>
        int selectionFirstStylusId = -1;
        #endregion

        #region Private Variables
        /// <summary>
        /// Defines the viewModeMovePoints
        /// </summary>
        Point viewModeMovePoints = new Point(0, 0);

        /// <summary>
        /// Defines the contextTextSubmenuPosition
        /// </summary>
        private System.Windows.Point contextTextSubmenuPosition = new System.Windows.Point(0, 0);

        /// <summary>
        /// Defines the objIds
        /// </summary>
        private Collection<ObjectId> objIds = new Collection<ObjectId>();

        /// <summary>
        /// Defines the contextSubmenuPosition
        /// </summary>
        private Point contextSubmenuPosition = new Point(0, 0);

        /// <summary>
        /// Defines the textPointDown
        /// </summary>
        private Point textPointDown = new Point(0, 0);

        /// <summary>
        /// Defines the textPointUp
        /// </summary>
        private Point textPointUp = new Point(0, 0);

        /// <summary>
        /// Defines the displayPoint
        /// </summary>
        private Point displayPoint = new Point(0, 0);

        /// <summary>
        /// Defines the duplicateObjectLocation
        /// </summary>
        private Dictionary<ObjectId, Point> duplicateObjectLocation = new Dictionary<ObjectId, Point>();

        /// <summary>
        /// Defines the selectedObjectLocation
        /// </summary>
        private Point selectedObjectLocation = new Point(100, 100);

        /// <summary>
        /// Defines the eventType
        /// </summary>
        public EventType eventType = EventType.None;

        /// <summary>
        /// Defines the currentAreaEraserSize
        /// </summary>
        private Size currentAreaEraserSize = new Size(80, 80);

        /// <summary>
        /// Defines the currentDefaultAreaEraserSize
        /// </summary>
        private Size currentDefaultAreaEraserSize = new Size(80, 80);

        /// <summary>
        /// Defines the prevEraserPoint
        /// </summary>
        private Point prevEraserPoint = new Point(-100, -100);

        /// <summary>
        /// Defines the _doubleTapStopWatch
        /// </summary>
        private Stopwatch _doubleTapStopWatch = new Stopwatch();
        #endregion
        /// <summary>
        /// Defines the ImportImageMarginOffset
        /// </summary>
        int ImportImageMarginOffset = 32;
        public bool isImageImported = true;
        #region [ Constructors ]
        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        /// <param name="isTransparent">The isTransparent<see cref="bool"/></param>
        /// <param name="fileName">The filename<see cref="string"/></param>
        /// <param name="fileType">The fileType<see cref="FileTypes"/></param>
        /// <param name="location">The location<see cref="Point"/></param>
        public MainWindow(bool isTransparent, string fileName, FileTypes fileType, OpenTypes openType, Point location, SHPenNoteController inputnoteController, int PageToOpen = 0)
        {
            // Window_id starts at -1 for every new instance, so each construction takes the next
            // value of windowCount: the first window gets 1, the second 2, and so on.
            if (Window_id < 0)
            {
                windowCount += 1;
                Window_id = windowCount;
            }

            // Must run before any XAML-named element such as drawingCanvas, PSClassicMenuControl
            // or SubGrid is touched below, because those fields are only set by
            // InitializeComponent.
            InitializeComponent();

            IsTransparent = isTransparent;
            drawingCanvas.SetCanvasTransparency(isTransparent);
            // True only when the App's TouchPenMode is DonotUseActivePen; the canvas is
            // initialised in that lighter mode when the active pen is not used.
            var IsLiteOSOn = ((App)Application.Current).postApplySettings.TouchPenMode == UseActivePen.DonotUseActivePen ? true : false;
            drawingCanvas.InitializeCanvas(IsLiteOSOn);

            SetMainWindowMinimumSize();

            this.tokorotenArgs = new TokorotenPropertyEventArgs(TokorotenEventType.None);

            // If no monitor covers the requested point, the window falls back to the origin rather
            // than opening off-screen; later monitor lookups then use (0,0).
            if (!Globals.CheckIfMonitorPresentAtLocation(location.X, location.Y))
            {
                this.Left = 0;
                this.Top = 0;
            }
            else
            {
                this.Left = location.X;
                this.Top = location.Y;
            }

            App app = (App)Application.Current;
            try
            {
                // Loads the font name from the resource string "MainFont"; any exception (for
                // example a missing entry giving a null name) is swallowed and the default font is
                // kept.
                this.FontFamily = new System.Windows.Media.FontFamily(Properties.Resources.ResourceManager.GetString("MainFont"));
            }
            catch { }
            // Snapshots the App's input-device flags into this window; bool values are copied, so
            // later changes on the App are not seen here unless copied again.
            IsBigPad2PenOn = app.IsBigPad2PenOn;
            IsBigPad1PenOn = app.IsBigPad1PenOn;
            IsDigitizerOn = app.IsDigitizerOn;
            IsMouseOn = app.IsMouseOn;
            IsDualTouchOn = app.IsDualTouchOn;
            IsGestureOn = app.IsGestureOn;
            // The canvas gets the dual-touch flag from the App and the multi-touch and dual-touch
            // choices from the current settings.
            drawingCanvas.SetIsDualTouchOn(IsDualTouchOn);
            drawingCanvas.SetIsMultitouchOn(MainTab.currentSettings.PensoftAppSettings.MultiTouch);
            drawingCanvas.SetDualTouch(MainTab.currentSettings.PensoftAppSettings.DualTouch);

            // A non-empty name replaces fileOpenedinTokoroten; an empty name keeps the previous
            // value, which then becomes this window's fileName.
            if (string.Empty != fileName)
            {
                fileOpenedinTokoroten = fileName;
            }
            this.fileName = fileOpenedinTokoroten;
            this.PSClassicMenuControl.onClassicmenuSelectedEventHandler += PSClassicMenuControl_onClassicmenuSelectedEventHandler;
            this.PSClassicMenuControl.OnClassicMenuOrientationChange += PSClassicMenuControl_OnClassicMenuOrientationChange;

            //To check and open Tokoroten based on Transparency
            if (isTransparent && fileType == FileTypes.Unknown)
            {
                // An unknown type is resolved from the window kind: Swso for a transparent overlay
                // and Swsx for an opaque sheet; saveFileType keeps the resolved value.
                fileType = FileTypes.Swso;
            }
            if (!isTransparent && fileType == FileTypes.Unknown)
            {
                fileType = FileTypes.Swsx;
            }
            saveFileType = fileType;

            //Initialize notemanager
            InitializeNoteManager(isTransparent, fileName, saveFileType, openType, inputnoteController, PageToOpen);
            // When AbruptlyClosed is set, the constructor stops here, so none of the styling,
            // sizing, settings or event wiring below is applied.
            if (AbruptlyClosed)
                return;

            // A transparent window uses a transparent background and hides the sheet colour panel;
            // WindowStyle is set to None below, which WPF requires for a window that allows
            // transparency.
            if (isTransparent)
            {
                hideSheetBackgroundColorPanel = true;
                AllowsTransparency = true;
                this.Background = new Media.SolidColorBrush(Media.Colors.Transparent);
            }
            else
            {
                hideSheetBackgroundColorPanel = false;
                this.Background = new Media.SolidColorBrush(Media.Colors.LightGray);
                // Only a named Swsx or Swso file prefixes the title, for example
                // "C:\notes\plan.swsx" gives "plan - " followed by the existing title; anything
                // else uses the application title resource.
                if (!string.IsNullOrEmpty(fileName) && (fileType == FileTypes.Swsx || fileType == FileTypes.Swso))
                {
                    Title = System.IO.Path.GetFileNameWithoutExtension(fileName) + " - " + Title;
                }
                else
                {
                    Title = Properties.Resources.ApplicationTitle;
                }
            }
            // No standard frame, and the only resize action is minimising; the size is fixed to
            // the work area of the monitor at Left and Top.
            this.WindowStyle = WindowStyle.None;
            this.ResizeMode = ResizeMode.CanMinimize;
            Rect rect = Globals.GetCurrentMonitorWorkAreaForLocation(Left, Top, this);
            this.Width = rect.Width;
            this.Height = rect.Height;

            // Render intervals come from the App so every window uses the same dynamic and static
            // timing.
            this.dynamicinterval = ((App)Application.Current).dynamicinterval;
            this.staticinterval = ((App)Application.Current).staticinterval;
            // Replaces the field-initialised manager with one built from App.DefaultSettings.
            settingsForCurrentWindow = new SettingsManager(App.DefaultSettings);

            // Runs after InitializeNoteManager, so the context menu, capture interval and event
            // registrations are set up on a window whose note controller is already assigned.
            CommonInitializationForTokoroten();

            // Needs noteController, which InitializeNoteManager assigned earlier; scale-factor
            // changes from the multitouch canvas are then routed back to this window.
            multitouchCanvas.InitializeObjects(this, noteController, SubGrid, UICanvas, drawingCanvas, inputdynamicRenderer);

            multitouchCanvas.OnScaleFactorChanged += multitouchCanvas_OnScaleFactorChanged;
            this.PreviewKeyDown += MainWindow_PreviewKeyDown;
            InitializeDrawingCanvasEvents();
            InitializeStickyNoteInterface();
        }

        /// <summary>
        /// Setup steps used by this window kind: stylus feedback, magnifier, whiteboard limit,
        /// window identity, capture delay, folders, context menu and the event registrations.
        /// </summary>
        private void CommonInitializationForTokoroten()
        {
            DisableStylusFeedback();
            InitializeMagnifier();
            InitMaxWhiteBoards();
            // Each window gets a fresh Guid, so square menu entries stored under windowNumber
            // never clash between windows.
            this.windowNumber = Guid.NewGuid();

            InitializeCaptureDelayValue();
            CreatePensoftFolders();
            this.contextMenu = new ContextMenuControl();
            this.contextMenu.OnMenuItemSelection += this.contextMenu_OnMenuItemSelection;
            // The capture interval setting is in milliseconds; a value of 500 gives a TimeSpan of
            // 0.5 seconds, and the same number is passed to the canvas so both use one interval.
            CaptureObjectTimeInterval = new TimeSpan(0, 0, 0, 0, App.DefaultSettings.PensoftAppSettings.CaptureInterval);
            this.drawingCanvas.setCaptureInterval(App.DefaultSettings.PensoftAppSettings.CaptureInterval);

            // Bindings inside SubGrid resolve against this window's properties.
            SubGrid.DataContext = this;

            RegisterTokorotenMainwindowEvents();
            RegisterNotemanagerEventsForTokoroten();
            RegisterClassicmenuEventsForTokoroten();
        }


        #endregion

        #region Overlay Initializations

        /// <summary>
        /// To initialize note manager
        /// </summary>
        internal void InitializeNoteManager(bool isOverlay, string fileName, FileTypes fileType, OpenTypes openType, SHPenNoteController inputnoteController, int PageToOpen)
        {
            //Creates NoteManager Control
            CreateBoardListControl();

            // The controller comes from the caller and must be set before anything below, since
            // OpenPage, GetDefaultPageData and GetSortedPages all go through it.
            noteController = inputnoteController;
            InitializeStickyNoteInterface();

            // A named file that is not Png, Bmp, Jpeg or Tiff is treated as a document: OpenPage
            // without an id closes the canvas page and shows the dummy page, then the file details
            // are recorded and navigation is shown. Images and empty names take the other branch.
            if (fileType != FileTypes.Png
                && fileType != FileTypes.Bmp
                && fileType != FileTypes.Jpeg
                && fileType != FileTypes.Tiff
                && !string.IsNullOrEmpty(fileName))
            {
                OpenPage();
                SetOpenedFileInformation(fileName, fileType);
                ShowNavigationControl();
            }
            else
            {
                bool isBackUpOpened = false;
                // Backup recovery: the first note in BackUpNotes whose default page background
                // matches the window kind is chosen, White for an opaque sheet and Transparent for
                // an overlay.
                if (((App)Application.Current).isBackUpFile)
                {
                    NoteId noteIdToOpen = null;

                    foreach (NoteId noteId in ((App)Application.Current).BackUpNotes)
                    {
                        PageData pageIndex = noteController.GetDefaultPageData(noteId);
                        if (pageIndex != null)
                        {
                            if (pageIndex.Background.BackgroundType == BackgroundTypes.White && !isOverlay)
                            {
                                noteIdToOpen = noteId;
                                break;
                            }
                            else if (pageIndex.Background.BackgroundType == BackgroundTypes.Transparent && isOverlay)
                            {
                                // When Globals.IsMichigan2STB is true, a matching transparent
                                // backup is removed from the list instead of opened, and the
                                // search stops, so no backup is opened for this window.
                                if (!Globals.IsMichigan2STB())
                                {
                                    noteIdToOpen = noteId;
                                    break;
                                }
                                else
                                {
                                    ((App)Application.Current).BackUpNotes.Remove(noteId);
                                    break;
                                }
                            }
                        }
                    }

                    if (noteIdToOpen != null)
                    {
                        try
                        {
                            // PageSetup is called without a page number, so it opens the first
                            // sorted page when the note has any.
                            pages = noteController.OpenNote(noteIdToOpen);
                            if (pages != null)
                            {
                                PageSetup();
                            }

                            SetOpenedFileInformation(fileName, fileType);
                            if (noteIdToOpen != null)
                                ((App)Application.Current).BackUpNotes.Remove(noteIdToOpen);

                            ShowNavigationControl();
                            // Once the last backup note has been consumed, isBackUpFile is cleared
                            // so later windows skip this search.
                            if (((App)Application.Current).BackUpNotes.Count == 0)
                                ((App)Application.Current).isBackUpFile = false;

                            // Set as the last step, so any exception above leaves it false and the
                            // code below falls back to the non-backup path.
                            isBackUpOpened = true;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                // Neither a document nor a backup was opened, so the window starts from the
                // controller's existing sorted pages.
                if (!isBackUpOpened)
                {
                    Size area = GetWorkingArea();
                    BackgroundSettingTransparent bgSetting = new BackgroundSettingTransparent();
                    if (isOverlay)
                    {
                        bgSetting = new BackgroundSettingTransparent();
                        Forms.Screen currentMonitor = Globals.GetMonitor(this.Left, this.Top, this);
                        Point scalefactors = Globals.GetCurrentScalingFactorForDPI();
                        if (currentMonitor != null)
                        {
                            area = new Size(currentMonitor.WorkingArea.Width * scalefactors.X, currentMonitor.WorkingArea.Height * scalefactors.Y);
                        }
                        // Default type for an overlay; it is replaced below when an image file
                        // name gives a more specific type.
                        fileType = FileTypes.Swso;
                    }
                    else
                    {
                        // Default type for an opaque sheet, again replaced below when an image
                        // file name is given.
                        fileType = FileTypes.Swsx;
                        Media.Color color = App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackground;
                        bool isShowGridline = App.DefaultSettings.PensoftAppSettings.ShowGridLines;
                        BackgroundSettingWhite whiteSetting = new BackgroundSettingWhite(color);
                    }
                    // OpenPage is called without an id, which closes the canvas page and shows the
                    // dummy page canvas.
                    pages = noteController.GetSortedPages(SortTypes.Ascending);
                    OpenPage();

                    // A non-empty name here can only be an image or an empty-named document, since
                    // other named documents took the first branch. The lower-cased extension picks
                    // the type: "Photo.JPG" gives ".jpg" and so Jpeg; an unlisted extension keeps
                    // Swso or Swsx.
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        List<string> imageFiles = new List<string>();
                        imageFiles.Add(fileName);
                        switch (System.IO.Path.GetExtension(fileName).ToLowerInvariant())
                        {
                            case ".png":
                                fileType = FileTypes.Png;
                                break;
                            case ".jpeg":
                            case ".jpg":
                                fileType = FileTypes.Jpeg;
                                break;
                            case ".tiff":
                            case ".tif":
                                fileType = FileTypes.Tiff;
                                break;
                            case ".bmp":
                                fileType = FileTypes.Bmp;
                                break;
                        }
                        // The single file is wrapped in a list because the import routine takes a
                        // set of files.
                        ImportImageFilesInTokorotenMode(imageFiles, null, true, false);
                        SetOpenedFileInformation(fileName, fileType);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the page at the zero-based position PageToOpen in the ascending list when it
        /// exists; with 3 pages a value of 3 or -1 is out of range and OpenPage without an id is
        /// used instead.
        /// </summary>
        internal void PageSetup(int PageToOpen = 0)
        {
            pages = noteController.GetSortedPages(SortTypes.Ascending);
            if (pages != null && pages.Count > 0 && PageToOpen >= 0 && pages.Count > PageToOpen)
            {
                OpenPage(pages[PageToOpen]);
                UpdatePageIndexDetails();
            }
            else
            {
                OpenPage();
            }
        }

        /// <summary>
        /// Only acts in Tokoroten mode; in any other application mode the call does nothing.
        /// </summary>
        internal void OpenPage(PageId pageId = null)
        {
            if (((App)Application.Current).ApplicationMode == App.AppMode.Tokoroten)
            {
                if (this.drawingCanvas != null)
                {
                    // The canvas is sized to the whole monitor bounds, not the work area, and
                    // never smaller than the minimum sheet size: a 640-wide monitor is raised to
                    // Constants.MinimumSheetWidth if that is larger.
                    Forms.Screen currentMonitor = Globals.GetMonitor(this.Left, this.Top, this);
                    Size newCanvasSize = new Size(currentMonitor.Bounds.Width, currentMonitor.Bounds.Height);
                    if (newCanvasSize.Width < Constants.MinimumSheetWidth)
                    {
                        newCanvasSize.Width = Constants.MinimumSheetWidth;
                    }
                    if (newCanvasSize.Height < Constants.MinimumSheetHeight)
                    {
                        newCanvasSize.Height = Constants.MinimumSheetHeight;
                    }

                    drawingCanvas.ReSize(newCanvasSize);
                }
                if (this.drawingCanvas == null)
                {
                    this.tokorotenCanvasUpdatedEvent = (sender, e) =>
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (this.IsActive)
                            {
                                if (drawingCanvas.IsOpenedPage)
                                {
                                    this.UpdateSheetThumbnails(currentPageId, objectCanvas.GetPageIndex());
                                }
                            }
                        }));
                        UpdatePanImage();
                    };

                    this.drawingCanvas.OnSHPenCanvasUpdated += this.tokorotenCanvasUpdatedEvent;
                }

                // Keeps fileName in step with the shared fileOpenedinTokoroten each time a page is
                // opened.
                this.fileName = fileOpenedinTokoroten;

                // The old index is read before the page switch so the animation direction can be
                // worked out; with no current page there is nothing to compare, so the first load
                // is not animated.
                int currentPageIndex = 0;
                bool animatePage = true;
                if (this.currentPageId != null)
                {
                    currentPageIndex = this.objectCanvas.GetPageIndex();
                }
                else
                {
                    //No transiton on first loading.
                    animatePage = false;
                }
                this.currentPageId = pageId;
                // The current canvas page is closed before the next one is opened, including when
                // pageId is null.
                this.drawingCanvas.ClosePage();

                // Sticky notes are reloaded for a real page; for a null page they are only closed,
                // further down.
                if (pageId != null)
                {
                    this.CloseStickyNote();
                    this.OpenStickyNote();
                }

                this.drawingCanvas.OpenPage(pageId);
                int currentCanvasPageIndex = this.drawingCanvas.GetPageIndex();

                // A null page leaves the dummy page canvas visible; a real page hides it and
                // refreshes the index display and canvas size.
                if (pageId == null)
                {
                    this.CloseStickyNote();
                    this.DummyPageCanvas.Visibility = Visibility.Visible;
                }
                else
                {
                    this.DummyPageCanvas.Visibility = Visibility.Collapsed;
                    this.UpdatePageIndexDetails();
                    this.ResetCanvasSize();
                }

                // For example, moving from index 4 to index 2 gives true, a backwards animation;
                // moving from 2 to 4 gives false; the same index gives no animation.
                var isPreviousPage = currentCanvasPageIndex < currentPageIndex ? true : false;

                if (currentCanvasPageIndex != currentPageIndex && animatePage)
                {
                    PageAnimeStart(isPreviousPage);
                }
            }
        }



        /// <summary>
        /// Handle Display recieved events from UI thread.
        /// </summary>
        private void drawingCanvas_UpdateSettingsChanged_tokoroten()
        {
            // Thumbnail refresh is queued on the dispatcher and runs only if this window is active
            // and has an open page; UpdatePanImage runs at once on the calling thread, so it
            // finishes before the queued refresh.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (this.IsActive)
                {
                    if (drawingCanvas.IsOpenedPage)
                    {
                        this.UpdateSheetThumbnails(currentPageId, objectCanvas.GetPageIndex());
                    }
                }
            }));
            UpdatePanImage();
        }
        #endregion

        #region Multipage intialization.
        /// <summary>
        /// Hnadle Multi sheet opening in tokoroten mode.(The currentSelected page will get displayed in all tokoroten windows, in the same sequence as in sheet list.).
        /// </summary>
        internal void HandleMultiSheetOpenInTokorotenMode(bool animatePage = true)
        {
            // Each other window shows the page at its own distance from this one: offsets are i
            // minus this window's position. With 3 windows and this one at position 1, the offsets
            // are -1 and +1, so window 0 shows the previous page and window 2 the next.
            if (((App)Application.Current).ApplicationMode == App.AppMode.Tokoroten)
            {
                var nextPagePriorityList = new List<int>();
                bool isPreviousPage = true;
                //Get current tokoroten instance number.
                int currentwindowNumber = TokorotenMultipageController.tokorotenViews.Values.ToList().IndexOf(this);

                // The page list is reloaded each time; with no pages the method returns without
                // touching any window.
                this.pages = this.noteController.GetSortedPages(SortTypes.Ascending);
                if (this.pages == null)
                {
                    return;
                }

                // Position of this window's current page in the ascending list; the offsets below
                // are added to it.
                var currentIndex = this.pages.IndexOf(this.currentPageId);

                for (int i = 0; i < TokorotenMultipageController.tokorotenViews.Count; i++)
                {
                    if (i != currentwindowNumber)
                    {
                        nextPagePriorityList.Add(i - currentwindowNumber);
                    }
                }
                // This window's own thumbnail is refreshed before the other windows are changed.
                this.PSNoteManager.UpdateThumbnail(this.noteController.GetPageThumbnail(this.currentPageId, new Size()), this.objectCanvas.GetPageIndex());

                //Open current page in all other windows.     
                foreach (var tokoroten in TokorotenMultipageController.tokorotenViews.Values)
                {
                    var tokorotenWindowNumber = TokorotenMultipageController.tokorotenViews.Values.ToList().IndexOf(tokoroten);
                    var nextPageId = this.currentPageId;

                    // Offsets are taken in the same order the windows are visited, so each other
                    // window takes the next unused offset; this window takes none.
                    if (tokoroten.Equals(this) || nextPagePriorityList.Count <= 0)
                    {
                        continue;
                    }

                    // An index before the first page or past the last, such as 0 + (-1), gives a
                    // null id, and that window is sent to the dummy page.
                    var nextIndex = currentIndex + nextPagePriorityList.FirstOrDefault();
                    if (nextIndex >= 0 && this.pages.Count > nextIndex)
                    {
                        nextPageId = this.pages[currentIndex + nextPagePriorityList.FirstOrDefault()];
                    }
                    else
                    {
                        nextPageId = null;
                    }

                    //remove chosen selection
                    nextPagePriorityList.Remove(nextPagePriorityList.FirstOrDefault());

                    if (nextPageId != null)
                    {
                        //Opens page in other sheets
                        var animeStart = tokoroten.currentPageId != null ? false : true;

                        tokoroten.OpenPage(nextPageId);

                        //Resize - to synchronize the other sheet dimensions to this sheet(Z order issue).
                        tokoroten.ResetCanvasSize();

                        // The other window's thumbnail list and the list control's item source are
                        // both set from this window's ThumbnailListData, so every window shows the
                        // same thumbnails.
                        tokoroten.PSNoteManager.PageThumbnailsControl.ThumbnailListData = this.PSNoteManager.PageThumbnailsControl.ThumbnailListData;
                        tokoroten.PSNoteManager.NoteThumbnailList.ItemsSource = this.PSNoteManager.PageThumbnailsControl.ThumbnailListData;

                        tokoroten.UpdatePageIndexDetails();

                        // True when the target window comes after this one in the collection,
                        // false when it comes before.
                        isPreviousPage = currentwindowNumber < tokorotenWindowNumber ? true : false;

                        if (animatePage && animeStart)
                        {
                            tokoroten.PageAnimeStart(isPreviousPage);
                        }
                    }
                    else
                    {
                        tokoroten.OpenPage();
                    }
                }
            }
        }


        #endregion

        #region Methods

        /// <summary>
        /// Closes All sheets Preview controls.
        /// </summary>
        /// <param name="closeCurrent">The closeCurrent<see cref="bool"/></param>
        internal void CloseallPages(bool closeCurrent = false)
        {
        }

        /// <summary>
        /// This method updates other form squaremenu settings
        /// </summary>
        private void UpdateSqauremenuForAllWindows()
        {
            //Check if the list has any active squaremenu
            Squaremenu squaremenuToupdate = null;
            // Windows are visited from last to first, and each loaded window with a square menu
            // becomes the current source. A window without one gets the source found so far: with
            // 3 windows where only the middle one qualifies, the first window gets the middle
            // window's menu and the last gets nothing.
            IDictionary<int, SquaremenuSubmenuInfo> squaremenuShortCuts = new Dictionary<int, SquaremenuSubmenuInfo>();
            for (int i = TokorotenMultipageController.tokorotenViews.Count; i > 0; i--)
            {
                MainWindow currentTokorotenObj = TokorotenMultipageController.tokorotenViews.Values.ToList()[i - 1];

                //Update current dynamicsquaremenu
                if ((currentTokorotenObj.localSquareMenu != null && currentTokorotenObj.localSquareMenu.squareMenuControl != null) && (currentTokorotenObj.IsLoaded))
                {
                    squaremenuToupdate = currentTokorotenObj.localSquareMenu;
                    // Shortcut entries are taken only from a qualifying window with a non-empty
                    // list; the one met last in the loop wins.
                    if (currentTokorotenObj.SquareMenuIconList.Count > 0)
                        squaremenuShortCuts = currentTokorotenObj.SquareMenuIconList;
                }
                if (squaremenuToupdate != null)
                {
                    currentTokorotenObj.localSquareMenu = squaremenuToupdate;
                    ((App)Application.Current).squareMenuWindowList[currentTokorotenObj.windowNumber] = squaremenuToupdate;
                }
                // Windows lacking dynamic settings get a new DynamicSettings built from the
                // defaults.
                if (currentTokorotenObj.settings == null)
                {
                    currentTokorotenObj.settings = new DynamicSettings(App.DefaultSettings.PensoftAppSettings.DynamicSettings);
                }
            }

            // No loaded window had a square menu, so there is nothing to show or copy.
            if (squaremenuToupdate == null)
            {
                return;
            }

            // The chosen menu is made visible only when the menu style is SquareMenu and
            // BigPad2Pen is off.
            if (!IsBigPad2PenOn && MenuStyle.SquareMenu == MainTab.currentSettings.PensoftAppSettings.MenuStyle)
            {
                squaremenuToupdate.squareMenuControl.Visibility = Visibility.Visible;
            }

            // This window adopts the collected shortcuts only when its own list is empty.
            if (SquareMenuIconList.Count() == 0 && squaremenuShortCuts.Count > 0)
            {
                SquareMenuIconList = squaremenuShortCuts;
            }
        }
        #endregion

        #region Page Delete Related

        /// <summary>
        /// The indexes are one-based positions in the ascending list: [2, 3] selects pageIds[1] and
        /// pageIds[2].
        /// </summary>
        internal void DeletePageTokoroten(List<int> pageIndexes)
        {
            var deletePages = new Collection<PageId>();
            var pageIds = noteController.GetSortedPages(SortTypes.Ascending);
            foreach (var index in pageIndexes)
            {
                if (pageIds != null)
                {
                    var pageId = pageIds[index - 1];
                    deletePages.Add(pageId);
                }
            }

            // Any window showing a page about to be deleted has its sticky notes closed first.
            foreach (var tokoroten in TokorotenMultipageController.tokorotenViews.Values)
            {
                if (deletePages.Contains(tokoroten.currentPageId))
                {
                    tokoroten.CloseStickyNote();
                }
            }

            var currentCanvasPageIndex = this.objectCanvas.GetPageIndex();
            this.RemovedObjectsFromCanvas(false);

            ProgressBarHandler handler = null;
            // The wait indicator is shown only when more than one page is deleted.
            if (deletePages.Count() > 1)
            {
                handler = new ProgressBarHandler(0, Left * Globals.GetCurrentScalingFactorForDPI().X, new Size(this.ActualWidth, this.ActualHeight));
                handler.ShowIndeterminateProgressBar(Properties.Resources.PleaseWait);
            }

            try
            {
                // When every page is deleted, their sticky notes and bookmarks are removed, all
                // pages go in one call, the thumbnails are cleared, and a fresh page is inserted
                // so the note is never left empty.
                if (deletePages.Count == noteController.GetPageCount())
                {
                    foreach (var page in deletePages)
                    {
                        this.stickyNoteController.DeleteStickyNotesOnPage(page);
                        this.bookMarkController.DeleteBookMark(page);
                    }
                    noteController.DeletePage(noteController.GetSortedPages(SortTypes.Ascending));
                    this.PSNoteManager.PageThumbnailsControl.ThumbnailListData.Clear();

                    // Waits on the controller before the replacement page is added.
                    noteController.WaitRequest();
                    InsertPageAfterDelete_Tokoroten();

                    if (handler != null)
                    {
                        // Closed and nulled here, so the finally block does not wait or close a
                        // second time.
                        handler.Close();
                        handler = null;
                    }
                }
                else
                {

                    // For a partial delete, each page's sticky notes, bookmark and thumbnail go
                    // before the page itself, because the thumbnail position is read from the page
                    // data while the page still exists.
                    foreach (var page in deletePages)
                    {
                        this.stickyNoteController.DeleteStickyNotesOnPage(page);
                        this.bookMarkController.DeleteBookMark(page);
                        this.PSNoteManager.RemoveThumbnail(noteController.GetPageData(page).PageIndex);
                        noteController.DeletePage(page);
                    }
                    pageIds = noteController.GetSortedPages(SortTypes.Ascending);

                    this.CloseallPages();
                    // For example, with 4 pages left and a canvas index of 3, 3 < 4 picks
                    // pageIds[2]; with 3 pages left and an index of 3 the last page is picked.
                    this.currentPageId = currentCanvasPageIndex >= pageIds.Count ? pageIds.Last() : pageIds[currentCanvasPageIndex - 1];

                    this.objectCanvas.ClosePage();
                    this.OpenStickyNote();
                    this.objectCanvas.OpenPage(this.currentPageId);
                    // The new current page is opened here, then neighbouring pages are spread to
                    // the other windows and the sheet list thumbnails are rebuilt.
                    this.HandleMultiSheetOpenInTokorotenMode();
                    this.ResetCanvasSize();
                    RefreshSheetListThumbnailData();

                }
            }
            catch (Exception ex)
            {
                // Any failure shows the default error message on the active window and is logged;
                // the method does not rethrow.
                Globals.ShowPensoftMessage(Properties.Resources.DefaultErrorMessage, MessageBoxButton.OK, MessageBoxImage.Error, ((App)Application.Current).ActiveWindow);
                Globals.Log(ex);
            }
            finally
            {
                // Runs when the wait indicator is still open: the controller is waited on and the
                // indicator is closed, on success or failure.
                if (handler != null)
                {
                    noteController.WaitRequest();
                    if (handler != null)
                    {
                        handler.Close();
                        handler = null;
                    }
                }
            }
        }

        /// <summary>
        /// Inserts the page after delete_ tokoroten
        /// </summary>
        private void InsertPageAfterDelete_Tokoroten()
        {
            // A new page is added only below Constants.MaxNumberOfSheets; otherwise a message is
            // shown and the current page is left as it was.
            if (noteController.GetPageCount() < Constants.MaxNumberOfSheets)
            {
                PageId id;
                BackgroundSetting bgSetting = null;
                Size area = GetWorkingArea();
                // An overlay page spans the whole monitor with a transparent background; an opaque
                // page uses the working area and the default sheet colour.
                if (this.IsTransparent)
                {
                    area = Globals.GetCurrentMonitorTotalSize(this);
                    bgSetting = new BackgroundSettingTransparent();
                }
                else
                {
                    Media.Color color = App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackground;
                    bool isShowGridline = App.DefaultSettings.PensoftAppSettings.ShowGridLines;
                    bgSetting = new BackgroundSettingWhite(color);
                }
                PageData pageData = new PageData(1, area, bgSetting, DateTime.UtcNow.Ticks);
                // The new page becomes current, its background is captured, and the canvas is
                // reopened on it before sizing and thumbnails are updated.
                id = noteController.AddPage(pageData);
                currentPageId = id;
                CaptureBackgroundForTransparent();
                objectCanvas.ClosePage();
                this.objectCanvas.OpenPage(this.currentPageId);
                ResetCanvasSize();
                // The thumbnail is inserted at position 0 with this window's page index as its
                // label.
                this.PSNoteManager.AddThumbnail(noteController.GetPageThumbnail(this.currentPageId, pageThumbnailSize), 0, this.objectCanvas.GetPageIndex().ToString(), isTransparent);
                // The other windows are refreshed to match the new page layout.
                this.HandleMultiSheetOpenInTokorotenMode();
                this.UpdatePageIndexDetails();
            }
            else
            {
                Globals.ShowPensoftMessage(Properties.Resources.MaxNumberOfSheets, MessageBoxButton.OK, MessageBoxImage.Error, ((App)Application.Current).ActiveWindow);
            }
        }
        #endregion
        #region UpdatePages

        /// <summary>
        /// Pushes this window's thumbnail list to every other window and hides their thumbnail
        /// context menus, so all windows show one list.
        /// </summary>
        internal void UpdateSheetThumbnailCollection()
        {
            foreach (var tokoroten in TokorotenMultipageController.tokorotenViews.Values.Where(P => !P.Equals(this)))
            {
                tokoroten.PSNoteManager.PageThumbnailsControl.ThumbnailListData = this.PSNoteManager.PageThumbnailsControl.ThumbnailListData;
                tokoroten.PSNoteManager.NoteThumbnailList.ItemsSource = this.PSNoteManager.PageThumbnailsControl.ThumbnailListData;
                tokoroten.PSNoteManager.PageThumbnailsControl.HideAllContextMenus();
            }
        }

        /// <summary>
        /// Queued on the dispatcher; nothing happens unless this window's multitouch and drawing
        /// canvases are loaded and a page is open.
        /// </summary>
        internal void UpdateSheetThumbnails(PageId id, int index)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (!this.multitouchCanvas.IsLoaded || !this.drawingCanvas.IsLoaded || !this.objectCanvas.IsOpenedPage)
                    {
                        return;
                    }

                    // Every loaded window, this one included, gets the thumbnail of id at position
                    // index, rendered by this window's controller with an empty size; a null id
                    // skips all windows.
                    foreach (var tokoroten in TokorotenMultipageController.tokorotenViews.Values)
                    {
                        if (tokoroten.IsLoaded && id != null)
                        {
                            tokoroten.PSNoteManager.UpdateThumbnail(this.noteController.GetPageThumbnail(id, new Size()), index);
                        }
                    }
                }
                catch
                {
                }
            }));
        }
        #endregion
    }
}
