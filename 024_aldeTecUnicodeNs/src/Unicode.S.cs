/*
 * Declares nested class S inside Unicode with an empty public constructor; both are partial, so
 * other declarations may add members.
 */
namespace aldeTec.UnicodeNs
{
	public partial class Unicode
	{
		public partial class S
		{
			/// <summary>
			/// Empty body, so construction runs only field initializers, if any.
			/// </summary>
			public S()
			{
			}
		}
	}
}
