/*
 * Shows a sheet-list context menu in one of two layouts and reports which button was chosen. A
 * caller picks a layout with ShowSingleRowContextMenu or ShowMultiRowContextMenu, then listens on
 * OnSheetMenuItemSelection. Presses are swallowed, and only a release selects, from mouse, stylus
 * or touch.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PenSoft
{
    public partial class SheetListContextMenu : UserControl
    {
        /// <summary>
        /// Receives the released button's Tag as text.
        /// </summary>
        public SheetListContextMenuEventHandler OnSheetMenuItemSelection;

        public SheetListContextMenu()
        {
            InitializeComponent();
        }

        public void ShowSingleRowContextMenu()
        {
            ListViewMenuPanel.Visibility = Visibility.Visible;
            FullScreenContextMenuPanel.Visibility = Visibility.Collapsed;
            SingleRowContextMenuPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows the full-screen panel and collapses the single-row panel, the reverse of the
        /// single-row layout.
        /// </summary>
        public void ShowMultiRowContextMenu()
        {
            ListViewMenuPanel.Visibility = Visibility.Visible;
            FullScreenContextMenuPanel.Visibility = Visibility.Visible;
            SingleRowContextMenuPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Both branches mark the press handled, so no mouse press reaches elements beneath the
        /// menu.
        /// </summary>
        private void ContextMenuButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            StylusDevice stylusDevice = e.StylusDevice;
            if (stylusDevice == null)
            {
                e.Handled = true;
                return;
            }
            e.Handled = true;
        }

        private void ContextMenuButton_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            e.Handled = true;
        }

        private void ContextMenuButton_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }

        private void ItemSelected(object sender)
        {
            String SelectedAction = (sender as Button).Tag.ToString();
            OnSheetMenuItemSelection((String)SelectedAction);
        }

        private void ContextMenuButton_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            StylusDevice stylusDevice = e.StylusDevice;
            // A non-null StylusDevice means this mouse event was promoted from stylus or touch,
            // whose own up handler already selects; returning here keeps one release from
            // selecting twice.
            if (stylusDevice != null)
            {
                e.Handled = true;
                return;
            }
            ItemSelected(sender);
            e.Handled = true;
        }

        private void ContextMenuButton_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            // Queued on the dispatcher, so selection runs after this stylus event finishes
            // routing.
            Dispatcher.BeginInvoke((Action)(() => ItemSelected(sender)), new object[0]);
            e.Handled = true;
        }

        private void ContextMenuButton_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            ItemSelected(sender);
            e.Handled = true;
        }
    }
}
