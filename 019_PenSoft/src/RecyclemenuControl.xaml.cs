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
    /// Interaction logic for RecyclemenuControl.xaml
    /// </summary>
    public partial class RecyclemenuControl : PenSoft.SubMenuBase, ISMSubmenuControl
    {
        #region Events
        /// <summary>
        /// Clear sheet selection event.
        /// </summary>
        public event EventHandler<RecycleControlEventArgs> OnClearSheetSelected;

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
            // Reads the same resource key as the constructor, so the static title and the instance
            // DisplayTitle stay equal. ResourceManager.GetString returns null when the key is
            // missing.
            return PenSoft.Properties.Resources.ResourceManager.GetString("Recycle");
        }

        /// <summary>
        /// Gets the image path.
        /// </summary>
        /// <returns>The image path.</returns>
        public static BitmapImage GetImagePath()
        {
            // Builds a new BitmapImage on every call, so each caller gets its own instance.
            return new BitmapImage(new Uri(Globals.IconImageBasePath + "Trash.png", UriKind.RelativeOrAbsolute));
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public RecyclemenuControl()
        {
            // InitializeComponent must run first, before the base-class properties below are set.
            this.InitializeComponent();
            // Uses the same "Recycle" key as GetTitle; change both together.
            this.DisplayTitle = PenSoft.Properties.Resources.ResourceManager.GetString("Recycle");
            // Uses the same file name as GetImagePath; a rename must be made in both places.
            this.IconImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "Trash.png", UriKind.RelativeOrAbsolute));
            // SubmenuCursor is never set here, so it stays null.
            SubmenuSquareMenuMode = SquareMenu.SquareMenuMode.DeleteMode;
            ShowSubmenuOnFirstClick = true;
            HasSubmenuUI = false;
        }
        #endregion

        #region Public Virtual Methods
        /// <summary>
        /// A tap does not open a submenu; it only raises the clear-sheet event. The location and
        /// size parameters are ignored.
        /// </summary>
        public override void LoadSubmenu(System.Windows.Point location, double refWidth = 85, double refHeight = 85)
        {
            // Skipped when nothing has subscribed, so a tap with no listener does nothing.
            if (this.OnClearSheetSelected != null)
                OnClearSheetSelected(this, new RecycleControlEventArgs());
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
    /// Clear sheet event arguments.
    /// </summary>
    public class RecycleControlEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public RecycleControlEventArgs()
            : base(SMSubmenuEventArgsType.ClearSheet)
        {

        }
        #endregion
    }
}
