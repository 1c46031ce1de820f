using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenData.Types;
using SquareMenu;
using PenSoft.UtilityWindows;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace PenSoft
{
    /// <summary>
    /// State the window pieces read and write and no piece declared: flags, remembered positions,
    /// the window's helpers (context menu, settings tab, zoom window, restore window, board list),
    /// and the window-state moves (maximise, normal, minimise) the note manager and the external
    /// commands ask for.
    /// </summary>
    public partial class MainWindow : PensoftWindow
    {
        #region Window state and devices

        /// <summary>
        /// The board count limit at which the board list button shows.
        /// </summary>
        public enum MaximumWhiteBoards : short
        {
            Four = 4,
        }

        /// <summary>
        /// Last normal size, state and location of the boards; shared by all boards.
        /// </summary>
        public static CurrenInstanceStruct currentWindowStatus;

        public bool IsBigPad1PenOn;
        public bool IsDigitizerOn;
        public bool IsMouseOn;
        public bool IsDualTouchOn;
        public bool IsGestureOn;

        /// <summary>
        /// Set when the note could not be opened and the window closed itself; the rest of the
        /// set-up and the close clean-up are skipped.
        /// </summary>
        public bool AbruptlyClosed;
        public bool IsRebooting;
        public bool IsSaveQuit;
        public bool IsForceCloseBoardFlag;
        public bool IsCancelMessageNeeded;
        public bool IsBlockingToSleep;
        public bool createNewWindow;
        public bool createTokorotenWindows;
        public bool isRestore;
        public bool isWindowMoving;
        public bool IsClassicMenuMode;
        public bool IsBackgroundCaptured;
        public bool IsCalledFromActivatedEvent;
        public bool PageSizeSet;
        public bool generatedCapture;
        public bool isDataReceived;
        public bool isNewPageAdded;
        public bool isPageAnimetionMoving;
        public bool isLastPage;
        public bool isOpenmessageBox;
        public bool noteManagerMouseDown;

        /// <summary>
        /// The work area of the monitor the board was opened on.
        /// </summary>
        public Rect initialWorkingArea;

        /// <summary>
        /// Where the board stood when a view was first taken; null until then.
        /// </summary>
        public Point? InitialialViewPosition;

        public Point ScalingFactorForDPI
        {
            get { return Globals.GetCurrentScalingFactorForDPI(); }
        }

        #endregion

        #region Files

        public FileTypes fileTypeToOpen;
        public bool isCustomFile;
        /// <summary>
        /// The file to open came with -nooverwrite: the replacement board keeps no path to save to.
        /// </summary>
        public bool isNoOverwrite;
        public Sharp.CustomDialog.DialogResult.StorageType storageType;
        public string tempPath;
        private const string DEFAULT_BACKGROUND_FILENAME = "DefaultBackgroundImage.png";

        #endregion

        #region Menus and helpers

        public ContextMenuControl contextMenu;
        public ContextMenuMode contextMenuMode;
        public bool isContextMenuSelected;
        public bool isContexmenuOpened;
        public bool IsChildSubmenu;
        public bool isClassicmenustylusDown;
        public MainTab penSoftSettings;
        public LocationZoomWindow zoomWnd;
        public RestoreWindowHandler restoreWinHdlr;
        public BoardListControl BoardListctrl;
        public TokorotenPropertyEventArgs tokorotenArgs;
        public ExternalAppCommandHandler externalAppCommandHandler;
        private Window _externalAppMsgReceiverWindow;
        public SquareMenuMode primarySquareMenuMode;
        public bool ActivePenBModeSquareMenuZoomOutFlag;

        /// <summary>
        /// Where a submenu chosen in the classic menu opens.
        /// </summary>
        public Point ClassicSubMenuLocation;

        /// <summary>
        /// Handler attached to SaveExitControl.IsVisibleChanged while the save-exit dialog waits.
        /// </summary>
        public DependencyPropertyChangedEventHandler SaveExitVisibilityEvent;

        public SetColorsToLED setColorsToLEDPen;

        #endregion

        #region Canvas, pens and erasers

        public EventHandler<EventArgs> canvasUpdatedEvent;
        public EventHandler<EventArgs> tokorotenCanvasUpdatedEvent;
        private BitmapSource canvasbmppass;
        private ImageBrush backgroundImageBursh;
        private static BitmapImage image;
        private BackgroundWorker bckgroundSheetAnimation;
        /// <summary>The drawing canvas's eraser canvas; the area eraser flag and size below are the canvas's too, as the input renderer reads them.</summary>
        public EraserCanvas erasercanvas { get { return drawingCanvas.drawingCanvas.erasercanvas; } }
        public bool IsEraserStylusDown;
        public bool isAreaEraserdown;
        public bool isAreaEraserUsedInDigitizerMode;
        public bool StylusEraserEnabledFlag;
        public ref int AreaEraserFlag { get { return ref drawingCanvas.drawingCanvas.AreaEraserFlag; } }
        public ref int AreaEraserWidth { get { return ref drawingCanvas.drawingCanvas.AreaEraserWidth; } }
        public ref int AreaEraserHeight { get { return ref drawingCanvas.drawingCanvas.AreaEraserHeight; } }
        public bool isObjectTextBoxCreated;
        private Color previousColor;
        private int concurrentDrawingNumber;
        private double lastrotateangle;
        private Point mouseDownPosition;
        private Point stylusDownPosition;
        private Point _lastTapLocation;
        private int? previousdeviceid;

        /// <summary>
        /// Half the magnifier lens in page units.
        /// </summary>
        private double radius;

        #endregion

        #region Pages, search, zoom and view mode

        public Collection<SearchResultData> searchResultData = new Collection<SearchResultData>();
        public int SearchIndex;
        public int lastSetPageNo;

        /// <summary>
        /// Zoom of the zoom buttons in percent above 100 (0 is 100 %).
        /// </summary>
        private double zoomPercentage;
        private bool isMousePressed;

        private bool viewModeDragOperationStarted;
        private bool viewModeIsNextPage;
        private int viewModePageTransitionValue;
        private bool viewModeStartNavigatePageFlag;

        #endregion

        #region Window moves

        public void MaximizeWindow()
        {
            WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Back to the last normal size and place.
        /// </summary>
        public void NormalWindow()
        {
            WindowState = WindowState.Normal;
            if (currentWindowStatus.currentWindowSize.Width > 0 && currentWindowStatus.currentWindowSize.Height > 0)
            {
                Width = currentWindowStatus.currentWindowSize.Width;
                Height = currentWindowStatus.currentWindowSize.Height;
            }
        }

        public void MinimizeWindow()
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// An overlay board is always shown maximised; a minimised one comes back so.
        /// </summary>
        public void RestoreTransparentWindow()
        {
            if (WindowState.Maximized != WindowState)
            {
                MaximizeWindow();
            }
        }

        /// <summary>
        /// The top left corner of the window as Windows places it, in device-independent units.
        /// </summary>
        public Point GetWindowLocationUsingWin32()
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            RECT rect;
            if (IntPtr.Zero == hwnd || !GetWindowRect(hwnd, out rect))
            {
                return new Point(Left, Top);
            }
            Point scale = Globals.GetCurrentScalingFactorForDPI();
            return new Point(rect.Left / scale.X, rect.Top / scale.Y);
        }

        #endregion

        #region Win32

        private DispatcherTimer dtimer;
        private IntPtr targetWnd;
        private const int GWL_EXSTYLE = -20;

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int SendMessage(int hWnd, int msg, int wParam, int lParam);

        /// <summary>
        /// The window walk GetTopLevelWindow does to find what lies above the board.
        /// </summary>
        private static class pInvoke
        {
            public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

            [DllImport("user32.dll")]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern int GetWindowTextLength(IntPtr hWnd);

            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

            [DllImport("user32.dll")]
            public static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        }

        #endregion
    }
}
