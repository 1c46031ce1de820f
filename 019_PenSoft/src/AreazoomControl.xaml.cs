/*
 * Supplies the area-zoom entry of the square menu. The constructor fills the submenu interface
 * properties with a localized title, an icon from the shared icon folder and the area-zoom mode,
 * and starts the control collapsed. It has no submenu UI of its own: LoadSubmenu only raises
 * OnAreazoomPropertyChanged with an args object tagged as an area-zoom change, and the handler
 * does the rest.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for AreazoomControl.xaml
    /// </summary>
    public partial class AreazoomControl : SubMenuBase, ISMSubmenuControl
    {
        /// <summary>
        /// Raised by LoadSubmenu; when no handler is attached, the call does nothing.
        /// </summary>
        public event EventHandler<AreazoomControlEventArgs> OnAreazoomPropertyChanged;

        //Property implementation of Submenu Interface
        public new UIElement ButtonContent { get; set; }
        /// <summary>
        /// These members are declared with new, so they hide the SubMenuBase members of the same
        /// names; code that reads them through a SubMenuBase reference gets the base members
        /// instead.
        /// </summary>
        public new BitmapImage IconImage { get; set; }
        public new SquareMenuMode SubmenuSquareMenuMode { get; set; }

        public new bool ShowSubmenuOnFirstClick { get; set; }

        public new bool HasSubmenuUI { get; set; }

        public new Cursor SubmenuCursor { get; set; }

        public void SetID(int id)
        {
            this.Id = id;
        }

        public int GetID()
        {
            return this.Id;
        }

        public static string GetTitle()
        {
            // Static, so a caller can show the title without building the control; it reads the
            // same resource key that the constructor uses for DisplayTitle.
            return PenSoft.Properties.Resources.ResourceManager.GetString("AreaZoom");
        }

        public static BitmapImage GetImagePath()
        {
            return new BitmapImage(new Uri(Globals.IconImageBasePath + "Enlarge.png", UriKind.RelativeOrAbsolute));
        }        

        public AreazoomControl()
        {
            InitializeComponent();

            // Set the properties of SquareMenu submenu interface.
            DisplayTitle = PenSoft.Properties.Resources.ResourceManager.GetString("AreaZoom");
            IconImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "Enlarge.png", UriKind.RelativeOrAbsolute));
            SubmenuSquareMenuMode = SquareMenuMode.AreaZoomMode;

            ShowSubmenuOnFirstClick = true;
            HasSubmenuUI = false;
            SubmenuCursor = Cursors.Arrow;
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Interface API, to display the submenu.
        /// </summary>
        /// <param name="location">Location where submenu should be loaded</param>
        public override void LoadSubmenu(System.Windows.Point location, double refWidth = 85, double refHeight = 85)
        {
            // The location and reference sizes are not used; the null check keeps a call with no
            // subscribers from throwing.
            if (OnAreazoomPropertyChanged != null)
            {
                OnAreazoomPropertyChanged(this, new AreazoomControlEventArgs());
            }
        }

        public void SetSquaremenuIcon(Brush titleColor, bool updateSquaremenuIcon)
        {

        }
    }

    public class AreazoomControlEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        public AreazoomControlEventArgs()
            : base(SMSubmenuEventArgsType.AreazoomSubmenuPropertyChanged)
        {
        }
    }
}
