using System;

namespace PenSoft
{
    /// <summary>
    /// Index of the pens in dynamic menu
    /// </summary>
    public enum PenIndexList
    {
        /// <summary>
        /// The pen1
        /// </summary>
        Pen1 = 0,
        /// <summary>
        /// The pen2
        /// </summary>
        Pen2 = 1,
        /// <summary>
        /// The pen3
        /// </summary>
        Pen3 = 2
    }
}
