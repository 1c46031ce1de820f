using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// Class that defines the parameters of the ViewModePropertyChanged event
    /// </summary>
    public class ViewModeControlEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        /// <summary>
        /// Tagged StateMachineModeChange rather than a view-specific type.
        /// </summary>
        public ViewModeControlEventArgs() : base(SMSubmenuEventArgsType.StateMachineModeChange)
        {
        }
    }
}
