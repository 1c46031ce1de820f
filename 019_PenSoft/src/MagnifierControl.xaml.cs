/*
 * Magnification menu entry with no submenu UI of its own: loading and unloading it raise a
 * property-changed event whose flags tell listeners to show or hide the magnifier. Load and unload
 * both reuse one args object. Load copies the event's current handlers into a backup field, so
 * unload can still notify them if the main event has been cleared in between. The control starts
 * collapsed with an arrow cursor, and gets its title from resources and its icon from the icon
 * base path.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using SquareMenu;
using System.Windows.Media.Effects;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for MagnifierControl.xaml
    /// </summary>
    public partial class MagnifierControl : SubMenuBase, ISMSubmenuControl
    {
        public event EventHandler<MagnifierPropertyEventArgs> OnMagnifierPropertyChanged;
        public event EventHandler<MagnifierPropertyEventArgs> OnMagnifierPropertyChangedBackUp;

        public System.Windows.UIElement ButtonContent { get; set; }
        public bool HasSubmenuUI { get; set; }
        public BitmapImage IconImage { get; set; }
        public SquareMenuMode SubmenuSquareMenuMode { get; set; }
        public bool ShowSubmenuOnFirstClick { get; set; }
        public Cursor SubmenuCursor { get; set; }

        /// <summary>
        /// This single instance is reused for every load and unload, and its flags are overwritten
        /// each time, so a listener that keeps the reference will see later values.
        /// </summary>
        public MagnifierPropertyEventArgs propEventArgs = new MagnifierPropertyEventArgs();
        public static BitmapImage GetImagePath()
        {
            return new BitmapImage(new Uri(Globals.IconImageBasePath + "Zoom.png" , UriKind.RelativeOrAbsolute));
        }

        public static string GetTitle()
        {
            return Properties.Resources.ResourceManager.GetString("ZoomIn");
        }

        public MagnifierControl()
        {
            InitializeComponent();

            DisplayTitle = Properties.Resources.ResourceManager.GetString("ZoomIn");
            IconImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "Zoom.png", UriKind.RelativeOrAbsolute));
            this.SubmenuSquareMenuMode = SquareMenuMode.Magnifier;
            this.ShowSubmenuOnFirstClick = true;
            this.Visibility = Visibility.Collapsed;
            this.HasSubmenuUI = false;
            this.SubmenuCursor = Cursors.Arrow;
        }

        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            if (OnMagnifierPropertyChanged != null)
            {
                // This copy lets unload reach the handlers that were subscribed at load time, even
                // if they later detach from the main event.
                OnMagnifierPropertyChangedBackUp = OnMagnifierPropertyChanged;
                propEventArgs.IsClosing = false;
                propEventArgs.showMagnifier = true;
                OnMagnifierPropertyChanged(this, propEventArgs);
            }
        }

        public override void UnloadSubmenu()
        {
            // The flags are set before the null checks, so the shared args show the closed state
            // even when no handler is attached.
            propEventArgs.showMagnifier = false;
            propEventArgs.IsClosing = true;

            if (OnMagnifierPropertyChanged != null)
            {
                OnMagnifierPropertyChanged(this, propEventArgs);
            }
            else
            {
                // The backup is used only when the main event is null; it is not cleared
                // afterwards, so later unloads keep firing it.
                if (OnMagnifierPropertyChangedBackUp != null)
                {
                    OnMagnifierPropertyChangedBackUp(this, propEventArgs);
                }
            }
        }

        /// <summary>
        /// Empty: this entry never changes its square-menu icon or title color.
        /// </summary>
        public void SetSquaremenuIcon(Brush titleColor, bool updateSquaremenuIcon)
        {
        }

        public class MagnifierPropertyEventArgs : BaseSMSubmenuPropertyChangedEventArgs
        {
            /// <summary>
            /// Set to true by load and false by unload.
            /// </summary>
            public bool showMagnifier;

            public MagnifierPropertyEventArgs() : base(SMSubmenuEventArgsType.MagnifierToolEventArgsType)
            {
            }
        }
    }
}
