namespace PenSoft
{
    using System;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;

    using Microsoft.Win32;

    using SquareMenu;
    /// <summary>
    /// Interaction logic for BookMarkControl.xaml
    /// </summary>
    public partial class BookMarkControl : PenSoft.SubMenuBase, ISMSubmenuControl
    {
        #region Events
        /// <summary>
        /// BookMarkControl property changed event.
        /// </summary>
        public event EventHandler<BookMarkControlEventArgs> OnBookMarkPropertyChanged;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the UI content.
        /// </summary>
        /// <value>
        /// The UI content.
        /// </value>
        public UIElement ButtonContent { get; set; }
        /// <summary>
        /// Gets or sets the button BitmapImage.
        /// </summary>
        /// <value>
        /// The button BitmapImage.
        /// </value>
        public BitmapImage IconImage { get; set; }
        /// <summary>
        /// Gets or sets the submenu square menu mode.
        /// </summary>
        /// <value>
        /// The submenu square menu mode.
        /// </value>
        public SquareMenuMode SubmenuSquareMenuMode { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [show submenu on first click].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show submenu on first click]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowSubmenuOnFirstClick { get; set; }
        /// <summary>
        /// Indicator flag for direct submenu control.
        /// </summary>
        /// <value>
        /// The has submenu UI.
        /// </value>
        public bool HasSubmenuUI { get; set; }
        /// <summary>
        /// Gets or sets the submenu cursor.
        /// </summary>
        /// <value>
        /// The submenu cursor.
        /// </value>
        public Cursor SubmenuCursor { get; set; }

        #endregion

        #region Public Methods
        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <returns>The title.</returns>
        public static string GetTitle()
        {
            // Must match the "Bookmark" key read in the constructor.
            return PenSoft.Properties.Resources.ResourceManager.GetString("Bookmark");
        }

        /// <summary>
        /// Gets the image path.
        /// </summary>
        /// <returns>The image path.</returns>
        public static BitmapImage GetImagePath()
        {
            // Goes through the licence check every time, so the icon reflects the licence state at
            // the moment of the call.
            return GetBookMarkImage();
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public BookMarkControl()
        {
            // InitializeComponent must run first, before the base-class properties below are set.
            this.InitializeComponent();
            this.DisplayTitle = PenSoft.Properties.Resources.ResourceManager.GetString("Bookmark");
            // The icon is chosen once, here. A licence change after construction only shows if
            // IconImage is set again.
            this.IconImage = GetBookMarkImage();
            SubmenuSquareMenuMode = SquareMenu.SquareMenuMode.BookMarkMode;
            ShowSubmenuOnFirstClick = true;
            HasSubmenuUI = false;
            SubmenuCursor = Cursors.Arrow;
        }
        #endregion

        #region Private Method
        /// <summary>
        /// Picks the bookmark icon from the licence type. Expired and Invalid share the locked
        /// image, Normal gets the trial image, and Registered gets the full one.
        /// </summary>
        private static BitmapImage GetBookMarkImage()
        {
            BitmapImage img = null;
            // Casts Application.Current to App. This throws if the code runs outside this
            // application, for example in a designer host where Current is another type.
            switch (((App)Application.Current).licenseContoller.GetLicenseType())
            {
                // Expired and Invalid fall through to the same branch on purpose, so both get the
                // locked icon.
                case LicenseRegistration.LicenseContoller.EnumLicenseType.TrialExpired:
                case LicenseRegistration.LicenseContoller.EnumLicenseType.Basic:
                    img = new BitmapImage(new Uri(Globals.IconImageBasePath + "bookmark_locked.png", UriKind.RelativeOrAbsolute));
                    break;
                case LicenseRegistration.LicenseContoller.EnumLicenseType.Trial:
                    img = new BitmapImage(new Uri(Globals.IconImageBasePath + "bookmark_trail.png", UriKind.RelativeOrAbsolute));
                    break;
                case LicenseRegistration.LicenseContoller.EnumLicenseType.Paid:
                    img = new BitmapImage(new Uri(Globals.IconImageBasePath + "bookmark.png", UriKind.RelativeOrAbsolute));
                    break;

            }
            // Returns null for any licence type not listed above, so callers and the IconImage
            // setter must allow for a missing icon.
            return img;

        }

        #endregion

        #region Public Virtual Methods
        /// <summary>
        /// A tap raises the bookmark event and opens nothing itself. The location and size
        /// parameters are ignored.
        /// </summary>
        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            // Skipped when nothing has subscribed.
            if (this.OnBookMarkPropertyChanged != null)
                OnBookMarkPropertyChanged(this, new BookMarkControlEventArgs());
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the squaremenu icon.
        /// </summary>
        /// <param name="titleColor">Title color.</param>
        /// <param name="updateSquaremenuIcon">if set to <c>true</c> [update squaremenu icon].</param>
        public void SetSquaremenuIcon(System.Windows.Media.Brush titleColor, bool updateSquaremenuIcon) { }

        #endregion
    }

    /// <summary>
    /// Bookmark event arguments.
    /// </summary>
    public class BookMarkControlEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public BookMarkControlEventArgs()
            : base(SMSubmenuEventArgsType.Bookmark)
        {

        }
        #endregion
    }
}
