/*
 * Event data for a selection in the all-function submenu, carrying the chosen item, its title, a
 * vertical position, a mode and a registry path, tagged for the base class with its own event-type
 * value.
 */
using System.Windows;
using SquareMenu;

namespace PenSoft
{
    public class AllFunctionControlEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        public string CustomRegistryPath
        {
            get;
            set;
        }

        /// <summary>
        /// Starts as independent change mode unless the sender sets another mode.
        /// </summary>
        public SquareMenuMode Mode = SquareMenuMode.IndependentChangeMode;
        public AllFunctionSubmenuItems SelectedAllFunctionSubmenuItem;
        public string SelectedItemTitle;
        public double PositionY;

        public AllFunctionControlEventArgs()
            : base(SMSubmenuEventArgsType.AllFunctionControlEventArgs)
        { }

    }

}
