using System.Collections.Generic;

using aldeTec.UnicodeNs;

namespace aldeTec.UnicodeNs
{
  public partial class Unicode
  {
    /// <summary>
    /// Indexes this list by the character we know it by, and gives the Unicode name as it appears in the Uni[cs] file
    /// </summary>
    static Dictionary<char, string> _charNames;

    /// <summary>
    /// Throws KeyNotFoundException when c has no entry in the table; there is no fallback name.
    /// </summary>
    public static string NameOf(char c)
    {
      return _charNames[c];
    }
  }
}
