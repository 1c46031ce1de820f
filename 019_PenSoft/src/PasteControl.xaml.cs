/*
 * Paste entry for the square menu with no submenu UI; loading it raises an event carrying an args
 * object whose only payload is its paste event-args type, and subscribers do the actual paste. The
 * title comes from resources and the icon from the icon base path, both through static helpers and
 * again in the constructor.
 */
using SquareMenu;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PenSoft
{
    /// <summary>
    /// Carries no data of its own; only the args type passed to the base constructor tells
    /// listeners that paste was chosen.
    /// </summary>
    public class PasteControlEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        public PasteControlEventArgs() : base(SMSubmenuEventArgsType.PasteControlEventArgsType)
        {

        }
    }


    /// <summary>
    /// Interaction logic for PasteControl.xaml
    /// </summary>
    public partial class PasteControl : SubMenuBase, ISMSubmenuControl
    {
        public event EventHandler<PasteControlEventArgs> OnPastePropertyChanged;

        public System.Windows.UIElement ButtonContent { get; set;}
        public BitmapImage IconImage { get; set; }
        public SquareMenuMode SubmenuSquareMenuMode { get; set; }
        public bool ShowSubmenuOnFirstClick { get; set; }
        public bool HasSubmenuUI { get; set; }
        public Cursor SubmenuCursor { get; set; }

        /// <summary>
        /// These static helpers return the same title and icon the constructor assigns, without
        /// creating a control.
        /// </summary>
        public static string GetTitle()
        {
            return Properties.Resources.ResourceManager.GetString("Paste");
        }
        public static BitmapImage GetImagePath()
        {
            return new BitmapImage(new Uri(Globals.IconImageBasePath + "PasteUC.png", UriKind.RelativeOrAbsolute));
        }
        public PasteControl()
        {
            InitializeComponent();
            DisplayTitle = Properties.Resources.ResourceManager.GetString("Paste");
            IconImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "PasteUC.png", UriKind.RelativeOrAbsolute));
            this.SubmenuSquareMenuMode = SquareMenuMode.PasteMode;
            this.ShowSubmenuOnFirstClick = true;
            this.HasSubmenuUI = false;
            this.SubmenuCursor = Cursors.Arrow;
        }

        public override void LoadSubmenu(Point submenuLoadLocation, double refWidth = 85, double refHeight = 85)
        {
            // A new args object is made on each load, so nothing carries over between pastes; with
            // no subscriber, loading does nothing.
            if (OnPastePropertyChanged != null)
                OnPastePropertyChanged(this, new PasteControlEventArgs());
        }

        /// <summary>
        /// Empty: the paste entry never changes its square-menu icon or title color.
        /// </summary>
        public void SetSquaremenuIcon(System.Windows.Media.Brush titleColor, bool updateSquaremenuIcon)
        {

        }
    }
}
