using System.Windows;
using System.Windows.Controls;

namespace PenSoft
{
    /// <summary>
    /// Canvas for magnifier usercontrol
    /// </summary>
    class SHMagnifierCanvas : Canvas
    {
        /// <summary>
        /// status to check the move method.
        /// </summary>
        public bool IsMagnifierPanelMoving { get; set; }
    }
}
