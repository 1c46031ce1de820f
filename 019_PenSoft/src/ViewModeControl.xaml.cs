/*
 * A square-menu item that switches the square menu into View mode and has no panel of its own.
 * Loading it raises OnViewModePropertyChanged with new args tagged StateMachineModeChange, but
 * only when a handler is attached. The location and reference sizes are ignored. GetTitle and
 * GetImagePath return the same View resource and ViewMode.png icon that the constructor sets, so a
 * menu can show the item without creating it.
 */
using SquareMenu;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PenSoft
{
    public partial class ViewModeControl : SubMenuBase, ISMSubmenuControl
    {
        public event EventHandler<ViewModeControlEventArgs> OnViewModePropertyChanged;

        public UIElement ButtonContent { get; set; }

        public BitmapImage IconImage { get; set; }

        public SquareMenuMode SubmenuSquareMenuMode { get; set; }

        public bool ShowSubmenuOnFirstClick { get; set; }

        public bool HasSubmenuUI { get; set; }

        public Cursor SubmenuCursor { get; set; }

        public static string GetTitle()
        {
            return Properties.Resources.View;
        }

        public static BitmapImage GetImagePath()
        {
            return new BitmapImage(new Uri(Globals.IconImageBasePath + "ViewMode.png", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// No panel is shown, so HasSubmenuUI is false. The hand cursor and View mode are what
        /// the square menu uses while this item is active.
        /// </summary>
        public ViewModeControl()
        {
            InitializeComponent();
            // The title is set from the same resource that GetTitle returns.
            DisplayTitle = Properties.Resources.View;
            IconImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "ViewMode.png", UriKind.RelativeOrAbsolute));
            SubmenuSquareMenuMode = SquareMenu.SquareMenuMode.ViewMode;
            ShowSubmenuOnFirstClick = true;
            this.HasSubmenuUI = false;
            this.SubmenuCursor = Cursors.Hand;
        }

        public override void LoadSubmenu(Point submenuLoadLocation, double refWidth = 85, double refHeight = 85)
        {
            if (OnViewModePropertyChanged != null)
            {
                OnViewModePropertyChanged(this, new ViewModeControlEventArgs());
            }
        }

        public void SetSquaremenuIcon(Brush titleColor, bool updateSquaremenuIcon)
        {
        }
    }
}
