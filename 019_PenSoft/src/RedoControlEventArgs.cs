/*
 * Event data carrying only the Redo submenu type, raised when the redo control's submenu is
 * loaded.
 */
using SquareMenu;

namespace PenSoft
{
    public class RedoControlEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        //constructor
        public RedoControlEventArgs() : base(SMSubmenuEventArgsType.Redo)
        {
        }
    }
}
