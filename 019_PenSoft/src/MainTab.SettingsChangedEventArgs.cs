using System;

namespace PenSoft
{
    /// <summary>
    /// What MainTab.OnSettingsChanged reports when the tab closes: the saved settings, or, with
    /// IsCancel, the unchanged defaults.
    /// </summary>
    public class SettingsChangedEventArgs : EventArgs
    {
        public SettingsManager UpdatedSettings { get; set; }

        public bool IsCancel { get; set; }
    }
}
