/*
 * Carries one external application's name, path, parameter string and list index to subscribers,
 * tagged through the base constructor with the ExternalApplication submenu event type.
 */
using System.Drawing;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// Carries the attributes of an external application entry
    /// </summary>
    public class ExternalEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        public string ExternalAppName { get; set; }

        public string ExternalAppPath { get; set; }

        public string ExternalAppParameter { get; set; }

        /// <summary>
        /// Index of the entry the dialog was opened with; a negative or unknown index left the
        /// dialog fields empty.
        /// </summary>
        public int SelectedAppIndex { get; set; }

        public ExternalEventArgs()
            : base(SMSubmenuEventArgsType.ExternalApplication)
        {
        }

        public ExternalEventArgs(string _externalAppName, string _externalAppPath, Icon _externalAppIcon, string _externalAppParameter)
            : base(SMSubmenuEventArgsType.ExternalApplication)
        {
            ExternalAppName = _externalAppName;
            ExternalAppPath = _externalAppPath;
            ExternalAppParameter = _externalAppParameter;
        }
    }
}
