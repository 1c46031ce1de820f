using System;
using System.Windows;
using System.Windows.Input;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// Base of the program's board windows (MainWindow and, through it, WideboardWindow): the
    /// window messages the boards handle, the embedded-device check, the board cursor and the
    /// window-state notification.
    /// </summary>
    public class PensoftWindow : Window
    {
        /// <summary>
        /// Window messages the boards look at in their message hook.
        /// </summary>
        protected enum PensoftWindowMessages
        {
            WM_WINDOWPOSCHANGING = 0x0046,
            WM_MOVING = 0x0216,
            WM_DEVICECHANGE = 0x0219,
            WM_ENTERSIZEMOVE = 0x0231,
            WM_EXITSIZEMOVE = 0x0232,
        }

        /// <summary>
        /// Insert-after handle that puts a window at the bottom of the z-order.
        /// </summary>
        protected const int HWND_BOTTOM = 1;

        /// <summary>
        /// SetWindowPos flag: do not activate the window.
        /// </summary>
        protected const uint SWP_NOACTIVATE = 0x0010;

        /// <summary>
        /// True on the embedded (Michigan 2 STB) model.
        /// </summary>
        public static bool IsMichigan2STB
        {
            get { return Globals.IsMichigan2STB(); }
        }

        /// <summary>
        /// Shows the window; boards extend it to register their receivers.
        /// </summary>
        public new virtual void Show()
        {
            base.Show();
        }

        /// <summary>
        /// Brings a minimized window back to its normal state.
        /// </summary>
        public virtual void Restore()
        {
            this.WindowState = WindowState.Normal;
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            OnWindowStateChanged(this.WindowState);
        }

        /// <summary>
        /// Called after the window state changed.
        /// </summary>
        protected virtual void OnWindowStateChanged(WindowState newState)
        {
        }

        protected void SetCursor(Cursor selectedCursor = null, Squaremenu squareMenu = null)
        {
            if (squareMenu != null)
            {
                // The cursor is set on every whiteboard and transparent board, not only on this
                // window. When MouseCursor is off, the cursor is hidden everywhere.
                if (App.DefaultSettings.PensoftAppSettings.MouseCursor)
                {
                    foreach (MainWindow window in ((PenSoft.App)(System.Windows.Application.Current)).whiteBoardList.Values)
                    {
                        window.drawingCanvas.Cursor = squareMenu.squareMenuControl.GetSelectedSubmenuCursor(squareMenu.squareMenuControl.selectedButton);
                        // In Default mode the pen cursor replaces the submenu cursor that was set
                        // just above.
                        if (squareMenu.squareMenuControl.Mode == SquareMenuMode.DefaultMode)
                        {
                            window.drawingCanvas.Cursor = Cursors.Pen;
                        }
                    }
                    foreach (MainWindow window in ((PenSoft.App)(System.Windows.Application.Current)).transparentBoardList.Values)
                    {
                        window.drawingCanvas.Cursor = squareMenu.squareMenuControl.GetSelectedSubmenuCursor(squareMenu.squareMenuControl.selectedButton);
                        if (squareMenu.squareMenuControl.Mode == SquareMenuMode.DefaultMode)
                        {
                            window.drawingCanvas.Cursor = Cursors.Pen;
                        }
                    }
                }
                else
                {
                    foreach (MainWindow window in ((PenSoft.App)(System.Windows.Application.Current)).whiteBoardList.Values)
                    {
                        window.drawingCanvas.Cursor = Cursors.None;
                    }
                    foreach (MainWindow window in ((PenSoft.App)(System.Windows.Application.Current)).transparentBoardList.Values)
                    {
                        window.drawingCanvas.Cursor = Cursors.None;
                    }
                }
            }
            else
            {
                if (App.DefaultSettings.PensoftAppSettings.MouseCursor)
                {
                    foreach (MainWindow window in ((PenSoft.App)(System.Windows.Application.Current)).whiteBoardList.Values)
                    {
                        window.drawingCanvas.Cursor = selectedCursor;
                    }
                    foreach (MainWindow window in ((PenSoft.App)(System.Windows.Application.Current)).transparentBoardList.Values)
                    {
                        window.drawingCanvas.Cursor = selectedCursor;
                    }
                }
                else
                {
                    foreach (MainWindow window in ((PenSoft.App)(System.Windows.Application.Current)).whiteBoardList.Values)
                    {
                        window.drawingCanvas.Cursor = Cursors.None;
                    }
                    foreach (MainWindow window in ((PenSoft.App)(System.Windows.Application.Current)).transparentBoardList.Values)
                    {
                        window.drawingCanvas.Cursor = Cursors.None;
                    }
                }
            }
        }
    }
}
