/*
 * Creates and shows a RestoreWindow on construction and turns its restore click into
 * OnMinimizeEvent. It also remembers where the window stood when it closed. closePos starts as the
 * requested point and is overwritten with the window's Left and Top on a restore click or on
 * CloseWindow. isClosed, set by either path, keeps CloseWindow from closing twice. Cleanup
 * detaches the handler and drops the window.
 */
using System.Threading;
using System.Windows;
using Sharp.RenbeTix.SHPenData;

namespace PenSoft
{
    /// <summary>
    /// Represents the restore window 
    /// </summary>
    public class RestoreWindowHandler
    {
        public delegate void OnMinimizeDelegate();
        public event OnMinimizeDelegate OnMinimizeEvent;
        private bool isClosed;

        private RestoreWindow RestoreWin;
        public Point closePos;
        private static AutoResetEvent waitHandle = new AutoResetEvent(false);

        /// <summary>
        /// Constructor for restore window handler
        /// </summary>
        /// <param name="isTransparentBoard"></param>
        /// <param name="windowRectValue"></param>
        /// <param name="pos"></param>
        public RestoreWindowHandler(Rect windowRectValue, bool isTransparentBoard, Point pos, Window currentWindow = null)
        {
            closePos = pos;
            if (RestoreWin == null)
            {
                RestoreWin = new RestoreWindow(isTransparentBoard, windowRectValue, pos);
                RestoreWin.RestoreMainWindow += new RestoreWindow.RestoreMainWindowDelgate(RestoreWin_RestoreMainWindow);
                RestoreWin.Show();
            }
        }


        /// <summary>
        /// Restore the Window
        /// </summary>
        void RestoreWin_RestoreMainWindow()
        {
            // Without a subscriber the click changes nothing here: closePos and isClosed keep
            // their values, even though the window has already closed itself.
            if (OnMinimizeEvent != null)
            {
                closePos = new Point(RestoreWin.Left, RestoreWin.Top);
                isClosed = true;
                OnMinimizeEvent();
            }
        }

        /// <summary>
        /// Closign the restore window.
        /// </summary>
        public void CloseWindow()
        {
            if (!isClosed)
            {
                // The position is read before closing. Once isClosed is set, a second call does
                // nothing.
                closePos = new Point(RestoreWin.Left, RestoreWin.Top);
                this.RestoreWin.CloseWindow();
                isClosed = true;
            }
        }

        /// <summary>
        /// Reset the object.
        /// </summary>
        internal void Cleanup()
        {
            if (RestoreWin != null)
            {
                RestoreWin.RestoreMainWindow -= RestoreWin_RestoreMainWindow;
                RestoreWin.Close();
                RestoreWin = null;
            }
        }
    }
}
