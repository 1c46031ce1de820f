/*
 * Provides one shared window that stays out of sight: zero-sized, nearly transparent, borderless,
 * collapsed, not activated on show and absent from the taskbar. CreateInstance builds it on first
 * call and returns that same object afterwards; CloseDummyHandlerWindow closes it only if it was
 * built.
 */
using System.Windows;

namespace PenSoft
{
    public class TokorotenDummyWindow : Window
    {
        private static TokorotenDummyWindow dummyHandlerWindowinstance;

        private TokorotenDummyWindow()
        {
            Height = 0;
            Width = 0;
            Opacity = 0.0001;
            WindowStyle = WindowStyle.None;
            // WPF only accepts AllowsTransparency together with WindowStyle.None, which is set
            // just above.
            AllowsTransparency = true;
            Visibility = Visibility.Collapsed;
            ShowInTaskbar = false;
            ShowActivated = false;
        }

        public static TokorotenDummyWindow CreateInstance()
        {
            if (dummyHandlerWindowinstance == null)
            {
                dummyHandlerWindowinstance = new TokorotenDummyWindow();
            }
            return dummyHandlerWindowinstance;
        }

        internal static void CloseDummyHandlerWindow()
        {
            if (dummyHandlerWindowinstance != null)
            {
                dummyHandlerWindowinstance.Close();
            }
        }
    }
}
