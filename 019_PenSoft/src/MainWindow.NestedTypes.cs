using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using Sharp.RenbeTix.SHPenData;
using SquareMenu;
using Point = System.Windows.Point;

namespace PenSoft
{
    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// Parameterless delegates like this one let the matching work be queued as a single
        /// callback.
        /// </summary>
        private delegate void InitializeDefaultSquareMenuSettings();

        private delegate void ValidationBeforePasteDelegate();

        /// <summary>
        /// Receives the menu instance whose icons are to be set.
        /// </summary>
        private delegate void SetClassicMenuIcon(Squaremenu squaremenu);

        private delegate void SetModetoSDK();

        /// <summary>
        /// The argument is an extra wait, taken in addition to any fixed capture delay, before the
        /// board background screenshot is taken.
        /// </summary>
        private delegate BitmapImage delegateGetBoardBackgroundScreenShot(int additionalwait);

        /// <summary>
        /// Field order and types must stay as declared: sequential layout lets this struct be
        /// marshalled against the native window-position record, so reordering or resizing a field
        /// misreads every later one.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WINDOWPOS
        {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            /// <summary>
            /// Unsigned so that every bit of the native flag word is read without sign extension.
            /// </summary>
            public uint flags;
        }

        /// <summary>
        /// Handle HWND count.
        /// </summary>
        private static int windowCount = 0;

        /// <summary>
        /// Handle 画面キャプチャ時のマイクロ秒.
        /// </summary>
        private static int ScreenCaptureDelayValue = 1000;

        /// <summary>
        /// Half a second between object captures; being public and static, it is one value shared
        /// by every window.
        /// </summary>
        public static System.TimeSpan CaptureObjectTimeInterval = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// Hide board BackgroundColor Panel...
        /// </summary>
        public static bool hideSheetBackgroundColorPanel = false;

        /// <summary>
        /// Handle WindowStateChanged.
        /// </summary>
        public static bool isWindowStateChanged = false;

        /// <summary>
        /// Handle Tokoroten File path.
        /// </summary>
        public static string fileOpenedinTokoroten = string.Empty;

        /// <summary>
        /// Defaults to Maximized, so an instance that never sets this property reports a maximized
        /// window state.
        /// </summary>
        public static readonly DependencyProperty pensoftAppWindowStateProperty = DependencyProperty.Register("pensoftAppWindowState", typeof(WindowState), typeof(MainWindow), new PropertyMetadata(WindowState.Maximized));

        /// <summary>
        /// Bundles the window state, size and startup location so all three are kept and restored
        /// together.
        /// </summary>
        public struct CurrenInstanceStruct
        {
            /// <summary>
            /// InstanceInfo.
            /// </summary>
            public WindowState currentWindowState;

            /// <summary>
            /// startup size.
            /// </summary>
            public Size currentWindowSize;

            /// <summary>
            /// stratup location.
            /// </summary>
            public Point StartupLocation;
        }

        /// <summary>
        /// Values run 0 to 10 in pairs per pen (line color, then thickness), so each value can
        /// serve as an index; none is 11, one past the last attribute, and marks no selection.
        /// </summary>
        private enum DrawingAttributesEnum
        {
            Pen1LineColor = 0,
            Pen1Thickness = 1,
            Pen2LineColor = 2,
            Pen2Thickness = 3,
            Pen3LineColor = 4,
            Pen3Thickness = 5,
            ShapeLineColor = 6,
            ShapeFillColor = 7,
            ShapeThickness = 8,
            FontLineColor = 9,
            FontFillColor = 10,
            none = 11,
        }

        /// <summary>
        /// event handlers
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
        public delegate void TokorotenEventHandler(object sender, TokorotenPropertyEventArgs e);

        /// <summary>
        /// Enum class used to put the data into the InkAnalyserClass before performing ink analysis
        /// </summary>
        public enum EventType
        {
            /// <summary>
            /// When mouse down event is called.
            /// </summary>
            MouseDown,

            /// <summary>
            /// When mouse Move event is called.
            /// </summary>
            MouseMove,

            /// <summary>
            /// When mouse Up event is called.
            /// </summary>
            MouseUp,

            /// <summary>
            /// When stylus Down event is called.
            /// </summary>
            StylusDown,

            /// <summary>
            /// When stylus Move event is called.
            /// </summary>
            StylusMove,

            /// <summary>
            /// When stylus Up event is called.
            /// </summary>
            StylusUp,

            /// <summary>
            /// When touch Down event is called.
            /// </summary>
            TouchDown,

            /// <summary>
            /// When touch Move event is called.
            /// </summary>
            TouchMove,

            /// <summary>
            /// When touch Up event is called.
            /// </summary>
            TouchUp,

            /// <summary>
            /// When touch Down framereport Object event is called.
            /// </summary>
            TouchDownFrameReport,

            /// <summary>
            /// When touch Move framereport Object event is called.
            /// </summary>
            TouchMoveFrameReport,

            /// <summary>
            /// When touch Up framereport Object event is called.
            /// </summary>
            TouchUpFrameReport,

            /// <summary>
            /// When no event is called.
            /// </summary>
            None
        }

        /// <summary>
        /// Display Type in SquareMenu.
        /// </summary>
        public enum SharpDeviceType
        {
            /// <summary>
            /// Declaration order fixes the underlying values: Mouse is 0, Touch is 1 and Stylus is
            /// 2.
            /// </summary>
            Mouse,
            Touch,
            Stylus,
        }

        /// <summary>
        /// Parameterless, so callers pass no color data through it.
        /// </summary>
        public delegate void SetColorsToLED();
    }
}
