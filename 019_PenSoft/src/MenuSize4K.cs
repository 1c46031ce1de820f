using System.ComponentModel;

namespace PenSoft
{
    /// <summary>
    /// Ui size mode
    /// </summary>
    public enum MenuSize4K
    {
        /// <summary>
        /// The large
        /// </summary>
        [Description("Large")]
        Large = 3,

        /// <summary>
        /// The medium
        /// </summary>
        [Description("Medium")]
        Medium = 2,

        /// <summary>
        /// The small
        /// </summary>
        [Description("Small")]
        Small = 1,

        /// <summary>
        /// The none
        /// </summary>
        [Description("None")]
        None = 0
    }
}
