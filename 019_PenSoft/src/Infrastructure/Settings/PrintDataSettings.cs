using System;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using Sharp.RenbeTix.SHPenExternal.Print;

namespace PenSoft
{
    /// <summary>
    /// The chosen printer, what is printed on each sheet, and the printer's own settings (its
    /// DEVMODE, kept as bytes so they survive a restart).
    /// </summary>
    [Serializable]
    public class PrintDataSettings
    {
        public string PrinterName { get; set; }
        public PositionTypes PrintDatePosition { get; set; }
        public PositionTypes PrintSheetNoPosition { get; set; }

        /// <summary>
        /// The sheet's background colour is printed.
        /// </summary>
        public bool BackgroundColor { get; set; }

        /// <summary>
        /// The DEVMODE the printer's own dialog returned; empty for the driver's defaults.
        /// </summary>
        public byte[] PublicDevmode { get; set; }

        public PrintDataSettings()
        {
            PrinterName = string.Empty;
            PrintDatePosition = PositionTypes.None;
            PrintSheetNoPosition = PositionTypes.None;
            BackgroundColor = true;
            PublicDevmode = new byte[0];
        }

        public PrintDataSettings(PrintDataSettings settings)
        {
            PrinterName = settings.PrinterName;
            PrintDatePosition = settings.PrintDatePosition;
            PrintSheetNoPosition = settings.PrintSheetNoPosition;
            BackgroundColor = settings.BackgroundColor;
            PublicDevmode = settings.PublicDevmode == null ? new byte[0] : (byte[])settings.PublicDevmode.Clone();
        }

        /// <summary>
        /// Keeps size bytes of the DEVMODE at devmode; a zero pointer or size clears it.
        /// </summary>
        public void UpdatePublicDevmode(IntPtr devmode, long size)
        {
            if (devmode == IntPtr.Zero || size <= 0)
            {
                PublicDevmode = new byte[0];
                return;
            }
            PublicDevmode = new byte[size];
            Marshal.Copy(devmode, PublicDevmode, 0, (int)size);
        }

        /// <summary>
        /// Gives the kept DEVMODE to the printer settings (nothing when none is kept).
        /// </summary>
        public void CopySavedPublicDevmode(PrinterSettings printerSettings)
        {
            if (printerSettings == null || PublicDevmode == null || PublicDevmode.Length == 0)
                return;
            IntPtr handle = GlobalAlloc(GMEM_MOVEABLE, (UIntPtr)PublicDevmode.Length);
            if (handle == IntPtr.Zero)
                return;
            try
            {
                IntPtr memory = GlobalLock(handle);
                Marshal.Copy(PublicDevmode, 0, memory, PublicDevmode.Length);
                GlobalUnlock(handle);
                printerSettings.SetHdevmode(handle);
                printerSettings.DefaultPageSettings.SetHdevmode(handle);
            }
            finally
            {
                GlobalFree(handle);
            }
        }

        private const uint GMEM_MOVEABLE = 0x0002;

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalAlloc(uint flags, UIntPtr bytes);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr handle);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr handle);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalFree(IntPtr handle);
    }
}
