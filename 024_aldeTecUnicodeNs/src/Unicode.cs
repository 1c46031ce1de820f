using System.Collections.Generic;
using System.Xml.Serialization;
namespace aldeTec.UnicodeNs
{
    public partial class Unicode {
        /// <summary>
        /// Static, so one table is shared by all instances and threads.
        /// </summary>
        private static Dictionary<char, string> _charNames;
    }
}
