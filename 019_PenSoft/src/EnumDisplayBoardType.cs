using System.ComponentModel;

namespace PenSoft
{ 
    /// <summary>
    /// What to show at startup; values are fixed so stored settings stay stable.
    /// </summary>
    public enum EnumDisplayBoardType
    {
        /// <summary>
        /// The show select dialog
        /// </summary>
        [Description("Show select dialog")]
        ShowSelectDialog = 0,

        /// <summary>
        /// The display when last closed
        /// </summary>
        [Description("Display when last closed")]
        DisplayWhenLastClosed = 1,
    }
}
