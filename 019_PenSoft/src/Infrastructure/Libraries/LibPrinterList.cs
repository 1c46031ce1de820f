using System.Collections.Generic;
using System.Drawing.Printing;

namespace LibPrinterList
{
    /// <summary>
    /// The printers of this computer (the embedded model lists them through here).
    /// </summary>
    public static class LibPrinterList
    {
        /// <summary>
        /// The names of the installed printers.
        /// </summary>
        public static List<string> GetPrinterList()
        {
            var printers = new List<string>();
            foreach (string printer in PrinterSettings.InstalledPrinters)
                printers.Add(printer);
            return printers;
        }

        /// <summary>
        /// The default printer; empty when there is none.
        /// </summary>
        public static string GetSelectedPrinter()
        {
            var settings = new PrinterSettings();
            return settings.IsValid ? settings.PrinterName : string.Empty;
        }
    }
}
