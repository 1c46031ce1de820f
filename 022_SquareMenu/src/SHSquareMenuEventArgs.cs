using System;
using System.Windows;

namespace SquareMenu
{
    /// <summary>
    /// Sent when a square menu button is pressed or the long-press indicator shows. The handler of
    /// a button press fills SelectedSubmenuControl with the control that belongs to the button.
    /// </summary>
    public class SHSquareMenuEventArgs : EventArgs
    {
        public ISMSubmenuControl SelectedSubmenuControl { get; set; }

        public SquareMenuMainControl squareMenuMainControl { get; set; }

        public UIElement UIElement { get; set; }

        public int InstanceID { get; set; }

        public SquareMenuMode CurrentMode { get; set; }
    }
}
