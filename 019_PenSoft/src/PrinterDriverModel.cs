namespace PenSoft
{
    /// <summary>
    /// Framework
    /// </summary>
    public enum PrinterDriverModel
    {
        /// <summary>
        /// The generic
        /// </summary>
        Generic = 0,

        /// <summary>
        /// The sharpcr4driver
        /// </summary>
        SharpCR4Driver = 1,

        /// <summary>
        /// The sharpcr3 5driver
        /// </summary>
        SharpCR3_5Driver = 2,

        /// <summary>
        /// The sharp print system
        /// </summary>
        SharpPrintSystem = 3,

        /// <summary>
        /// The sharpv4driver
        /// </summary>
        SharpV4Driver = 4,
    }
}
