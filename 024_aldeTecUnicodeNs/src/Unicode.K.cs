/*
 * Defines class K nested in Unicode, with a public constructor that does nothing.
 */
using System; //Exception
using System.Text; //StringBuilder
using System.Collections.Generic; //List<>,Dictionary<>
 
namespace aldeTec.UnicodeNs
{
    public partial class Unicode
    {
		public partial class K {
			public K(){
			}
		}
	}
}
