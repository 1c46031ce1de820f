using System.Text.RegularExpressions;

namespace PenSoft
{
    /// <summary>
    /// The two serial-number forms App.CheckSerialPattern accepts, apart from App so that the
    /// check loads without WPF.
    /// </summary>
    internal static class SerialNumberPattern
    {
        internal static bool IsMatch(string SerialFileContents)
        {
            // The first form has 8 characters: a digit, a digit or letter, five digits, and a last
            // digit or x/y. IgnoreCase also accepts capitals, for example "1A23456X".
            if (Regex.IsMatch(SerialFileContents, "^([0-9]([0-9]|[a-z])[0-9]{5}([0-9]|[x]|[y])$)", RegexOptions.IgnoreCase))
            {
                return true;
            }
            // The second form has 9 characters: a digit, a month 01 to 12, a digit 3 to 9, and a
            // five-digit number of 11112 or more. For example, "012311112" matches and "012311111"
            // does not.
            if (Regex.IsMatch(SerialFileContents, "^([0-9](0[1-9]|1[0-2])([3-9])(1111[2-9]|111[2-9][0-9]|11[2-9][0-9]{2}|1[2-9][0-9]{3}|[2-9][0-9]{4})$)", RegexOptions.IgnoreCase))
            {
                return true;
            }
            return false;
        }
    }
}

