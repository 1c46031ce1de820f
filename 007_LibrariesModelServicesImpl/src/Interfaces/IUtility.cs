/*
 * Declares one call that turns a message string into a MailMember.
 */
using Libraries.Models;

namespace Libraries.ModelServices.Interfaces
{
    public interface IUtility
    {
        MailMember GetMailMember(string msg);
    }
}
