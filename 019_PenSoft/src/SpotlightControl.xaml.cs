/*
 * Provides the spotlight entry of the square menu; it has no submenu UI and starts collapsed. Its
 * LoadSubmenu does not call the base class, so opening it shows nothing. When a listener is
 * attached, opening it raises OnSpotlightPropertyChanged with new SPOTLIGHT arguments. The static
 * helpers give the title and the same icon file that the constructor uses.
 */
using System.Windows.Media.Imaging;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for SpotlightControl.xaml
    /// </summary>
    public partial class SpotlightControl : SubMenuBase, ISMSubmenuControl
    {
        public event System.EventHandler<SpotlightControlEventArgs> OnSpotlightPropertyChanged;

        #region Properties
        public System.Windows.UIElement ButtonContent { get; set; }
        public BitmapImage IconImage { get; set; }
        public SquareMenuMode SubmenuSquareMenuMode { get; set; }
        public bool ShowSubmenuOnFirstClick { get; set; }
        public bool HasSubmenuUI { get; set; }
        public System.Windows.Input.Cursor SubmenuCursor { get; set; }
        #endregion

        #region Constructors
        public SpotlightControl()
        {
            InitializeComponent();
            DisplayTitle = Properties.Resources.Spotlight;
            IconImage = new BitmapImage(new System.Uri(Globals.IconImageBasePath + "Spotlight.png", System.UriKind.RelativeOrAbsolute));
            SubmenuSquareMenuMode = SquareMenuMode.SpotLightMode;
            ShowSubmenuOnFirstClick = true;
            // Together with the collapsed visibility below and the LoadSubmenu override, this
            // means no part of this control is ever displayed by it.
            HasSubmenuUI = false;
            SubmenuCursor = System.Windows.Input.Cursors.Arrow;
            this.Visibility = System.Windows.Visibility.Collapsed;
        }
        #endregion
        #region Public Members
        public static string GetTitle()
        {
            return Properties.Resources.Spotlight;
        }

        public static BitmapImage GetImagePath()
        {
            return new BitmapImage(new System.Uri(Globals.IconImageBasePath + "Spotlight.png", System.UriKind.RelativeOrAbsolute));
        }
       #endregion
        #region Overiden Base Class Members
        public override void LoadSubmenu(System.Windows.Point location, double refWidth = 85, double refHeight = 85)
        {
            // Without a listener, loading this entry has no effect at all.
            if (this.OnSpotlightPropertyChanged != null)
            {
                // A new args object is created on each load; it carries only its SPOTLIGHT type,
                // so listeners react to the event itself rather than to any value.
                this.OnSpotlightPropertyChanged(this, new SpotlightControlEventArgs());
            }
        }
        #endregion

        #region Public Members
        public void SetSquaremenuIcon(System.Windows.Media.Brush titleColor, bool updateSquaremenuIcon)
        { }
        #endregion
    }

    public class SpotlightControlEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        public SpotlightControlEventArgs()
            : base(SMSubmenuEventArgsType.SPOTLIGHT)
        {
        }
    }
}
