/*
 * Declares how callers read, replace and update the mail server settings.
 */
using Libraries.Models;

namespace Libraries.ModelServices.Interfaces
{
    public interface IMailSettingsService
    {
        MailSettings GetMailSettings();

        void SetMailSettings(MailSettings mailSettings);

        void UpdateSettings(string text);
    }
}
