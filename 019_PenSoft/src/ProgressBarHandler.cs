using Sharp.RenbeTix.SHPenData;
using System;
using System.Threading;
using System.Windows;

namespace PenSoft
{
    /// <summary>
    /// Handle the progress bar control with sheet conversion and delete events in GUI thread
    /// </summary>
    public class ProgressBarHandler
    {
        private Thread processThread = null;
        private ProgressBarControl prgbarCtrl = null;

        /// <summary>
        /// Constructor for progress bar handler
        /// </summary>
        /// <param name="maximumValue">Max page count for refreshing whiteboard</param>
        /// <param name="startingPosition">Current Page count</param>
        /// <param name="windowSZ">Size of the widnow</param>
        public ProgressBarHandler(int maximumValue, double startingPosition, Size windowSZ)
        {
            // Always true in a constructor, since the field starts null; the window is created
            // once per handler.
            if (prgbarCtrl == null)
            {
                // The progress window runs on its own STA thread with its own dispatcher, so it
                // keeps repainting while the caller's UI thread is busy.
                processThread = new Thread(() => UpdatePrgrsStatus(maximumValue, startingPosition, windowSZ));
                // Copy the caller's cultures so text and numbers on the window format the same as
                // in the main UI.
                processThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                processThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                processThread.SetApartmentState(ApartmentState.STA);
                processThread.Start();
                // Block until the new thread has built the control; without this, an update or
                // Close right after construction could see a null control and be skipped.
                waitHandle.WaitOne();
            }
        }

        /// <summary>
        /// Constructor for progress bar handler
        /// </summary>
        /// <param name="maximumValue">Max page count for refreshing whiteboard</param>
        /// <param name="startingPosition">Current Page count</param>
        /// <param name="windowSZ">Size of the widnow</param>
        public ProgressBarHandler(int maximumValue, double startingPosition, Point windowSize)
        {
            if (prgbarCtrl == null)
            {
                processThread = new Thread(() => UpdatePrgrsStatus(maximumValue, startingPosition, windowSize));
                processThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                processThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                processThread.SetApartmentState(ApartmentState.STA);
                processThread.Start();
                waitHandle.WaitOne();
            }
        }

        /// <summary>
        /// Updates the progress bar value
        /// </summary>
        /// <param name="maximumValue">Max page count for refreshing whiteboard</param>
        /// <param name="startingPosition">Current Page count</param>
        /// <param name="windowSZ">Size of the widnow</param>
        private void UpdatePrgrsStatus(int maximumValue, double startingPosition, Size windowSZ)
        {
            prgbarCtrl = new ProgressBarControl(maximumValue, startingPosition, new Size(windowSZ.Width, windowSZ.Height));
            // Signal only after the control exists, which releases the waiting constructor.
            waitHandle.Set();
            // Closing the window shuts down this thread's dispatcher, which lets Dispatcher.Run
            // return and the thread end.
            prgbarCtrl.Closed += new System.EventHandler((sender2, e2) =>
                {
                    prgbarCtrl.Dispatcher.InvokeShutdown();
                });
            prgbarCtrl.Show();
            // Blocks this thread pumping messages until the dispatcher is shut down on close.
            System.Windows.Threading.Dispatcher.Run();
        }

        /// <summary>
        /// Updates the progress bar value and texts
        /// </summary>
        /// <param name="maximumValue">Max page count for refreshing whiteboard</param>
        /// <param name="startingPosition">Current Page count</param>
        /// <param name="windowSZ">Size of the widnow</param>
        private void UpdatePrgrsStatus(int maximumValue, double startingPosition, Point windowSize)
        {
            prgbarCtrl = new ProgressBarControl(maximumValue, startingPosition, windowSize);
            waitHandle.Set();
            prgbarCtrl.Closed += new System.EventHandler((sender2, e2) =>
            {
                prgbarCtrl.Dispatcher.InvokeShutdown();
            });
            prgbarCtrl.Show();
            System.Windows.Threading.Dispatcher.Run();
        }


        /// <summary>
        ///To Update the ProgressBar status with message 
        /// </summary>
        /// <param name="message"></param>
        public void UpdateProgressBarStatus(string message, int currentValue)
        {
            // Calls made after Close are silently ignored because the control reference is
            // cleared.
            if (prgbarCtrl != null)
            {
                prgbarCtrl.UpdateProgressBarStatus(message, currentValue);
            }
        }

        /// <summary>
        /// Method to show indeterminate progress bar with msg
        /// </summary>
        /// <param name="message">Msg to be displayed</param>
        public void ShowIndeterminateProgressBar(string message)
        {
            if (prgbarCtrl != null)
            {
                prgbarCtrl.ShowIndeterminateProgressBar(message);
            }
        }

        /// <summary>
        /// To Close the ProgressBar ProgressBarControl window 
        /// </summary>
        public void Close()
        {
            if (prgbarCtrl != null)
            {
                prgbarCtrl.CloseWindow();
                // Clearing the reference makes a second Close a no-op.
                prgbarCtrl = null;
            }
        }
                    
        /// <summary>
        /// Static, so every handler shares one event; two handlers built at the same time on
        /// different threads could release each other's wait.
        /// </summary>
        private static AutoResetEvent waitHandle = new AutoResetEvent(false);
    }
}
