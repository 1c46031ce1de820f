using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for RedoControl.xaml
    /// </summary>
    public partial class RedoControl : SubMenuBase, ISMSubmenuControl
    {
        public UIElement ButtonContent { get; set; }

        public BitmapImage IconImage { get; set; }

        public SquareMenuMode SubmenuSquareMenuMode { get; set; }

        public bool ShowSubmenuOnFirstClick { get; set; }

        public bool HasSubmenuUI { get; set; }

        public Cursor SubmenuCursor { get; set; }

        

        //public event handler for when the redo property is changed
        public event EventHandler<RedoControlEventArgs> OnRedoPropertyChanged;

        #region "properties/methods to show up in redocontrol in SquareMenu"

        //static method that the SquareMenu uses to get the title of the RedoControl
        //this is used by the buttons that are put on the canvas
        public static string GetTitle()
        {
            // ResourceManager returns null if the "Redo" key is missing.
            return PenSoft.Properties.Resources.ResourceManager.GetString("Redo");
        }

        //static method that the SquareMenu uses to get the path of the image of the RedoControl
        //this is used by the buttons that are put on the canvas
        public static BitmapImage GetImagePath()
        {
            // RelativeOrAbsolute lets the base path be either form.
            return new BitmapImage(new Uri(Globals.IconImageBasePath + "Redo.png", UriKind.RelativeOrAbsolute));
        }

        #endregion

        #region "Constructor"

        public RedoControl() : base()
        {
            this.InitializeComponent();

            // This uses the same resource key as GetTitle, so the canvas button and the menu show
            // the same title.
            this.DisplayTitle = PenSoft.Properties.Resources.ResourceManager.GetString("Redo");

            // This uses the same path as GetImagePath, so both icons match.
            this.IconImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "Redo.png", UriKind.RelativeOrAbsolute));
            this.SubmenuSquareMenuMode = SquareMenuMode.RedoMode;
            this.ShowSubmenuOnFirstClick = true;
            // There is no submenu panel to show, only the redo request.
            this.HasSubmenuUI = false;
            this.SubmenuCursor = System.Windows.Input.Cursors.Arrow;

        }

        #endregion

        #region ISMSubmenuControl methods

        /// <summary>
        /// Pressing the button raises a redo request instead of opening a submenu; the location and
        /// reference sizes are ignored.
        /// </summary>
        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            // The event is null when nothing has subscribed, so the request is skipped rather than
            // throwing.
            if (OnRedoPropertyChanged != null)
            {
                OnRedoPropertyChanged(this, new RedoControlEventArgs());
            }
        }

        // This method is available for child controls that want to update the icon of the squaremenu
        public void SetSquaremenuIcon(Brush titleColor, bool updateSquaremenuIcon)
        {
        }

        #endregion

    }
}
