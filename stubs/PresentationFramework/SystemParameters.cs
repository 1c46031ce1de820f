// Stand-in for System.Windows.SystemParameters of WPF's PresentationFramework (Mono has no WPF).
// Only the primary screen size, read from the screen the program runs on (the X screen here),
// in device-independent units (1/96 inch).
using System.Drawing;

namespace System.Windows
{
    public static class SystemParameters
    {
        public static double PrimaryScreenWidth
        {
            get { return ToDeviceIndependent(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width, true); }
        }

        public static double PrimaryScreenHeight
        {
            get { return ToDeviceIndependent(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height, false); }
        }

        private static double ToDeviceIndependent(int pixels, bool horizontal)
        {
            using (var g = Graphics.FromHwnd(IntPtr.Zero))
            {
                return pixels * 96.0 / (horizontal ? g.DpiX : g.DpiY);
            }
        }
    }
}
