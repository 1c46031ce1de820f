namespace PenSoft
{
    using System.Runtime.InteropServices;

    // Structure for additional device driver maintenance
    [StructLayout(LayoutKind.Sequential)]
    internal struct _DEVDMODE
    {
        /// <summary>
        /// Sequential layout means field order and width set the native byte layout; reordering,
        /// retyping or inserting a field shifts every later offset seen by native code.
        /// </summary>
        public int dwFieldVDM;           /* Valid member field of _DEVDMODE */
        public byte byPunchmodule;        /* Punch module installation flag */
        public byte byReserved;
        public int dwInputTray;          /* Input tray type */
        public int dwOutputTray;         /* Output tray type */
        public short nInstalledRAM;        /* Installed memory size */
        public short nSTSPSource;          /* Deduction list paper source */
        public short nSTSPSize;            /* Deduction list paper size */
        public short nSTSPType;            /* Deduction list paper type */
        public int dwReserved1;          /* Reserved For future expansion */
        public int dwReserved2;          /* Reserved For future expansion */
    }
}
