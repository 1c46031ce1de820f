/*
 * A square-menu item that switches the touch mode and has no panel of its own. Static methods work
 * out its icon, title and opacity from the active pen mode, the connected pad and the DualTouch
 * and MultiTouch settings, so callers can use them without an instance. When the square menu loads
 * the item, it raises OnSwitching with the shared switchEventArgs. It then reads the icon again,
 * so the image matches whatever settings the handler left.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for SwitchButton.xaml
    /// </summary>
    public partial class SwitchButton : SubMenuBase, SquareMenu.ISMSubmenuControl
    {
        public event System.EventHandler<SwitchButtonEventArgs> OnSwitching;
        /// <summary>
        /// The same args instance is passed on every switch, and its type defaults to
        /// SwitchForMultiTouch.
        /// </summary>
        public SwitchButtonEventArgs switchEventArgs = new SwitchButtonEventArgs();

        public SwitchButton()
        {
            InitializeComponent();
            // The icon and title are read once, from the settings current at construction.
            IconImage = GetImage();
            ShowSubmenuOnFirstClick = true;
            this.HasSubmenuUI = false;
            this.SubmenuSquareMenuMode = SquareMenu.SquareMenuMode.SwitchButton;
            this.DisplayTitle = SwitchButton.GetTitle();
            this.SubmenuCursor = Cursors.Arrow;
        }
        public UIElement ButtonContent { get; set; }

        public BitmapImage IconImage { get; set; }

        public bool HasSubmenuUI { get; set; }

        public Cursor SubmenuCursor { get; set; }

        public SquareMenu.SquareMenuMode SubmenuSquareMenuMode { get; set; }

        public bool ShowSubmenuOnFirstClick { get; set; }

        public override void LoadSubmenu(Point submenuLoadLocation, double refWidth = 85, double refHeight = 85)
        {
            // With no handler attached, nothing happens and the icon is not refreshed.
            if (OnSwitching != null)
            {
                OnSwitching(this, switchEventArgs);
                // Read after the handler runs, so the icon matches the settings as the handler
                // leaves them.
                IconImage = GetImage();
            }
        }

        /// <summary>
        /// Touch pen with BigPad1 gives the grayed icon. Touch pen with BigPad2 gives Gesture when
        /// DualTouch is on, otherwise Simultaneous_Drawing. Every other case, including touch pen
        /// with no pad, follows the OS touch flags: both off gives the grayed icon, DualTouch alone
        /// gives Gesture, and MultiTouch on gives Simultaneous_Drawing whatever DualTouch is.
        /// </summary>
        public static BitmapImage GetImage()
        {
            if (App.DefaultSettings.PensoftAppSettings.ActivePenMode == UseActivePen.UseTouchPen && App.IsBigPad1Connected)  // From NanPad to BigPad1
                return new BitmapImage(new Uri(Globals.IconImageBasePath + "Simultaneous_grayout.png", UriKind.RelativeOrAbsolute));
            else if (App.DefaultSettings.PensoftAppSettings.ActivePenMode == UseActivePen.UseTouchPen && App.IsBigPad2Connected) // From NanPad to BigPad2
            {
                if (App.DefaultSettings.PensoftAppSettings.DualTouch)
                    return new BitmapImage(new Uri(Globals.IconImageBasePath + "Gesture.png", UriKind.RelativeOrAbsolute));
                else
                    return new BitmapImage(new Uri(Globals.IconImageBasePath + "Simultaneous_Drawing.png", UriKind.RelativeOrAbsolute));
            }
            else if (!App.DefaultSettings.PensoftAppSettings.DualTouch && !App.DefaultSettings.PensoftAppSettings.MultiTouch) // OS touch off single touch
                return new BitmapImage(new Uri(Globals.IconImageBasePath + "Simultaneous_grayout.png", UriKind.RelativeOrAbsolute));
            else if (App.DefaultSettings.PensoftAppSettings.DualTouch && !App.DefaultSettings.PensoftAppSettings.MultiTouch) // OS touch dual touch
                return new BitmapImage(new Uri(Globals.IconImageBasePath + "Gesture.png", UriKind.RelativeOrAbsolute));
            else //OS touch multi touch
                return new BitmapImage(new Uri(Globals.IconImageBasePath + "Simultaneous_Drawing.png", UriKind.RelativeOrAbsolute));
        }

        public void SetSquaremenuIcon(Brush titleColor, bool updateSquaremenuIcon)
        {
        }

        /// <summary>
        /// Touch pen with BigPad1 gives SwitchSimultaneous. With BigPad2 it gives SwitchGesture
        /// when DualTouch is on, else SwitchSimultaneous. Touch pen with neither pad, and any pen
        /// mode other than the two tested, fall through to SwitchGesture at the end.
        /// </summary>
        public static string GetTitle()
        {
            if (App.DefaultSettings.PensoftAppSettings.ActivePenMode == UseActivePen.UseTouchPen)
            {
                if (App.IsBigPad1Connected)
                    return Properties.Resources.SwitchSimultaneous;
                else if (App.IsBigPad2Connected)
                    if (App.DefaultSettings.PensoftAppSettings.DualTouch)
                        return Properties.Resources.SwitchGesture;
                    else
                        return Properties.Resources.SwitchSimultaneous;
            }
            else if (App.DefaultSettings.PensoftAppSettings.ActivePenMode == UseActivePen.DonotUseActivePen)
            {
                // Both flags off, or MultiTouch on, gives SwitchSimultaneous; only DualTouch alone
                // gives SwitchGesture.
                if (!App.DefaultSettings.PensoftAppSettings.DualTouch && !App.DefaultSettings.PensoftAppSettings.MultiTouch) // OS touch off single touch
                    return Properties.Resources.SwitchSimultaneous;
                else if (App.DefaultSettings.PensoftAppSettings.DualTouch && !App.DefaultSettings.PensoftAppSettings.MultiTouch) // OS touch dual touch
                    return Properties.Resources.SwitchGesture;
                else //OS touch multi touch
                    return Properties.Resources.SwitchSimultaneous;
            }
            return Properties.Resources.SwitchGesture;
        }

        /// <summary>
        /// Returns 0.6 for touch pen with BigPad1, and for no active pen with both DualTouch and
        /// MultiTouch off. Every other combination gets 1.0. Example: touch pen with BigPad2 passes
        /// both tests and reaches the final return of 1.0.
        /// </summary>
        internal static double GetOpacity()
        {
            if (App.DefaultSettings.PensoftAppSettings.ActivePenMode == UseActivePen.UseTouchPen && App.IsBigPad1Connected)  // From NanPad to BigPad1
                return 0.6;
            if (App.DefaultSettings.PensoftAppSettings.ActivePenMode == UseActivePen.DonotUseActivePen)
            {
                if (!App.DefaultSettings.PensoftAppSettings.DualTouch && !App.DefaultSettings.PensoftAppSettings.MultiTouch) // OS touch off single touch
                    return 0.6;
                else
                    return 1.0;
            }

            return 1.0;
        }
    }
}
