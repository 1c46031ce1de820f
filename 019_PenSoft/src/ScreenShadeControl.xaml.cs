/*
 * Wraps the screen shade as a square menu entry that has no panel of its own. When the menu asks
 * it to load, it raises OnScreenShadePropertyChanged with fresh arguments, and unloading does
 * nothing.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// Sent when the screen shade button of the square menu is pressed.
    /// </summary>
    public class ScreenShadeControlEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        public ScreenShadeControlEventArgs() : base(SMSubmenuEventArgsType.PropertyChange)
        {
        }
    }

    /// <summary>
    /// The square menu's screen shade button. It has no panel of its own: opening it asks the
    /// window to show the shade.
    /// </summary>
    public partial class ScreenShadeControl : SubMenuBase, ISMSubmenuControl
    {
        public event EventHandler<ScreenShadeControlEventArgs> OnScreenShadePropertyChanged;

        public BitmapImage IconImage { get; set; }
        public bool HasSubmenuUI { get; set; }
        public Cursor SubmenuCursor { get; set; }
        public SquareMenuMode SubmenuSquareMenuMode { get; set; }
        public bool ShowSubmenuOnFirstClick { get; set; }

        public ScreenShadeControl()
        {
            InitializeComponent();
            DisplayTitle = GetTitle();
            IconImage = GetImagePath();
            SubmenuSquareMenuMode = SquareMenuMode.ScreenShadeMode;
            ShowSubmenuOnFirstClick = true;
            // HasSubmenuUI is false, which matches LoadSubmenu below: it shows nothing and only
            // raises the event.
            HasSubmenuUI = false;
            SubmenuCursor = Cursors.Arrow;
            Visibility = Visibility.Collapsed;
        }

        public static BitmapImage GetImagePath()
        {
            return new BitmapImage(new Uri(Globals.IconImageBasePath + "ScreenShade.png", UriKind.RelativeOrAbsolute));
        }

        public static string GetTitle()
        {
            return Properties.Resources.ResourceManager.GetString("ScreenShade");
        }

        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            // Location and size are ignored, and each call sends a new arguments object, so
            // nothing is kept between presses.
            OnScreenShadePropertyChanged?.Invoke(this, new ScreenShadeControlEventArgs());
        }

        /// <summary>
        /// LoadSubmenu showed nothing, so there is nothing to hide.
        /// </summary>
        public override void UnloadSubmenu()
        {
        }

        public void SetSquaremenuIcon(Brush titleColor, bool updateSquaremenuIcon)
        {
        }
    }
}
