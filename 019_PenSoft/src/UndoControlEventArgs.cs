using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// Class that defines the parameters of the UndoPropertyChanged event
    /// </summary>
    public class UndoControlEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        /// <summary>
        /// Carries no data beyond the UndoRequested event type.
        /// </summary>
        public UndoControlEventArgs() : base(SMSubmenuEventArgsType.UndoRequested)
        {
        }
    }
}
