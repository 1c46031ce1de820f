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

    using SquareMenu;
    /// <summary>
    /// Interaction logic for SendemailControl.xaml
    /// </summary>
    public partial class SendemailControl : PenSoft.SubMenuBase, ISMSubmenuControl
    {
        #region Events
        /// <summary>
        /// Sendemail control property changed event.
        /// </summary>
        public event EventHandler<SendemailControlEventArgs> OnSendemailPropertyChanged;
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
            // Must match the "SendEmail" key read in the constructor.
            return Properties.Resources.ResourceManager.GetString("SendEmail");
        }

        /// <summary>
        /// Gets the image path.
        /// </summary>
        /// <returns>The image path.</returns>
        public static BitmapImage GetImagePath()
        {
            // The file name contains a space. The same string is used in the constructor, so
            // change both together.
            return new BitmapImage(new Uri(Globals.IconImageBasePath + "Send Mail.png", UriKind.RelativeOrAbsolute));
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public SendemailControl()
        {
            // InitializeComponent must run first, before the base-class properties below are set.
            this.InitializeComponent();
            this.DisplayTitle = Properties.Resources.ResourceManager.GetString("SendEmail");
            this.IconImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "Send Mail.png", UriKind.RelativeOrAbsolute));
            SubmenuSquareMenuMode = SquareMenu.SquareMenuMode.SendEmailMode;
            ShowSubmenuOnFirstClick = true;
            HasSubmenuUI = false;
            SubmenuCursor = Cursors.Arrow;
            // Starts collapsed, so the entry takes no space in the menu until some other code
            // makes it visible.
            Visibility = Visibility.Collapsed;
        }
        #endregion

        #region Public Virtual Methods
        /// <summary>
        /// A tap raises the e-mail event and does nothing else. The location and size parameters
        /// are ignored.
        /// </summary>
        public override void LoadSubmenu(System.Windows.Point submenuLoadLocation, double refWidth = 85, double refHeight = 85)
        {
            // Skipped when nothing has subscribed.
            if (this.OnSendemailPropertyChanged != null)
                OnSendemailPropertyChanged(this, new SendemailControlEventArgs());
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
    /// Send e-mail event arguments.
    /// </summary>
    public class SendemailControlEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public SendemailControlEventArgs()
            : base(SMSubmenuEventArgsType.Foreground)
        {

        }
        #endregion
    }
}
