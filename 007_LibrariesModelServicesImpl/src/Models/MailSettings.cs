/*
 * Keeps the server settings of the SMTP and Gmail routes side by side so a view can bind to one
 * set of route-neutral properties. MailProtocol decides which backing properties ServerName,
 * PortNumber, MailServerTimeOut and MailServerSecureConnection read and write. Setting
 * MailProtocol also resets Authentication and raises change notices for all of them through
 * BaseEntity.Notify, so bound controls refresh. The plain Smtp* and Gmail* properties raise no
 * notices.
 */
using Libraries.UI.Framework;

namespace Libraries.Models
{
    /// <summary>
    /// Mail server settings for both routes (SMTP and Gmail). ServerName, PortNumber,
    /// MailServerTimeOut and MailServerSecureConnection are the fields of the active route.
    /// </summary>
    public class MailSettings : BaseEntity
    {
        /// <summary>
        /// Backing field of MailProtocol. Until MailProtocol is set, the enum's default value
        /// decides the route of a new object.
        /// </summary>
        private Utilities.eMAILSERVER mailProtocol;
        /// <summary>
        /// Backing field of Authentication, written by both MailProtocol's setter and
        /// Authentication's own setter, so it can differ from the route.
        /// </summary>
        private bool authentication;

        /// <summary>
        /// Seeds the ports and timeouts of both routes as strings. SmtpServerName, the credentials,
        /// SecureConnection and the protocol stay at their defaults (null, false, default enum
        /// value).
        /// </summary>
        public MailSettings()
        {
            SmtpPortNumber = "25";
            TimeOut = "30";
            GmailServerName = "smtp.gmail.com";
            GmailPortNumber = "465";
            GmailsecureConnection = true;
            GmailTimeOut = "60";
        }

        /// <summary>
        /// Copies every value field by field. The protocol and Authentication go straight into the
        /// backing fields, so the copy raises no notices and keeps an Authentication that may
        /// differ from its protocol. A null argument throws NullReferenceException.
        /// </summary>
        public MailSettings(MailSettings mailSettings)
        {
            mailProtocol = mailSettings.MailProtocol;
            authentication = mailSettings.Authentication;
            SmtpServerName = mailSettings.SmtpServerName;
            SmtpPortNumber = mailSettings.SmtpPortNumber;
            SecureConnection = mailSettings.SecureConnection;
            TimeOut = mailSettings.TimeOut;
            GmailServerName = mailSettings.GmailServerName;
            GmailPortNumber = mailSettings.GmailPortNumber;
            GmailsecureConnection = mailSettings.GmailsecureConnection;
            GmailTimeOut = mailSettings.GmailTimeOut;
            EmailAddress = mailSettings.EmailAddress;
            UserID = mailSettings.UserID;
            Password = mailSettings.Password;
            SigninStatus = mailSettings.SigninStatus;
        }

        public Utilities.eMAILSERVER MailProtocol
        {
            get { return mailProtocol; }
            set
            {
                mailProtocol = value;
                // Choosing a route resets Authentication, true for GOOGLE and false for any other,
                // overwriting whatever was set before.
                authentication = value == Utilities.eMAILSERVER.GOOGLE;
                // The route-neutral properties now read other backing values, so each is announced
                // although only the protocol was assigned.
                Notify(nameof(MailProtocol));
                Notify(nameof(ServerName));
                Notify(nameof(PortNumber));
                Notify(nameof(MailServerTimeOut));
                Notify(nameof(MailServerSecureConnection));
                Notify(nameof(Authentication));
            }
        }

        public string SmtpServerName { get; set; }

        public string SmtpPortNumber { get; set; }

        public bool SecureConnection { get; set; }

        /// <summary>
        /// Seconds.
        /// </summary>
        public string TimeOut { get; set; }

        public string GmailServerName { get; set; }

        public string GmailPortNumber { get; set; }

        public bool GmailsecureConnection { get; set; }

        /// <summary>
        /// Seconds to wait for the Google sign-in.
        /// </summary>
        public string GmailTimeOut { get; set; }

        public string EmailAddress { get; set; }

        public string UserID { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Stay signed in to Gmail after sending.
        /// </summary>
        public bool SigninStatus { get; set; }

        /// <summary>
        /// True when the route signs in with OAuth2 (Gmail).
        /// </summary>
        public bool Authentication
        {
            get { return authentication; }
            // Setting this leaves MailProtocol unchanged, so the two can disagree until
            // MailProtocol is set again.
            set
            {
                authentication = value;
                Notify(nameof(Authentication));
            }
        }

        /// <summary>
        /// Every route-neutral property below depends on this; any value other than GOOGLE falls to
        /// the SMTP values.
        /// </summary>
        private bool IsGmail
        {
            get { return mailProtocol == Utilities.eMAILSERVER.GOOGLE; }
        }

        public string ServerName
        {
            get { return IsGmail ? GmailServerName : SmtpServerName; }
            set
            {
                // Example: with MailProtocol GOOGLE, setting ServerName to "x" changes
                // GmailServerName and leaves SmtpServerName, which is read again after switching
                // to another route.
                if (IsGmail) GmailServerName = value; else SmtpServerName = value;
                Notify(nameof(ServerName));
            }
        }

        public string PortNumber
        {
            // A new object reads 465 here on the Gmail route and 25 on any other.
            get { return IsGmail ? GmailPortNumber : SmtpPortNumber; }
            set
            {
                if (IsGmail) GmailPortNumber = value; else SmtpPortNumber = value;
                Notify(nameof(PortNumber));
            }
        }

        public string MailServerTimeOut
        {
            // Both timeouts are strings; nothing here parses or checks them.
            get { return IsGmail ? GmailTimeOut : TimeOut; }
            set
            {
                if (IsGmail) GmailTimeOut = value; else TimeOut = value;
                Notify(nameof(MailServerTimeOut));
            }
        }

        public bool MailServerSecureConnection
        {
            // On a new object this is true for Gmail and false for SMTP, as only
            // GmailsecureConnection is seeded.
            get { return IsGmail ? GmailsecureConnection : SecureConnection; }
            set
            {
                if (IsGmail) GmailsecureConnection = value; else SecureConnection = value;
                Notify(nameof(MailServerSecureConnection));
            }
        }
    }
}
