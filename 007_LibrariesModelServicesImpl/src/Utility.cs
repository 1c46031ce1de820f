/*
 * Splits a comma-separated message into a MailMember from its first four fields, trimming all but
 * the first; extra fields are ignored and fewer than four give null.
 */
using Libraries.Models;
using Libraries.ModelServices.Interfaces;
using System.Linq;
namespace Libraries.ModelServices.Impl
{
    public class Utility : IUtility
    {
        public MailMember GetMailMember(string msg)
        {
            string[] parts = msg.Split(',');
            if (parts.Count() >= 4)
                return new MailMember(parts[0], parts[1].Trim(), parts[2].Trim(), parts[3].Trim(), false,false);
            else
                return null;
        }
    }
}
