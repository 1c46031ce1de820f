using System;
using System.Windows;


namespace PenSoft
{
    /// <summary>
    /// Context menu item properties
    /// </summary>
    public class ContextMenuItem
    {
        #region Context Menu Mode
        /// <summary>
        /// Identifies the mode of the context menu control.
        /// </summary>
        public ContextMenuMode SelectMode
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ContextMenuItem()
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_selectedItem">Selected Item</param>
        public ContextMenuItem(ContextMenuMode _selectedItem)
        {
            // Stores the mode as passed; no check is made against the defined ContextMenuMode
            // values.
            this.SelectMode = _selectedItem;
        }
    }

    /// <summary>
    /// Context menu event arguments class
    /// </summary>
    public class ContextMenuEventArgs : EventArgs
    {
        /// <summary>
        /// Stores the mode of the context menu selected
        /// </summary>
        public ContextMenuMode SelectedContextMenuItem;
        
        /// <summary>
        /// Stores the input rotate degrees
        /// </summary>
        public double InputRotateDegrees;

        /// <summary>
        /// Constructor
        /// </summary>
        public ContextMenuEventArgs()
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="eventArgs">Arguments that need to be passed to the constructor</param>
        public ContextMenuEventArgs(ContextMenuEventArgs eventArgs)
        {
            // Copies only the mode and rotation; DeviceId is not copied and stays 0 on the new
            // instance.
            this.SelectedContextMenuItem = eventArgs.SelectedContextMenuItem;
            // Rotation is copied unchanged, with no wrapping into a 0 to 360 range.
            this.InputRotateDegrees = eventArgs.InputRotateDegrees;
        }

        /// <summary>
        /// Device Id
        /// </summary>
        public int DeviceId
        {
            get;
            set;
        }
    }
}
