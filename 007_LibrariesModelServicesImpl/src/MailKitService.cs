/*
 * Sends mail through one of two back ends: a MailKit SMTP client or the Gmail API with OAuth.
 * SetupSMTPClient must run first. It records the chosen back end in eMAILSERVER and creates either
 * smtpClient or gmailService, and SendMessage builds a MIME message and dispatches it by that
 * field. InitializeOAuth keeps the Google token in the credential folder,
 * DeleteCredentialMailServer removes that folder, and Close disconnects the SMTP client. Most
 * failures come back as RETURN_VALUE codes, but some exceptions still reach the caller.
 */
using MailKit.Net.Smtp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using MailKit;
using MailKit.Security;
using MimeKit;
using System.Text;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1;
using Google.Apis.Util.Store;
using Libraries.Models;

using Libraries.ModelServices.Interfaces;
using Libraries.UI.Framework;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Libraries.ModelServices.Impl
{
    public class MailKitService : IMailKitHelper
    {
        #region Fields

        private SmtpClient smtpClient;        
        private UserCredential credential;
        private GmailService gmailService;       
        /// <summary>
        /// Stays GOOGLE until SetupSMTPClient picks a protocol.
        /// </summary>
        private Utilities.eMAILSERVER eMAILSERVER = Utilities.eMAILSERVER.GOOGLE;
        /// <summary>
        /// Asks only for permission to send mail, not to read it.
        /// </summary>
        static string[] Scopes = { GmailService.Scope.GmailSend };
        static string ApplicationName = "Gmail API";
        #endregion

        #region Constructors
        public MailKitService()
        {
        }
        #endregion

        #region Public Methods

        public RETURN_VALUE SendMessage(MailMember sender, List<MailMember> memberList, string subject, string body, string attachmentPath)
        {
            RETURN_VALUE returnValue = RETURN_VALUE.SUCCESS;
            // With neither back end set up, nothing is sent and SUCCESS is still returned.
            if (smtpClient != null || gmailService != null)
            {
                // Disposing the message at the end of this block, also when sending throws,
                // closes the attachment file.
                using MimeMessage message = new MimeMessage();
                // Display names are the first and last name joined by a space.
                message.From.Add(new MailboxAddress(string.Format("{0} {1}", sender.FirstName,
                    sender.LastName), sender.EmailAddress));
                foreach (var member in memberList)
                {
                    message.To.Add(new MailboxAddress(member.FirstName + " " + member.LastName, member.EmailAddress));
                }
                message.Subject = subject;                
                // With an attachment the body becomes multipart/mixed: the text part first, then
                // the file, always labeled application/pdf, Base64-encoded and named after the
                // file.
                if (!string.IsNullOrEmpty(attachmentPath))
                {
                    var text = new TextPart("plain") { Text = body };
                    MimePart attachment = new MimePart("application", "pdf")
                    {
                        Content = new MimeContent(File.OpenRead(attachmentPath), ContentEncoding.Default),
                        ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
                        ContentTransferEncoding = ContentEncoding.Base64,
                        FileName = Path.GetFileName(attachmentPath)
                    };
                    Multipart multipart = new Multipart("mixed");
                    multipart.Add(text);
                    multipart.Add(attachment);
                    message.Body = multipart;
                }
                else
                {
                    message.Body = new TextPart("plain") { Text = body };
                }               
                switch (eMAILSERVER)
                {
                    case Utilities.eMAILSERVER.SMTP:                       
                        smtpClient.Send(message);
                        break;
                    case Utilities.eMAILSERVER.GOOGLE:
                        // The whole MIME message is serialized to text, because the Gmail API
                        // takes it as one base64url string in the Raw field.
                        var mimeRaw = string.Empty;
                        Google.Apis.Gmail.v1.Data.Message raw = new Google.Apis.Gmail.v1.Data.Message();
                        using (var stream = new MemoryStream())
                        {                            
                           message.WriteTo(stream);                            
                            stream.Position = 0;
                            using (var streamReader = new StreamReader(stream))
                            {
                                mimeRaw = streamReader.ReadToEnd();
                            }
                        }                        
                        raw.Raw = Base64UrlEncode(mimeRaw);                       
                        // "me" names the user the OAuth credential belongs to; an error from this
                        // send is thrown to the caller rather than turned into a code.
                        gmailService.Users.Messages.Send(raw, "me").Execute();
                        break;
                }                
            }
            return returnValue;
        }
        private string Base64UrlEncode(string input)
        {
            // Gmail wants base64url without padding: the single byte of "a" encodes to "YQ==",
            // which becomes "YQ", and any '+' or '/' turns into '-' or '_'.
            var inputBytes = Encoding.UTF8.GetBytes(input);
            // Special "url-safe" base64 encode.
            return Convert.ToBase64String(inputBytes)
              .Replace('+', '-')
              .Replace('/', '_')
              .Replace("=", "");
        }

        /// <summary>
        /// This method initializes the SMTP client object
        /// </summary>  
        public RETURN_VALUE SetupSMTPClient(MailSettings mailSettings)
        {
            RETURN_VALUE returnValue = RETURN_VALUE.SUCCESS;
            // Only smtpClient is checked. Once an SMTP client is connected, further calls change
            // nothing and return SUCCESS. While none is, setup runs again on every call.
            if (smtpClient == null || !smtpClient.IsConnected)
            {
                if (mailSettings.MailProtocol == Utilities.eMAILSERVER.SMTP)
                {
                    eMAILSERVER = Utilities.eMAILSERVER.SMTP;
                    smtpClient = new SmtpClient();
                    // A TimeOut that is not a number throws out of the method, since it is
                    // converted outside any try.
                    int timeOut = Convert.ToInt32(mailSettings.TimeOut);
                    if (timeOut > 0)
                    {
                        // For example, 30 becomes 30000 ms; zero or less keeps MailKit's default.
                        smtpClient.Timeout = timeOut * 1000; //TimeOut is entered in seconds.
                    }
                    // Accepts the server certificate only when validation reports no errors.
                    smtpClient.ServerCertificateValidationCallback = (s, c, h, e) => e == SslPolicyErrors.None;
                    if (mailSettings.SecureConnection)
                    {
                        // Secure connections are limited to TLS 1.1 and 1.2.
                        smtpClient.SslProtocols = SslProtocols.Tls11 | SslProtocols.Tls12;
                    }
                    try
                    {
                        int port = Convert.ToInt32(mailSettings.SmtpPortNumber);
                        SecureSocketOptions socketOptions;
                        // Port 465 uses TLS from the start. Other ports start plain and upgrade
                        // with STARTTLS, which is required when SecureConnection is set and used
                        // only if offered otherwise.
                        if (port == 465)
                        {
                            socketOptions = SecureSocketOptions.SslOnConnect;
                        }
                        else
                        {
                            socketOptions = mailSettings.SecureConnection ? SecureSocketOptions.StartTls : SecureSocketOptions.StartTlsWhenAvailable;
                        }
                        // If the first connect fails, the second try uses the same options for
                        // secure connections and lets MailKit choose (Auto) for the others.
                        SecureSocketOptions retryOptions = mailSettings.SecureConnection ? socketOptions : SecureSocketOptions.Auto;
                        try
                        {
                            smtpClient.Connect(mailSettings.SmtpServerName, port, socketOptions);
                        }
                        catch (MailKit.Net.Smtp.SmtpCommandException)
                        {                            
                            smtpClient.Connect(mailSettings.SmtpServerName, port, retryOptions);
                        }
                        catch (MailKit.Net.Smtp.SmtpProtocolException)
                        {                            
                            smtpClient.Connect(mailSettings.SmtpServerName, port, retryOptions);
                        }
                        catch (Exception)
                        {    
                            // Any exception from the first attempt gets exactly one retry; the
                            // three catches act alike.
                            smtpClient.Connect(mailSettings.SmtpServerName, port, retryOptions);
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure here, including a port that is not a number or a failed
                        // retry, is reported as a timeout.
                        returnValue = RETURN_VALUE.CONNECTION_TIMEOUT;
                        return returnValue;
                    }
                    // Without a user ID the connection stays unauthenticated; authentication is
                    // also skipped when the server advertises none.
                    if (!string.IsNullOrEmpty(mailSettings.UserID))
                    {
                        try
                        {
                            if (smtpClient.Capabilities.HasFlag(SmtpCapabilities.Authentication))
                            {
                                smtpClient.AuthenticationMechanisms.Remove("XOAUTH2"); // Remove oAuth as it's not suitable for local client usage
                                smtpClient.Authenticate(mailSettings.UserID, mailSettings.Password);                           
                            }
                        }
                        catch (MailKit.Security.AuthenticationException)
                        {
                            // Each failure disconnects but keeps smtpClient, so the next call
                            // finds it disconnected and sets up again; other exception types
                            // propagate.
                            smtpClient.Disconnect(true);
                            returnValue = RETURN_VALUE.AUTHENTICATION_FAIL;
                            return returnValue;
                        }
                        catch (MailKit.Net.Smtp.SmtpCommandException)
                        {
                            smtpClient.Disconnect(true);
                            returnValue = RETURN_VALUE.COMMAND_ERROR;
                            return returnValue;
                        }
                        catch (MailKit.Net.Smtp.SmtpProtocolException)
                        {
                            smtpClient.Disconnect(true);
                            returnValue = RETURN_VALUE.PROTOCOL_ERROR;
                            return returnValue;
                        }
                    }
                }
                else if (Utilities.eMAILSERVER.GOOGLE == mailSettings.MailProtocol)
                {
                    eMAILSERVER = Utilities.eMAILSERVER.GOOGLE;
                    // Blocks until authorization finishes or times out; GmailTimeOut is in seconds
                    // and must fit in a short.
                    returnValue = InitializeOAuth(Convert.ToInt16(mailSettings.GmailTimeOut)).Result; 
                }
            }            
            // A protocol that is neither SMTP nor GOOGLE changes nothing and returns SUCCESS.
            return returnValue;
        }

        private async Task<RETURN_VALUE> InitializeOAuth(int cancellationTimeout)
        {
            RETURN_VALUE returnValue = RETURN_VALUE.SUCCESS;
            try
            {
                // The client secrets come from client_secret.json in the working directory; a
                // missing file ends in the catch as GMAIL_INITIALIZATION_FAIL.
                using (var stream = new FileStream("client_secret.json", FileMode.Open, FileAccess.Read))
                {
                    using (CancellationTokenSource source = new CancellationTokenSource())
                    {
                        // The authorization may wait for the user in a browser, so it is cancelled
                        // after cancellationTimeout seconds.
                        source.CancelAfter(TimeSpan.FromSeconds(cancellationTimeout));
                        string credPath = Utilities.GetMailServerCredentialpath();
                        // The token is stored under credPath (true marks it as a full path), so
                        // later setups can reuse it without asking the user again.
                        credential = GoogleWebAuthorizationBroker.AuthorizeAsync(
                           GoogleClientSecrets.Load(stream).Secrets,
                           Scopes,
                           "user",
                           source.Token,
                           new FileDataStore( credPath, true)).Result;
                        Console.WriteLine("Credential file saved to: " + credPath);
                    }
                }
                // Create Gmail API service.
                gmailService = new GmailService(new Google.Apis.Services.BaseClientService.Initializer()
                {
                    HttpClientInitializer = credential,
                    ApplicationName = ApplicationName,
                });

            }
            catch (Exception ex)
            {
                // Runs on the UI thread to bring the application window to the front; Invoke
                // waits, so returnValue is set before the return below.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    // Result wraps failures in an AggregateException, so a timeout shows up as its
                    // inner OperationCanceledException.
                    if (ex.InnerException is OperationCanceledException)
                    {
                        Utilities.ActivateApplicationWindow();
                        returnValue = RETURN_VALUE.GMAIL_OPERATION_CANCELLED;
                    }
                    else
                    {
                        Utilities.ActivateApplicationWindow();
                        returnValue = RETURN_VALUE.GMAIL_INITIALIZATION_FAIL;
                    }
                });                
            }            
            return returnValue;
        }
        public void DeleteCredentialMailServer()
        {
            // Removing the folder drops the stored Gmail token, so the next GOOGLE setup has to
            // authorize again.
            string folderPath = Utilities.GetMailServerCredentialpath();
            if (Directory.Exists(folderPath))
            {
                DirectoryInfo directory = new DirectoryInfo(folderPath);

                // Files and subfolders go first because the final Directory.Delete, without the
                // recursive flag, fails on a non-empty folder.
                foreach (FileInfo file in directory.GetFiles())
                {
                    File.Delete(Path.Combine(folderPath, file.Name));
                }

                foreach (DirectoryInfo subdirectory in directory.GetDirectories())
                {
                    subdirectory.Delete(true);
                }
                Directory.Delete(folderPath);
            }
        }
        /// <summary>
        /// Disconnects from the SMTP server
        /// </summary>
        public void Close()
        {
            // Disconnect(true) sends QUIT before closing; the Gmail service is left as it is.
            if (smtpClient != null)
            {
                smtpClient.Disconnect(true);
            }
        }       
        #endregion
    }
}
