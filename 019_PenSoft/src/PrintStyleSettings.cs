/*
 * Print styles: single, horizontal duplex or vertical duplex, numbered 0–2.
 */
namespace PenSoft
{
    /// <summary>
    /// Framework
    /// </summary>
    public enum PrintStyleSettings
    {
        Single,
        HorizontalDuplex,
        VerticalDuplex
    }
}
