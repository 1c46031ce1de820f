/*
 * Provides the screen capture entry of the square menu, which has no size options of its own.
 * Loading it positions the submenu through the base class with a fixed 85 by 85 reference. Then,
 * when a listener is attached, it raises OnSreenCaptureControlSelected with fresh SCREENCAPTURE
 * arguments. The static helpers supply the title and an icon chosen by Globals.IsCUD().
 */
using System;
using SquareMenu;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for SCreneCaptureControl.xaml
    /// </summary>
    public partial class SreenCaptureControl : SubMenuBase, ISMSubmenuControl
    {
        #region EventHandle
        /// <summary>
        /// Event which comunicate between SquaremenuControl and PenSoftware
        /// </summary>
        public event System.EventHandler<SreenCaptureControlEventArgs> OnSreenCaptureControlSelected;
        #endregion

        #region Properties
        public System.Windows.UIElement ButtonContent { get; set; }
        public BitmapImage IconImage { get; set; }
        public SquareMenuMode SubmenuSquareMenuMode { get; set; }
        public bool ShowSubmenuOnFirstClick { get; set; }
        public bool HasSubmenuUI { get; set; }
        public System.Windows.Input.Cursor SubmenuCursor { get; set; }
        #endregion

        #region Constructors
        public SreenCaptureControl()
        {
            InitializeComponent();
            DisplayTitle = Properties.Resources.ScreenCapture;
            // The constructor always uses the CUD icon file, while GetImagePath picks it only when
            // Globals.IsCUD() is true.
            IconImage = new BitmapImage(new System.Uri(Globals.IconImageBasePath + "Insertimage-Screencapture CUD.png", System.UriKind.RelativeOrAbsolute));
            SubmenuSquareMenuMode = SquareMenuMode.CaptureMode;
            ShowSubmenuOnFirstClick = true;
            HasSubmenuUI = true;
            this.SubmenuCursor = System.Windows.Input.Cursors.Arrow;
        }
        /// <summary>
        /// Method to Load Screen Capture control
        /// </summary>
        /// <param name="location">Location</param>
        /// <param name="refWidth">refWidth</param>
        /// <param name="refHeight">refHeight</param>
        public override void LoadSubmenu(System.Windows.Point location, double refWidth = 85, double refHeight = 85)
        {
            // The passed refWidth and refHeight are not forwarded; the base always receives 85 by
            // 85.
            base.LoadSubmenu(location, 85, 85);
            // Without a listener the submenu still loads, but nothing else happens.
            if (this.OnSreenCaptureControlSelected != null)
            {
                // A new args object is created on each load, so no state carries over between
                // loads, unlike the eraser's shared args.
                this.OnSreenCaptureControlSelected(this, new SreenCaptureControlEventArgs());
            }
        }
        #endregion

        #region Public Members
        public void SetSquaremenuIcon(System.Windows.Media.Brush titleColor, bool updateSquaremenuIcon)
        { }
        #endregion

        #region Public Members
        internal static BitmapImage GetImagePath()
        {
            // Example: when IsCUD() returns false, the file loaded is
            // Insertimage-Screencapture.png from the icon base path.
            string imageFileName = Globals.IsCUD() ? "Insertimage-Screencapture CUD.png" : "Insertimage-Screencapture.png";
            return new BitmapImage(new Uri(Globals.IconImageBasePath + imageFileName, UriKind.RelativeOrAbsolute));
        }

        internal static string GetTitle()
        {
            return Properties.Resources.ScreenCapture;
        }
        #endregion
    }

    /// <summary>
    /// To handle Screen Capture event
    /// </summary>
    public class SreenCaptureControlEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        /// <summary>
        /// Carries only its type, SCREENCAPTURE, which lets listeners tell it apart from other
        /// submenu events.
        /// </summary>
        public SreenCaptureControlEventArgs() : base(SMSubmenuEventArgsType.SCREENCAPTURE) { }
    }
}
