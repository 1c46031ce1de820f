/*
 * Holds one external program's display name, path and command-line parameters, and the copy
 * constructor makes a separate object holding the same three strings.
 */
using System;

namespace PenSoft
{
    /// <summary>
    /// One program the external-application menu starts.
    /// </summary>
    [Serializable]
    public class ExternalApplicationSettings
    {
        public string Name { get; set; }
        public string ApplicationPath { get; set; }
        public string Parameters { get; set; }

        public ExternalApplicationSettings()
        {
            // Each field starts as an empty string rather than null.
            Name = string.Empty;
            ApplicationPath = string.Empty;
            Parameters = string.Empty;
        }

        public ExternalApplicationSettings(ExternalApplicationSettings settings)
        {
            Name = settings.Name;
            ApplicationPath = settings.ApplicationPath;
            Parameters = settings.Parameters;
        }
    }
}
