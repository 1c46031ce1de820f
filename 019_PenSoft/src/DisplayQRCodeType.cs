using System;
using System.ComponentModel;

namespace PenSoft
{ 
    /// <summary>
    /// Explicit values are kept so that serialized settings read back as the same option.
    /// </summary>
    [Serializable]
    public enum DisplayQRCodeType
    {
        /// <summary>
        /// The nothing
        /// </summary>
        [Description("Nothing")]
        Nothing = 0,

        /// <summary>
        /// The link limit
        /// </summary>
        [Description("Link Limit")]
        Link_Limit = 1,

        /// <summary>
        /// The link no limit
        /// </summary>
        [Description("Link No Limit")]
        Link_No_Limit = 2,

    }
}
