using System;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace PenSoft
{
    /// <summary>
    /// Contains utility for the printing process
    /// </summary>
    internal static class PrintingUtilities
    {
        /// <summary>
        /// Set true if the current driver is a Sharp driver
        /// </summary>
        internal static bool IsSharpPrinter { get; private set; } = false;
        /// <summary>
        /// Set true if the current driver is a Mitchigan driver
        /// </summary>
        internal static bool IsMitchigan2Printer { get; private set; } = false;

        /// <summary>
        /// Driver model of the selected printer
        /// </summary>
        internal static PrinterDriverModel DriverModel { get; private set; } = PrinterDriverModel.Generic;

        /// <summary>
        /// Landscape mode of the current printer
        /// </summary>
        internal static bool IsLandscape { get; private set; } = false;

        /// <summary>
        /// Printer driver name of the current selected printer
        /// </summary>
        internal static string PrinterDriverName { get; private set; } = string.Empty;

        /// <summary>
        /// Read and update printer details to the static properties.
        /// </summary>
        /// <param name="selectedPrinter">Name of the selected printer</param>
        internal static void GetPrinterDetails(string selectedPrinter)
        {
            IntPtr h = IntPtr.Zero;
            uint cbNeeded;

            // Get default printer (if no printer is specified)
            if (string.IsNullOrEmpty(selectedPrinter))
            {
                // With no name given, the system default printer is used when PrinterSettings
                // reports it valid. Otherwise the method returns and leaves the static values
                // unchanged.
                using (PrintDocument pd = new PrintDocument())
                {
                    if (pd.PrinterSettings.IsValid)
                    {
                        selectedPrinter = pd.PrinterSettings.PrinterName;
                    }
                }
            }

            if (string.IsNullOrEmpty(selectedPrinter))
            {
                     return;
            }

            // The handle from OpenPrinter is closed at the end of this method.
            if (!pInvoke.OpenPrinter(selectedPrinter, out h, IntPtr.Zero))
            {
                return;
            }

            // The first call passes a null buffer only to learn the required size in cbNeeded. The
            // second call then fills a buffer of exactly that size.
            pInvoke.GetPrinterDriver(h, null, 1, IntPtr.Zero, 0, out cbNeeded);

            if (cbNeeded > 0)
            {
                // The unmanaged buffer must stay alive until PtrToStructure has copied out of it.
                // The string fields point into this buffer.
                IntPtr buff = Marshal.AllocHGlobal((int)cbNeeded);

                // A zero return means failure, and the flags and driver name then keep their
                // values from the previous printer.
                if (pInvoke.GetPrinterDriver(h, null, 1, buff, cbNeeded, out cbNeeded) != 0)
                {
                    DRIVER_INFO_1 DriverInfo = default(DRIVER_INFO_1);
                    DriverInfo = (DRIVER_INFO_1)Marshal.PtrToStructure(buff, typeof(DRIVER_INFO_1));

                    // We need the user friendly printer name instead of the inf name
                    PrinterDriverName = DriverInfo.pName;

                    // We need to know if the current printer driver is a
                    // sharp driver or not to display correct duplex mode on Duplex
                    // Selector Control popup.
                    if (DriverInfo.pName.ToLowerInvariant().StartsWith("sharp"))
                    {
                        IsSharpPrinter = true;
                        // We need to know if the current printer driver is a
                        // Mitchigan driver or not to display correct duplex mode on Duplex
                        // Selector Control popup.
                        if (DriverInfo.pName.ToLowerInvariant().EndsWith("_fs2"))
                        {
                            IsMitchigan2Printer = true;
                        }
                        else
                        {
                            IsMitchigan2Printer = false;
                        }
                    }
                    else
                    {
                        IsSharpPrinter = false;
                        IsMitchigan2Printer = false;
                    }
                }
            }
            pInvoke.ClosePrinter(h);
        }

        /// <summary>
        /// Activates sharp MFP
        /// </summary>
        /// <param name="selectedPrinter">The selected printer</param>
        internal static void AwakeSharpMFP(string selectedPrinter)
        {
            // The helper runs only for a printer flagged by GetPrinterDetails, which must run
            // first, and only when awake.exe is in the application directory. The printer name
            // is quoted so that names with spaces arrive as one argument.
            if (IsSharpPrinter && File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "awake.exe")))
            {
                try
                {
                    Process proc = new Process();
                    proc.StartInfo = new ProcessStartInfo();
                    proc.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "awake.exe");
                    proc.StartInfo.Arguments = "\"" + selectedPrinter + "\"";
                    proc.Start();
                }
                catch (Exception e)
                {

                }
            }
        }

        /// <summary>
        /// Get Duplex print mode from the given printer.
        /// </summary>
        /// <param name="printerSettings">Printer settings of the selected printer for Printing</param>
        /// <returns>current Duplex Mode</returns>
        internal static Duplex GetDuplexModeFromPrinter(PrinterSettings printerSettings)
        {
            // IsLandscape is updated for every printer, before the early return for other drivers,
            // which report the framework's own Duplex value.
            IsLandscape = printerSettings.DefaultPageSettings.Landscape;
            if (!IsSharpPrinter)
            {
                return printerSettings.Duplex;
            }

            Duplex mode = Duplex.Simplex;

            // Find driver type
            IntPtr hDevMode = printerSettings.GetHdevmode();
            if (hDevMode != IntPtr.Zero)
            {
                IntPtr pDevMode = pInvoke.GlobalLock(hDevMode);
                if (pDevMode != IntPtr.Zero)
                {
                    DEVMODE devMode = (DEVMODE)Marshal.PtrToStructure(pDevMode, typeof(DEVMODE));
                    // dmDriverExtra selects which private layout follows the public DEVMODE.
                    // Values other than those tested keep Simplex and leave DriverModel as it was.
                    if (devMode.dmDriverExtra == 4264)
                    {
                        DriverModel = PrinterDriverModel.SharpV4Driver;
                        switch (devMode.dmDuplex)
                        {
                            case Constants.DMDUP_SIMPLEX:
                                mode = Duplex.Simplex;
                                break;
                            case Constants.DMDUP_VERTICAL:
                                // This mapping swaps the vertical and horizontal driver constants
                                // onto the Duplex values. The other layouts depend on it being
                                // consistent with them.
                                mode = Duplex.Horizontal;
                                break;
                            case Constants.DMDUP_HORIZONTAL:
                                mode = Duplex.Vertical;
                                break;
                        }
                    }

                    if (devMode.dmDriverExtra == 4872)
                    {
                        DriverModel = PrinterDriverModel.SharpCR4Driver;
                        // The private data starts dmSize bytes after the DEVMODE, and the extended
                        // block is found at dwExtOffset within it.
                        SCDM scdm = (SCDM)Marshal.PtrToStructure(pDevMode + devMode.dmSize, typeof(SCDM));
                        _EXTDMODE extdmode = (_EXTDMODE)Marshal.PtrToStructure(pDevMode + devMode.dmSize + scdm.dwExtOffset,
                                    typeof(_EXTDMODE));
                        switch (extdmode.dmDuplexSave)
                        {
                            case Constants.DMDUP_SIMPLEX:
                                mode = Duplex.Simplex;
                                break;
                            case Constants.DMDUP_VERTICAL:
                                mode = Duplex.Horizontal;
                                break;
                            case Constants.DMDUP_HORIZONTAL:
                                mode = Duplex.Vertical;
                                break;
                        }
                    }

                    if (devMode.dmDriverExtra == 520)
                    {
                        DriverModel = PrinterDriverModel.SharpCR3_5Driver;

                        // We need the user friendly printer name instead of the inf name
                        if (PrinterDriverName.ToLowerInvariant().Equals("sharp print system"))
                        {
                            DriverModel = PrinterDriverModel.SharpPrintSystem;
                        }

                        SCDM scdm = (SCDM)Marshal.PtrToStructure(pDevMode + devMode.dmSize, typeof(SCDM));
                        _EXTDMODE extdmode = (_EXTDMODE)Marshal.PtrToStructure(pDevMode + devMode.dmSize + scdm.dwExtOffset,
                                    typeof(_EXTDMODE));
                        switch (extdmode.dmDuplexSave)
                        {
                            case Constants.DMDUP_SIMPLEX:
                                mode = Duplex.Simplex;
                                break;
                            case Constants.DMDUP_VERTICAL:
                                {
                                    // In this layout the reported duplex is also turned by the
                                    // orientation. At LandscapeAngle 0 the vertical constant maps
                                    // to Vertical; otherwise it maps to Horizontal, and the same
                                    // holds in reverse for the horizontal constant.
                                    if (printerSettings.LandscapeAngle == 0)
                                    {
                                        mode = Duplex.Vertical;
                                    }
                                    else
                                    {
                                        mode = Duplex.Horizontal;
                                    }
                                    break;
                                }
                            case Constants.DMDUP_HORIZONTAL:
                                {
                                    if (printerSettings.LandscapeAngle == 0)
                                    {
                                        mode = Duplex.Horizontal;
                                    }
                                    else
                                    {
                                        mode = Duplex.Vertical;
                                    }
                                    break;
                                }
                        }
                    }
                    // The unlock pairs with the successful GlobalLock. The free runs even when the
                    // lock failed.
                    pInvoke.GlobalUnlock(hDevMode);
                }
                pInvoke.GlobalFree(hDevMode);
            } 

            return mode;
        }

    }
}
