/*
 * Event data for the switch button, always tagged SwitchButtonModeChanged for the base class. The
 * copy constructor carries over only SwitchButtonType, which otherwise starts as
 * SwitchForMultiTouch.
 */
using SquareMenu;

namespace PenSoft
{
    public class SwitchButtonEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        public enum SwitchButtonTypes
        {
            SwitchForMultiTouch
        }

        public SwitchButtonTypes SwitchButtonType { get; set; }

        public SwitchButtonEventArgs() : base(SMSubmenuEventArgsType.SwitchButtonModeChanged)
        {
            SwitchButtonType = SwitchButtonTypes.SwitchForMultiTouch;
        }

        public SwitchButtonEventArgs(SwitchButtonEventArgs eventArgs) : base(SMSubmenuEventArgsType.SwitchButtonModeChanged)
        {
            this.SwitchButtonType = eventArgs.SwitchButtonType;
        }
    }
}
