/*
 * Declares the nested partial class A inside Unicode and aliases CAItem as a uint-to-int key-value
 * pair.
 */
using System.Collections.Generic;
using System.Xml.Schema;
using CAItem = System.Collections.Generic.KeyValuePair<uint, int>;

namespace aldeTec.UnicodeNs
{
    public partial class Unicode
    {
        public partial class A
        {
            /// <summary>
            /// Runs no setup code of its own.
            /// </summary>
            public A()
            {
            }
        }
    }
}
