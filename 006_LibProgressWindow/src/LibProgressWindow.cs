using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using LibProgressWindow.Win32;

namespace LibProgressWindow
{
    /// <summary>
    /// Entry points for the busy window: a modal FormProgress that runs a handler on a worker
    /// thread (WithProgress), or the out-of-process busy window shown and hidden around work
    /// done on the caller's own thread (ShowProgressWindow / HideProgressWindow).
    /// </summary>
    public static class LibProgressWindow
    {
        /// <summary>True while any busy window is up.</summary>
        public static bool bIsProgressRunning { get; private set; }

        /// <summary>
        /// Shows the busy window centred on the owner window, or centred on the screen when the
        /// owner has no window.
        /// </summary>
        public static void ShowProgressWindow(IWin32Window owner)
        {
            string arguments = "/startposition true";
            User32.RECT rc;
            if (owner != null && owner.Handle != IntPtr.Zero && User32.GetWindowRect(owner.Handle, out rc))
            {
                arguments = string.Format(CultureInfo.InvariantCulture, "/centerx {0} /centery {1}",
                    (rc.left + rc.right) / 2, (rc.top + rc.bottom) / 2);
            }

            ProgressWindows.Show(arguments);
            bIsProgressRunning = true;
        }

        /// <summary>
        /// Shows the busy window over the wide board: width and height are the whole area, with
        /// one loader centred on each of the screens.
        /// </summary>
        public static void ShowProgressWindow(int noOfScreens, double screenWidth, double screenHeight)
        {
            ProgressWindows.Show(string.Format(CultureInfo.InvariantCulture, "/noofscreens {0} /screenwidth {1} /screenheight {2}",
                noOfScreens, (int)screenWidth, (int)screenHeight));
            bIsProgressRunning = true;
        }

        /// <summary>
        /// Closes the busy window that ShowProgressWindow started. waitForExit: return only once it
        /// has gone.
        /// </summary>
        public static void HideProgressWindow(bool waitForExit)
        {
            ProgressWindows.Hide(waitForExit);
            bIsProgressRunning = false;
        }

        /// <summary>
        /// Runs the handler on the caller's thread while the out-of-process busy window is shown
        /// over the owner; returns the handler's result, 0 when it throws.
        /// </summary>
        public static int WithProgress(FormProgress.RequestedHandler handler, object handlerParameter, IWin32Window owner)
        {
            ShowProgressWindow(owner);
            int result = FormProgress.ExecuteHandler(handler, handlerParameter);
            HideProgressWindow(true);
            return result;
        }

        /// <summary>
        /// Runs the handler on a worker thread while a modal busy window covers the parent; returns
        /// the handler's result, 0 when it throws.
        /// </summary>
        public static int WithProgress(IWin32Window parent, FormProgress.RequestedHandler handler, object handlerParameter, bool hideProgressBar = true)
        {
            return WithProgress(parent, Rectangle.Empty, handler, handlerParameter, 0, hideProgressBar);
        }

        public static int WithProgress(IWin32Window parent, Rectangle displayArea, FormProgress.RequestedHandler handler, object handlerParameter, int noOfScreens = 0, bool hideProgressBar = true)
        {
            bIsProgressRunning = true;
            try
            {
                return FormProgress.WithProgress(parent, displayArea, handler, handlerParameter, noOfScreens, hideProgressBar);
            }
            finally
            {
                bIsProgressRunning = false;
            }
        }

        /// <summary>
        /// As WithProgress, for handlers that report success with 1: true when the handler
        /// returned 1.
        /// </summary>
        public static bool WithProgress(IWin32Window parent, Func<object, int> handler, object[] handlerParameters)
        {
            return WithProgress(parent, new FormProgress.RequestedHandler(handler), handlerParameters) == 1;
        }

        public static bool WithProgress(IWin32Window parent, Rectangle displayArea, Func<object, int> handler, object[] handlerParameters)
        {
            return WithProgress(parent, displayArea, new FormProgress.RequestedHandler(handler), handlerParameters) == 1;
        }
    }
}
