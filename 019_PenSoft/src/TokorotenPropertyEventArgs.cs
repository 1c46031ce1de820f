/*
 * Event data that records which Tokoroten event type was selected and which user-control type
 * raised it. Both values start as None, and the constructor sets only the event type, so
 * EventGenerated stays None until the sender assigns it.
 */
using System;
using System.Windows.Controls;

namespace PenSoft
{
    public class TokorotenPropertyEventArgs : System.EventArgs
    {
        private TokorotenEventType selectedEventType = TokorotenEventType.None;
        private TokorotenUserControlType eventGenerated = TokorotenUserControlType.None;

        internal TokorotenEventType SelectedEventType
        {
            get { return selectedEventType; }
            // The inequality check only skips writing a value that is already stored, so assigning
            // the same value changes nothing.
            set
            {
                if (value != selectedEventType)
                    selectedEventType = value;
            }
        }

        internal TokorotenUserControlType EventGenerated
        {
            get { return eventGenerated; }
            set
            {
                if (value != eventGenerated)
                    eventGenerated = value;
            }
        }

        internal TokorotenPropertyEventArgs(TokorotenEventType eventType)
            : base()
        {
            SelectedEventType = eventType;
        }
    }
}
