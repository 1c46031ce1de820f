using System;

namespace PenSoft
{
    /// <summary>
    /// Raised by the settings panel when it closes: the settings it leaves in force, and whether
    /// it was cancelled (the settings are then the ones in force before it opened).
    /// </summary>
    public class SettingsChangedEventArgs : EventArgs
    {
        public SettingsManager UpdatedSettings { get; set; }
        public bool IsCancel { get; set; }
    }
}
