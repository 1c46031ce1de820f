/*
 * Holds the application's saved preferences as one XML-serializable object. The parameterless
 * constructor fills in defaults from the screen work area, the installed feature set, the culture
 * and the connected pen hardware. The copy constructor builds a second instance from an existing
 * one. XmlSerializer runs the parameterless constructor before it applies stored elements, so any
 * setting absent from a saved file keeps the default computed here. Two runtime-only properties
 * marked XmlIgnore sit beside stored counterparts, so the value in effect can differ from the one
 * written to disk.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using Sharp.CustomDialog;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using Screen = System.Windows.Forms.Screen;

namespace PenSoft {
    /// <summary>
    /// Serializable concerns runtime serialization only; the XML layout comes from the XmlElement
    /// and XmlIgnore attributes on each member, which XmlSerializer reads.
    /// </summary>
    [Serializable]
    public class ApplicationSettings {
        /// <summary>
        /// Saved files contain the element names given in these attributes, not the property names.
        /// Renaming a property is harmless to stored data. Changing a name string makes existing
        /// files lose that setting, and it falls back to the constructor default.
        /// </summary>
        [XmlElement("CustomFileDialogSettings")]
        public CustomFileDialogSettings CustomFileDialogSettings { get; set; }

        /// <summary>
        /// Not written to XML. The parameterless constructor starts it at UseTouchPen and drops it
        /// to DonotUseActivePen when no active-pen model is connected. Deserialization leaves it at
        /// that computed value, whatever OriginalActivePen holds in the file.
        /// </summary>
        [XmlIgnore]
        public UseActivePen ActivePenMode { get; set; }

        /// <summary>
        /// Stored under the element name "TouchPen". The constructor copies the intended mode here
        /// before the hardware check, so the saved choice survives on machines without an active
        /// pen.
        /// </summary>
        [XmlElement("TouchPen")]
        public UseActivePen OriginalActivePen { get; set; }

        /// <summary>
        /// Runtime-only value, defaulting to true; it is not read back from the file.
        /// </summary>
        [XmlIgnore]
        public bool AutoPenEraserMode { get; set; }

        /// <summary>
        /// Persisted counterpart of AutoPenEraserMode. The constructor copies the true default into
        /// it.
        /// </summary>
        [XmlElement("AutoPenEraserMode")]
        public bool OriginalAutoPenEraser { get; set; }

        [XmlElement("DisplayBoardType")]
        public EnumDisplayBoardType DisplayBoardType { get; set; }

        /// <summary>
        /// Kept as free text; the constructor default is "FullScreen".
        /// </summary>
        [XmlElement("WhiteBoardSize")]
        public string WhiteBoardSize { get; set; }

        /// <summary>
        /// Default is three quarters of the work area, raised to the minimum window size where
        /// needed; see the constructor.
        /// </summary>
        [XmlElement("WhiteBoardLastStateSize")]
        public Size WhiteBoardLastStateSize { get; set; }

        /// <summary>
        /// X and Y come from the constructor's local variables named top and left respectively.
        /// </summary>
        [XmlElement("WhiteBoardLastStatePosition")]
        public Point WhiteBoardLastStatePosition { get; set; }

        [XmlElement("LastState")]
        public WindowState LastState { get; set; }

        [XmlElement("MoveOverlayBoardToFront")]
        public bool MoveOverlayBoardToFront { get; set; }

        [XmlElement("ShowMinimizedWindowOnDesktop")]
        public bool ShowMinimizedWindowOnDesktop { get; set; }

        [XmlElement("ShowOnScreenKeyboard")]
        public bool ShowOnScreenKeyboard { get; set; }

        [XmlElement("UseDataCabinetOnline")]
        public bool UseDataCabinetOnline { get; set; }

        [XmlElement("IsPinned")]
        public bool IsPinned { get; set; }

        [XmlElement("SheetSettings")]
        public SheetSettings SheetSettings { get; set; }

        [XmlElement("MenuStyle")]
        public MenuStyle MenuStyle { get; set; }

        /// <summary>
        /// Element name "SizeValueFor4K" differs from the property name; keep it as is to match
        /// saved files.
        /// </summary>
        [XmlElement("SizeValueFor4K")]
        public MenuSize4K MenuSize4K { get; set; }

        [XmlElement("FileSortType")]
        public CustomFileDialog.FileSortType FileSortTypeOrder { get; set; }

        [XmlElement("StorageType")]
        public DialogResult.StorageType StorageType { get; set; }

        /// <summary>
        /// Assignments run in a fixed order, and later steps read values set earlier. Language sets
        /// CUD, which the three PenSettings receive; MultiTouch picks the input flags;
        /// ActivePenMode is copied into OriginalActivePen before being downgraded. Reordering them
        /// changes the defaults. The constructor queries Globals, App and the screen, so each new
        /// instance reflects the current hardware and culture.
        /// </summary>
        public ApplicationSettings() {
            CustomFileDialogSettings = new CustomFileDialogSettings();
            AutoPenEraserMode = true;
            WhiteBoardSize = "FullScreen";
            LastState = WindowState.Maximized;
            TouchPenUtilityVersion = "2.1.0.1";
            PensoftwareVersion = string.Empty;

            // SystemParameters.WorkArea is the primary display's work area, excluding the taskbar.
            // The monitor location supplies the offset the window is placed from.
            var area = SystemParameters.WorkArea;
            var defaultLocation = Globals.GetCurrentMonitorLocation(null);

            // The window starts at three quarters of the work area, inset by one eighth, which
            // centres it. A 1920×1040 work area at monitor origin (0,0) gives 1440×780 at
            // (240,130).
            var width = (3 * area.Width) / 4;
            var height = (3 * area.Height) / 4;
            // top holds the horizontal offset (monitor X plus one eighth of the width), and left
            // holds the vertical one. They become the Point's X and Y.
            var top = defaultLocation.X + area.Width / 8;
            var left = defaultLocation.Y + area.Height / 8;

            // The two branches do the same steps and differ only in which Constants minimum pair
            // they compare against.
            if (!Globals.Is4KResolution()) {
                // When three quarters of the width falls below the minimum, the width is raised to
                // it. The horizontal offset is then recomputed as (work-area width − minimum)/2
                // from the work area alone. If the minimum were 900 on a 1000-wide area, 750
                // becomes 900 and the offset 50.
                if (width < Constants.WindowMinimumWidth) {
                    width = Constants.WindowMinimumWidth;
                    top = (area.Width - Constants.WindowMinimumWidth) / 2;
                    // A minimum wider than the work area would give a negative offset, so it is
                    // clamped to 0.
                    if (top < 0) {
                        top = 0;
                    }
                }
                // Same rule vertically: the height is raised to the minimum and recentred within
                // the work-area height, then clamped at 0.
                if (height < Constants.WindowMinimumHeight) {
                    height = Constants.WindowMinimumHeight;
                    left = (area.Height - Constants.WindowMinimumHeight) / 2;
                    if (left < 0) {
                        left = 0;
                    }
                }
            }
            else {
                // 4K displays use their own minimum width and height; the recentring and clamping
                // match the other branch.
                if (width < Constants.WindowMinimumWidth4K) {
                    width = Constants.WindowMinimumWidth4K;
                    top = (area.Width - Constants.WindowMinimumWidth4K) / 2;
                    if (top < 0) {
                        top = 0;
                    }
                }
                if (height < Constants.WindowMinimumHeight4K) {
                    height = Constants.WindowMinimumHeight4K;
                    left = (area.Height - Constants.WindowMinimumHeight4K) / 2;
                    if (left < 0) {
                        left = 0;
                    }
                }
            }

            // Point(top, left) therefore means (x, y), not (y, x).
            WhiteBoardLastStatePosition = new Point(top, left);
            WhiteBoardLastStateSize = new Size(width, height);
            MoveOverlayBoardToFront = false;
            ShowMinimizedWindowOnDesktop = false;
            ShowOnScreenKeyboard = true;
            UseDataCabinetOnline = false;
            IsPinned = true;
            SheetSettings = new SheetSettings();
            MenuStyle = MenuStyle.SquareMenu;
            MenuSize4K = MenuSize4K.Large;
            DisplayBoardType = EnumDisplayBoardType.DisplayWhenLastClosed;
            FileSortTypeOrder = CustomFileDialog.FileSortType.ByName;
            StorageType = DialogResult.StorageType.LocalStorage;

            // CheckEducationFeature returns a string. Only an exact "1" switches the menu from the
            // square-menu default set just above to the classic menu.
            if (Globals.CheckEducationFeature().Equals("1")) {
                MenuStyle = MenuStyle.ClassicMenu;
            }

            classicMenuOrientation = ClassicMenuControl.ClassicMenuOrientation.FromLeft;
            classicMenuFloatingTypes = ClassicMenuControl.ClassicMenuFloatingTypes.Vertical;
            // Both coordinates start at double.MinValue rather than a screen position; the pan
            // window position below uses the same value.
            classicMenuFloatingPosition = new Point(double.MinValue, double.MinValue);

            PanWindowCtrlPosition = new Point(double.MinValue, double.MinValue);

            IconSize = "Large";
            DualTouch = true;
            MultiTouch = false;
            IsBigPad2PenOn = false;
            IsBigPad1PenOn = false;
            IsDigitizerOn = false;
            IsMouseOn = true;
            IsDualTouchOn = false;
            IsGestureOn = false;
            MouseCursor = false;
            NoteManagerText = false;
            ShowGridLines = true;
            GridLineSpacing = 80;
            MailSettings = new MailSettings();
            CloudSettings = new CloudSettings();
            DataCabinetSettings = new DataCabinetOnlineSettings();
            PrintDataSettings = new PrintDataSettings();
            CaptureInterval = 500;

            // CUD is true only when this culture string is exactly "ja-JP"; any other value,
            // including a neutral "ja", leaves it false.
            Language = ExternalCultureSetting.GetCultureInfo();
            if (Language == "ja-JP") {
                CUD = true;
            }
            else {
                CUD = false;
            }

            // The pens are built after CUD is known, so their numbered defaults (1 to 3) depend on
            // the culture read above.
            Pen1 = new PenSettings(1, CUD);
            Pen2 = new PenSettings(2, CUD);
            Pen3 = new PenSettings(3, CUD);
            EraserSize = 60;
            SelectType = SelectMode.RectSelect;

            ShapeSettings = new ShapeSettings();
            FontSettings = new FontSettings();

            ExternalApp1 = new ExternalApplicationSettings();
            ExternalApp2 = new ExternalApplicationSettings();
            ExternalApp3 = new ExternalApplicationSettings();
            ExternalApp4 = new ExternalApplicationSettings();
            ExternalApp5 = new ExternalApplicationSettings();
            MailingList = new AddressList();
            CloudSettings = new CloudSettings();

            DynamicSettings = new DynamicSettings();
            DynamicClassicSettings = new DynamicClassicSettings();
            // The classic-menu button layout is filled from GetDefault right after construction,
            // so a new instance never starts with an empty button set.
            DynamicClassicSettings.Button = DynamicClassicSettings.GetDefault();

            ChangePosition = true;
            LoadSquareMenuOnStartUp = true;
            GuestureTuningParameters = new GuestureTuningSettings();
            LongPressTimerInterval = new LongPressTimerInterval();
            MovingThreshold = new MovingThreshold();
            IsEraserEventCurtailOn = true;
            EraserCurtailDistanceRatio = 0.5;
            EraserSizeRatioX = 0.7;
            EraserSizeRatioY = 0.7;
            EraserSizeRatioBigPad1X = 1.4;
            EraserSizeRatioBigPad1Y = 0.7;
            AreaEraserSizeRatioX = 0;
            AreaEraserSizeRatioY = 0;
            EraserTimer = 50;
            EraserMinimumDistanceForCurtailOff = 100;
            AreaEraserSizeThresh = 0;
            BIGPAD1EraserThreshold = 60;
            BackGroundCaptureWait = 300;
            IsLightAreaEraser = false;
            IsLightEraser = false;
            OverlayBoardEraserRectangleOpacity = 0.1;
            OverlayBoardEraserRectangleColor = Colors.LightGray;
            SelectWithFinger = true;
            LDAPSupport = false;
            PANWindowStatus = true;
            SheetExpansionGestureButtonStatus = true;
            SheetDragLimit = 0.5;
            SheetPanningLimit = 100;
            MaximumStickyNotesPerPage = 20;
            MaximumStickyNotesPerSheet = 300;
            AlwaysBackground = false;
            MaxWhiteBoards = 4;
            GoogleTimeOutValue = 60.0;
            DisplayRecentFolder = true;

            // Starts at UseTouchPen; the hardware check further down may still lower the runtime
            // value.
            ActivePenMode = UseActivePen.UseTouchPen;

            // Two default profiles: one for systems Globals does not report as Michigan2STB, and
            // one driven by which BigPad is connected.
            if (!Globals.IsMichigan2STB()) {
                // MultiTouch is still false from the defaults above, so the second branch runs:
                // mouse on, everything else off. The first branch differs only in turning dual
                // touch on.
                if (MultiTouch) {
                    IsBigPad2PenOn = false;
                    IsBigPad1PenOn = false;
                    IsDigitizerOn = false;
                    IsMouseOn = true;
                    IsDualTouchOn = true;
                    IsGestureOn = false;
                }
                else {
                    IsBigPad2PenOn = false;
                    IsBigPad1PenOn = false;
                    IsDigitizerOn = false;
                    IsMouseOn = true;
                    IsDualTouchOn = false;
                    IsGestureOn = false;
                }
                // Off the Michigan2STB path, the reboot confirmation on touch-pen change is always
                // on.
                ConfirmBeforeRebootWithChangingTouchPen = true;
            }
            else {
                // BigPad2 is checked second, so if both are reported connected, BigPad2 wins and
                // BigPad1 is turned off. If neither is connected, both flags keep the false set
                // earlier.
                if (App.IsBigPad1Connected) {
                    IsBigPad1PenOn = true;
                    IsBigPad2PenOn = false;
                }
                if (App.IsBigPad2Connected) {
                    IsBigPad2PenOn = true;
                    IsBigPad1PenOn = false;
                }
                IsDigitizerOn = false;
                // Unlike the other branch, the mouse is off here, so only a connected BigPad pen
                // is enabled.
                IsMouseOn = false;
                IsDualTouchOn = false;
                IsGestureOn = false;
                // This reads the thread's current culture, not the Language property set above, so
                // the two culture decisions can disagree.
                if (Thread.CurrentThread.CurrentCulture.Name == "ja-JP") {
                    ConfirmBeforeRebootWithChangingTouchPen = true;
                }
                else {
                    ConfirmBeforeRebootWithChangingTouchPen = false;
                }
            }

            // The intended mode is copied before the hardware check. The persisted value stays
            // UseTouchPen while the runtime ActivePenMode may become DonotUseActivePen.
            OriginalActivePen = ActivePenMode;
            ActivePenMode = !Globals.IsActivePenModelConnected() ? UseActivePen.DonotUseActivePen : ActivePenMode;
            // Both eraser values are true at this point; only the runtime one is ignored by XML.
            OriginalAutoPenEraser = AutoPenEraserMode;

            UseIndividualPenSettings = false;
            IndividualPenSettings = new IndividualPenSettings();
            // Individual pen entries come from GetDefault, as the classic-menu buttons do above.
            IndividualPenSettings.Setting = IndividualPenSettings.GetDefault();
            ZoomUnitPercent = 25;
            CustomDialogLocalHistory = new Collection<string>();
            CustomDialogDcoHistory = new Collection<string>();
            CustomDialogUSBHistory = new Collection<string>();
            CustomDialogDisplayType = 0;
            CustomFileDialogFavoriteSettings = new Collection<CustomFileDialogFavoriteSetting>();
            ForceAreaEraserBIGPAD1Mode = false;
            
            IsLongPressEnabled = true;

            // y stays 0 when there is no primary screen, which gives the square menu a negative Y.
            var y = 0;
            if(Screen.PrimaryScreen != null) {
                y = Screen.PrimaryScreen.WorkingArea.Height;
            }
            // The menu sits 200 from the left and 350 above the bottom of the working area. A
            // 1040-high area gives (200, 690); with no primary screen it is (200, −350).
            SquareMenuPosition = new Point(200, y - 350);
            SaveSquareMenuPosition = false;
            LogSaveMode = true;
            IgnoreTouchPanelInputMode = false;
            TraceLog = false;
            UseCustomDialog = true;
            LongPressAnimationDuration = 0.3;
            UnlimitImageSize = false;
            SheetExpansionPercentage = "FitDisplay";
            CheckUpdater = DownloaderState.None;
            StickyNoteColorValue = StickyNotes.ModelService.StickyNoteColor.Yellow;
        }

        /// <summary>
        /// Nested settings objects are rebuilt through their own copy constructors, and value-type
        /// and string properties are copied directly. The three history collections, the favorites
        /// collection and GuestureTuningParameters are assigned by reference, so both instances
        /// share them. Only GuestureTuningParameters is checked for null before use.
        /// </summary>
        public ApplicationSettings(ApplicationSettings appSettings) {
            CustomFileDialogSettings = new CustomFileDialogSettings(appSettings.CustomFileDialogSettings);
            // Copied as is. Unlike the parameterless constructor, no hardware check lowers the
            // active-pen mode here.
            ActivePenMode = appSettings.ActivePenMode;
            AutoPenEraserMode = appSettings.AutoPenEraserMode;
            WhiteBoardSize = appSettings.WhiteBoardSize;
            LastState = appSettings.LastState;
            TouchPenUtilityVersion = appSettings.TouchPenUtilityVersion;
            PensoftwareVersion = appSettings.PensoftwareVersion;
            WhiteBoardLastStatePosition = appSettings.WhiteBoardLastStatePosition;
            WhiteBoardLastStateSize = appSettings.WhiteBoardLastStateSize;
            MoveOverlayBoardToFront = appSettings.MoveOverlayBoardToFront;
            ShowMinimizedWindowOnDesktop = appSettings.ShowMinimizedWindowOnDesktop;
            ShowOnScreenKeyboard = appSettings.ShowOnScreenKeyboard;
            UseDataCabinetOnline = appSettings.UseDataCabinetOnline;
            IsPinned = appSettings.IsPinned;
            SheetSettings = new SheetSettings(appSettings.SheetSettings);
            MenuStyle = appSettings.MenuStyle;
            MenuSize4K = appSettings.MenuSize4K;
            DisplayBoardType = appSettings.DisplayBoardType;
            FileSortTypeOrder = appSettings.FileSortTypeOrder;
            StorageType = appSettings.StorageType;
            classicMenuOrientation = appSettings.classicMenuOrientation;
            classicMenuFloatingTypes = appSettings.classicMenuFloatingTypes;
            classicMenuFloatingPosition = appSettings.classicMenuFloatingPosition;
            PanWindowCtrlPosition = appSettings.PanWindowCtrlPosition;
            IconSize = appSettings.IconSize;
            DualTouch = appSettings.DualTouch;
            MultiTouch = appSettings.MultiTouch;
            IsBigPad2PenOn = appSettings.IsBigPad2PenOn;
            IsBigPad1PenOn = appSettings.IsBigPad1PenOn;
            IsDigitizerOn = appSettings.IsDigitizerOn;
            IsMouseOn = appSettings.IsMouseOn;
            IsDualTouchOn = appSettings.IsDualTouchOn;
            IsGestureOn = appSettings.IsGestureOn;
            MouseCursor = appSettings.MouseCursor;
            NoteManagerText = appSettings.NoteManagerText;
            ShowGridLines = appSettings.ShowGridLines;
            GridLineSpacing = appSettings.GridLineSpacing;
            MailSettings = new MailSettings(appSettings.MailSettings);
            CloudSettings = new CloudSettings(appSettings.CloudSettings);
            DataCabinetSettings = new DataCabinetOnlineSettings(appSettings.DataCabinetSettings);
            PrintDataSettings = new PrintDataSettings(appSettings.PrintDataSettings);
            CaptureInterval = appSettings.CaptureInterval;
            // CUD is copied rather than recomputed from the culture. The pens are likewise copied
            // from the source instead of rebuilt from CUD.
            CUD = appSettings.CUD;
            Pen1 = new PenSettings(appSettings.Pen1);
            Pen2 = new PenSettings(appSettings.Pen2);
            Pen3 = new PenSettings(appSettings.Pen3);
            EraserSize = appSettings.EraserSize;
            SelectType = appSettings.SelectType;
            ShapeSettings = new ShapeSettings(appSettings.ShapeSettings);
            FontSettings = new FontSettings(appSettings.FontSettings);
            ExternalApp1 = new ExternalApplicationSettings(appSettings.ExternalApp1);
            ExternalApp2 = new ExternalApplicationSettings(appSettings.ExternalApp2);
            ExternalApp3 = new ExternalApplicationSettings(appSettings.ExternalApp3);
            ExternalApp4 = new ExternalApplicationSettings(appSettings.ExternalApp4);
            ExternalApp5 = new ExternalApplicationSettings(appSettings.ExternalApp5);
            MailingList = new AddressList(appSettings.MailingList);
            DynamicSettings = new DynamicSettings(appSettings.DynamicSettings);
            DynamicClassicSettings = new DynamicClassicSettings(appSettings.DynamicClassicSettings);
            // Copied from the source, although the parameterless constructor never assigns it, so
            // a default instance holds false.
            AdjustWithResolution = appSettings.AdjustWithResolution;
            ChangePosition = appSettings.ChangePosition;
            LoadSquareMenuOnStartUp = appSettings.LoadSquareMenuOnStartUp;
            LongPressTimerInterval = new LongPressTimerInterval(appSettings.LongPressTimerInterval);
            MovingThreshold = new MovingThreshold(appSettings.MovingThreshold);
            IsEraserEventCurtailOn = appSettings.IsEraserEventCurtailOn;
            EraserCurtailDistanceRatio = appSettings.EraserCurtailDistanceRatio;
            EraserSizeRatioX = appSettings.EraserSizeRatioX;
            EraserSizeRatioY = appSettings.EraserSizeRatioY;
            EraserSizeRatioBigPad1X = appSettings.EraserSizeRatioBigPad1X;
            EraserSizeRatioBigPad1Y = appSettings.EraserSizeRatioBigPad1Y;
            AreaEraserSizeRatioX = appSettings.AreaEraserSizeRatioX;
            AreaEraserSizeRatioY = appSettings.AreaEraserSizeRatioY;
            EraserTimer = appSettings.EraserTimer;
            EraserMinimumDistanceForCurtailOff = appSettings.EraserMinimumDistanceForCurtailOff;
            AreaEraserSizeThresh = appSettings.AreaEraserSizeThresh;
            BIGPAD1EraserThreshold = appSettings.BIGPAD1EraserThreshold;
            BackGroundCaptureWait = appSettings.BackGroundCaptureWait;
            IsLightEraser = appSettings.IsLightEraser;
            IsLightAreaEraser = appSettings.IsLightAreaEraser;
            OverlayBoardEraserRectangleOpacity = appSettings.OverlayBoardEraserRectangleOpacity;
            OverlayBoardEraserRectangleColor = appSettings.OverlayBoardEraserRectangleColor;
            OriginalActivePen = appSettings.OriginalActivePen;
            OriginalAutoPenEraser = appSettings.OriginalAutoPenEraser;
            ConfirmBeforeRebootWithChangingTouchPen = appSettings.ConfirmBeforeRebootWithChangingTouchPen;
            // A null here, for example from a file without that element, is replaced by a fresh
            // default instead of being passed on.
            if (appSettings.GuestureTuningParameters != null) {
                GuestureTuningParameters = appSettings.GuestureTuningParameters;
            }
            else {
                GuestureTuningParameters = new GuestureTuningSettings();
            }
            UseIndividualPenSettings = appSettings.UseIndividualPenSettings;
            IndividualPenSettings = new IndividualPenSettings(appSettings.IndividualPenSettings);
            ZoomUnitPercent = appSettings.ZoomUnitPercent;
            // These collections are shared with the source. Adding a history entry through either
            // instance shows up in both.
            CustomDialogLocalHistory = appSettings.CustomDialogLocalHistory;
            CustomDialogDcoHistory = appSettings.CustomDialogDcoHistory;
            CustomDialogUSBHistory = appSettings.CustomDialogUSBHistory;
            CustomDialogDisplayType = appSettings.CustomDialogDisplayType;
            // The favorites collection is shared by reference in the same way as the histories.
            CustomFileDialogFavoriteSettings = appSettings.CustomFileDialogFavoriteSettings;
            ForceAreaEraserBIGPAD1Mode = appSettings.ForceAreaEraserBIGPAD1Mode;
            IsLongPressEnabled = appSettings.IsLongPressEnabled;
            SquareMenuPosition = appSettings.SquareMenuPosition;
            SaveSquareMenuPosition = appSettings.SaveSquareMenuPosition;
            // Copied as text; the culture is not queried again, so the copy keeps the source's
            // language even if the system culture has changed.
            Language = appSettings.Language;
            LogSaveMode = appSettings.LogSaveMode;
            TraceLog = appSettings.TraceLog;
            UseCustomDialog = appSettings.UseCustomDialog;
            IgnoreTouchPanelInputMode = appSettings.IgnoreTouchPanelInputMode;
            LongPressAnimationDuration = appSettings.LongPressAnimationDuration;
            UnlimitImageSize = appSettings.UnlimitImageSize;
            SelectWithFinger = appSettings.SelectWithFinger;
            LDAPSupport = appSettings.LDAPSupport;
            PANWindowStatus = appSettings.PANWindowStatus;
            SheetExpansionPercentage = appSettings.SheetExpansionPercentage;
            SheetExpansionGestureButtonStatus = appSettings.SheetExpansionGestureButtonStatus;
            SheetDragLimit = appSettings.SheetDragLimit;
            SheetPanningLimit = appSettings.SheetPanningLimit;
            MaximumStickyNotesPerPage = appSettings.MaximumStickyNotesPerPage;
            MaximumStickyNotesPerSheet = appSettings.MaximumStickyNotesPerSheet;
            CheckUpdater = appSettings.CheckUpdater;
            AlwaysBackground = appSettings.AlwaysBackground;
            MaxWhiteBoards = appSettings.MaxWhiteBoards;
            StickyNoteColorValue = appSettings.StickyNoteColorValue;
            GoogleTimeOutValue = appSettings.GoogleTimeOutValue;
            DisplayRecentFolder = appSettings.DisplayRecentFolder;
        }

        /// <summary>
        /// With the default isBackwardCompatibility = true, a stored FloatingMenu is reported as
        /// ClassicMenu; passing false returns the stored value unchanged. The non-short-circuit
        /// &amp; evaluates both plain operands and acts as a logical and.
        /// </summary>
        public MenuStyle getMenuStyle(bool isBackwardCompatibility = true) {
            if (MenuStyle == MenuStyle.FloatingMenu & isBackwardCompatibility) {
                return MenuStyle.ClassicMenu;
            }
            return MenuStyle;
        }

        /// <summary>
        /// Reads the stored style directly. It returns true for FloatingMenu even when
        /// getMenuStyle() with its default argument reports ClassicMenu.
        /// </summary>
        public bool IsFloating() {
            if (MenuStyle == MenuStyle.FloatingMenu) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Defaults to FromLeft in the parameterless constructor.
        /// </summary>
        [XmlElement("ClassicMenuOrientation")]
        public ClassicMenuControl.ClassicMenuOrientation classicMenuOrientation { get; set; }

        /// <summary>
        /// Defaults to Vertical in the parameterless constructor.
        /// </summary>
        [XmlElement("FloatingMenuTypes")]
        public ClassicMenuControl.ClassicMenuFloatingTypes classicMenuFloatingTypes { get; set; }

        /// <summary>
        /// The element name is spelled "FloatingPsition" and must stay that way for existing files
        /// to load this value.
        /// </summary>
        [XmlElement("FloatingPsition")]
        public Point classicMenuFloatingPosition { get; set; }

        /// <summary>
        /// XML element names are case-sensitive, so the lowercase "panwindowposition" has to match
        /// saved files exactly.
        /// </summary>
        [XmlElement("panwindowposition")]
        public Point PanWindowCtrlPosition { get; set; }

        /// <summary>
        /// Stored as free text, defaulting to "Large".
        /// </summary>
        [XmlElement("IconSize")]
        public string IconSize { get; set; }

        [XmlElement("DualTouch")]
        public bool DualTouch { get; set; }

        /// <summary>
        /// In the parameterless constructor it selects which input-flag set applies off the
        /// Michigan2STB path. Its default there is false.
        /// </summary>
        [XmlElement("MultiTouch")]
        public bool MultiTouch { get; set; }

        [XmlElement("IsBigPad2PenOn")]
        public bool IsBigPad2PenOn { get; set; }

        [XmlElement("IsBigPad1PenOn")]
        public bool IsBigPad1PenOn { get; set; }

        [XmlElement("IsDigitizerOn")]
        public bool IsDigitizerOn { get; set; }

        [XmlElement("IsMouseOn")]
        public bool IsMouseOn { get; set; }

        [XmlElement("IsDualTouchOn")]
        public bool IsDualTouchOn { get; set; }

        [XmlElement("IsGestureOn")]
        public bool IsGestureOn { get; set; }

        [XmlElement("MouseCursor")]
        public bool MouseCursor { get; set; }

        [XmlElement("NoteManagerText")]
        public bool NoteManagerText { get; set; }

        [XmlElement("ShowGridLines")]
        public bool ShowGridLines { get; set; }

        /// <summary>
        /// Defaults to 80; ShowGridLines defaults to true.
        /// </summary>
        [XmlElement("GridLineSpacing")]
        public int GridLineSpacing { get; set; }

        /// <summary>
        /// Stored as free text rather than a number, with "FitDisplay" as the default.
        /// </summary>
        [XmlElement("SheetExpansionPercentage")]
        public string SheetExpansionPercentage { get; set; }

        /// <summary>
        /// Defaults to 500.
        /// </summary>
        [XmlElement("CaptureInterval")]
        public int CaptureInterval { get; set; }

        /// <summary>
        /// Filled from ExternalCultureSetting at construction and copied verbatim by the copy
        /// constructor.
        /// </summary>
        [XmlElement("Language")]
        public string Language { get; set; }

        [XmlElement("LogSaveMode")]
        public bool LogSaveMode { get; set; }

        [XmlElement("TraceLog")]
        public bool TraceLog { get; set; }

        [XmlElement("UseCustomDialog")]
        public bool UseCustomDialog { get; set; }

        /// <summary>
        /// Set only from the Language comparison in the parameterless constructor and handed to
        /// each PenSettings.
        /// </summary>
        [XmlElement("CUD")]
        public bool CUD { get; set; }

        /// <summary>
        /// Element name "MailServerSettings" differs from the property name.
        /// </summary>
        [XmlElement("MailServerSettings")]
        public MailSettings MailSettings { get; set; }

        [XmlElement("CloudSettings")]
        public CloudSettings CloudSettings { get; set; }

        [XmlElement("DataCabinetOnlineSettings")]
        public DataCabinetOnlineSettings DataCabinetSettings { get; set; }

        /// <summary>
        /// Element name "PrinterSettings" differs from the property name.
        /// </summary>
        [XmlElement("PrinterSettings")]
        public PrintDataSettings PrintDataSettings { get; set; }

        [XmlElement("Pen1")]
        public PenSettings Pen1 { get; set; }

        [XmlElement("Pen2")]
        public PenSettings Pen2 { get; set; }

        [XmlElement("Pen3")]
        public PenSettings Pen3 { get; set; }

        [XmlElement("EraserSize")]
        public double EraserSize { get; set; }

        [XmlElement("SelectType")]
        public SelectMode SelectType { get; set; }

        [XmlElement("FontSettings")]
        public FontSettings FontSettings { get; set; }

        [XmlElement("ShapeSettings")]
        public ShapeSettings ShapeSettings { get; set; }

        /// <summary>
        /// The five external-application elements are spelled "ExternalApplicaton…" with a missing
        /// letter. They must keep that spelling to match saved files.
        /// </summary>
        [XmlElement("ExternalApplicatonSettings1")]
        public ExternalApplicationSettings ExternalApp1 { get; set; }

        [XmlElement("ExternalApplicatonSettings2")]
        public ExternalApplicationSettings ExternalApp2 { get; set; }

        [XmlElement("ExternalApplicatonSettings3")]
        public ExternalApplicationSettings ExternalApp3 { get; set; }

        [XmlElement("ExternalApplicatonSettings4")]
        public ExternalApplicationSettings ExternalApp4 { get; set; }

        [XmlElement("ExternalApplicatonSettings5")]
        public ExternalApplicationSettings ExternalApp5 { get; set; }

        [XmlElement("MailingList")]
        public AddressList MailingList { get; set; }

        [XmlElement("DynamicSettings")]
        public DynamicSettings DynamicSettings { get; set; }

        [XmlElement("DynamicClassicSettings")]
        public DynamicClassicSettings DynamicClassicSettings { get; set; }

        [XmlElement("AdjustWithResolution")]
        public bool AdjustWithResolution { get; set; }

        [XmlElement("ChangePosition")]
        public bool ChangePosition { get; set; }

        [XmlElement("LoadSquareMenuOnStartUp")]
        public bool LoadSquareMenuOnStartUp { get; set; }

        /// <summary>
        /// Neither constructor assigns this property. It holds int's default of 0 unless a saved
        /// file or a caller sets it.
        /// </summary>
        [XmlElement("ScreenCaptureDelay")]
        public int ScreenCaptureDelay { get; set; }

        /// <summary>
        /// The copy constructor shares this object with its source and substitutes a new default
        /// only when the source holds null.
        /// </summary>
        [XmlElement("GuestureTuningSettings")]
        public GuestureTuningSettings GuestureTuningParameters { get; set; }

        [XmlElement("IsEraserEventCurtailOn")]
        public bool IsEraserEventCurtailOn { get; set; }

        [XmlElement("EraserCurtailDistanceRatio")]
        public double EraserCurtailDistanceRatio { get; set; }

        [XmlElement("AreaEraserSizeRatioX")]
        public double AreaEraserSizeRatioX { get; set; }

        [XmlElement("AreaEraserSizeRatioY")]
        public double AreaEraserSizeRatioY { get; set; }

        [XmlElement("EraserSizeRatioX")]
        public double EraserSizeRatioX { get; set; }

        [XmlElement("EraserSizeRatioY")]
        public double EraserSizeRatioY { get; set; }

        [XmlElement("EraserSizeRatioBigPad1X")]
        public double EraserSizeRatioBigPad1X { get; set; }

        [XmlElement("EraserSizeRatioBigPad1Y")]
        public double EraserSizeRatioBigPad1Y { get; set; }

        /// <summary>
        /// Defaults to 50, alongside an eraser size of 60 and X and Y ratios of 0.7.
        /// </summary>
        [XmlElement("EraserTimer")]
        public double EraserTimer { get; set; }

        [XmlElement("EraserMinimumDistanceForCurtailOff")]
        public double EraserMinimumDistanceForCurtailOff { get; set; }

        [XmlElement("AreaEraserSizeThresh")]
        public double AreaEraserSizeThresh { get; set; }

        [XmlElement("BackGroundCaptureWait")]
        public double BackGroundCaptureWait { get; set; }

        [XmlElement("IsLightEraser")]
        public bool IsLightEraser { get; set; }

        [XmlElement("IsLightAreaEraser")]
        public bool IsLightAreaEraser { get; set; }

        [XmlElement("OverlayBoardEraserRectangleOpacity")]
        public double OverlayBoardEraserRectangleOpacity { get; set; }

        [XmlElement("OverlayBoardEraserRectangleColor")]
        public Color OverlayBoardEraserRectangleColor { get; set; }

        [XmlElement("LongPressTimerInterval")]
        public LongPressTimerInterval LongPressTimerInterval { get; set; }

        [XmlElement("MovingThreshold")]
        public MovingThreshold MovingThreshold { get; set; }

        [XmlElement("UseIndividualPenSettings")]
        public bool UseIndividualPenSettings { get; set; }

        [XmlElement("IndividualPenSettings")]
        public IndividualPenSettings IndividualPenSettings { get; set; }

        [XmlElement("ConfirmBeforeRebootWithChangingTouchPen")]
        public bool ConfirmBeforeRebootWithChangingTouchPen { get; set; }

        [XmlElement("ZoomUnitPercent")]
        public int ZoomUnitPercent { get; set; }

        /// <summary>
        /// With XmlElement on a collection, XmlSerializer writes each item as a repeated element of
        /// this name, with no wrapping element.
        /// </summary>
        [XmlElement("CustomDialogLocalHistory")]
        public Collection<string> CustomDialogLocalHistory { get; set; }

        [XmlElement("CustomDialogDcoHistory")]
        public Collection<string> CustomDialogDcoHistory { get; set; }

        [XmlElement("CustomDialogUSBHistory")]
        public Collection<string> CustomDialogUSBHistory { get; set; }

        [XmlElement("CustomDialogDisplayType")]
        public int CustomDialogDisplayType { get; set; }

        /// <summary>
        /// Written as repeated elements like the histories, and shared by reference in copies.
        /// </summary>
        [XmlElement("CustomFileDialogFavoriteSettings")]
        public Collection<CustomFileDialogFavoriteSetting> CustomFileDialogFavoriteSettings { get; set; }

        [XmlElement("ForceAreaEraserBIGPAD1Mode")]
        public bool ForceAreaEraserBIGPAD1Mode { get; set; }

        [XmlElement("BIGPAD1EraserThreshold")]
        public double BIGPAD1EraserThreshold { get; set; }

        [XmlElement("IsLongPressEnabled")]
        public bool IsLongPressEnabled { get; set; }

        [XmlElement("SquareMenuPosition")]
        public Point SquareMenuPosition { get; set; }

        [XmlElement("SaveSquareMenuPosition")]
        public bool SaveSquareMenuPosition { get; set; }

        [XmlElement("IgnoreTouchPanelInputMode")]
        public bool IgnoreTouchPanelInputMode { get; set; }

        [XmlElement("LongPressAnimationDuration")]
        public double LongPressAnimationDuration { get; set; }

        /// <summary>
        /// Element "TouchPenVersion". It starts at a fixed string in the parameterless constructor,
        /// while PensoftwareVersion starts empty; the copy constructor copies both verbatim.
        /// </summary>
        [XmlElement("TouchPenVersion")]
        public string TouchPenUtilityVersion { get; set; }

        [XmlElement("PensoftVersion")]
        public string PensoftwareVersion { get; set; }

        [XmlElement("UnlimitImageSize")]
        public bool UnlimitImageSize { get; set; }

        [XmlElement("SelectWithFinger")]
        public bool SelectWithFinger { get; set; }

        [XmlElement("LDAPSupport")]
        public bool LDAPSupport { get; set; }

        [XmlElement("PANWindowStatus")]
        public bool PANWindowStatus { get; set; }

        [XmlElement("SheetExpansionGestureStatus")]
        public bool SheetExpansionGestureButtonStatus { get; set; }

        [XmlElement("SheetDragLimitation")]
        public double SheetDragLimit { get; set; }

        [XmlElement("SheetPanLimit")]
        public double SheetPanningLimit { get; set; }

        [XmlElement("MaxStickyNotesPerPage")]
        public int MaximumStickyNotesPerPage { get; set; }

        [XmlElement("MaxStickyNotesPerSheet")]
        public int MaximumStickyNotesPerSheet { get; set; }

        [XmlElement("AlwaysBackground")]
        public bool AlwaysBackground { get; set; }

        [XmlElement("MaxWhiteBoards")]
        public int MaxWhiteBoards { get; set; }

        /// <summary>
        /// XmlSerializer handles only public members, so this attribute on a private field has no
        /// effect. The value is written through StickyNoteColorValue, whose element name defaults
        /// to the property name.
        /// </summary>
        [XmlElement("StickyNoteColorValue")]
        private StickyNotes.ModelService.StickyNoteColor defaultStickyNoteColor;

        /// <summary>
        /// Plain pass-through to the backing field. The parameterless constructor sets it to
        /// Yellow.
        /// </summary>
        public StickyNotes.ModelService.StickyNoteColor StickyNoteColorValue {
            get {
                return defaultStickyNoteColor;
            }
            set {
                defaultStickyNoteColor = value;
            }
        }

        /// <summary>
        /// Defaults to DownloaderState.None.
        /// </summary>
        [XmlElement("CheckUpdater")]
        public DownloaderState CheckUpdater { get; set; }

        /// <summary>
        /// Defaults to 60.0 and is copied directly.
        /// </summary>
        [XmlElement("GoogleTimeOutValue")]
        public double GoogleTimeOutValue { get; set; }

        /// <summary>
        /// Defaults to true.
        /// </summary>
        [XmlElement("DisplayRecentFolder")]
        public bool DisplayRecentFolder { get; set; }
    }
}
