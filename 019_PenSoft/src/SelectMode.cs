using System.ComponentModel;

namespace PenSoft
{
    public enum SelectMode
    {
        /// <summary>
        /// Explicit values let modes be stored or compared as integers; keep them fixed when adding
        /// entries.
        /// </summary>
        PointSelect = 0,
        RectSelect = 1,
        LassoSelect = 2,
        /// <summary>
        /// No selection kind stored yet; start-up then takes the rectangle selection.
        /// </summary>
        None = -1
    }
    public enum UseActivePen
    {
        /// <summary>
        /// Description text is the label shown for each option; the numbers are the stored values.
        /// </summary>
        [Description("Touch Pen Only")]
        UseTouchPen = 0,
        [Description("Touch Pen B Only")]
        UseActivePenB = 1,
        [Description("Touch Pen A Only")]
        UseActivePenA = 2,
        [Description("Finger or Other Pen")]
        DonotUseActivePen = 3
    }
}
