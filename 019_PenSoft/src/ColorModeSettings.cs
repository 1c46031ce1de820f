namespace PenSoft
{
    /// <summary>
    /// Framework
    /// </summary>
    public enum ColorModeSettings
    {
        /// <summary>
        /// Color or monochrome output.
        /// </summary>
        Color,
        BlackAndWhite
    }
}
