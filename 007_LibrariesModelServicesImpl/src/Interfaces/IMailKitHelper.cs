/*
 * Mail sending contract whose setup and send steps both return a RETURN_VALUE; sending takes a
 * sender, recipients, subject, body and attachment path.
 */
using System.Collections.Generic;
using Libraries.Models;
using Libraries.UI.Framework;

namespace Libraries.ModelServices.Interfaces
{
    public interface IMailKitHelper
    {
        RETURN_VALUE SendMessage(MailMember sender, List<MailMember> memberList, string subject, string body, string attachmentPath);

        RETURN_VALUE SetupSMTPClient(MailSettings mailSettings);

        void DeleteCredentialMailServer();

        void Close();
    }
}
