/*
 * Declares a public parameterless constructor for the nested class B.
 */
namespace aldeTec.UnicodeNs
{
    public partial class Unicode {
        public partial class B {
            /// <summary>
            /// The body is empty, so it runs no extra steps.
            /// </summary>
            public B() {
        }
        }
    }
}
