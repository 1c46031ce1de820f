using System.ComponentModel;

namespace PenSoft
{ 
    /// <summary>
    /// Values are fixed because the chosen style is stored as a number.
    /// </summary>
    public enum MenuStyle
    {
        /// <summary>
        /// The classic menu
        /// </summary>
        [Description("Classic Menu")]
        ClassicMenu = 0,

        /// <summary>
        /// The square menu
        /// </summary>
        [Description("Square Menu")]
        SquareMenu = 1,

        /// <summary>
        /// The floating menu
        /// </summary>
        [Description("Floating Menu")]
        FloatingMenu = 2,
    }
}
