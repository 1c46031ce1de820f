/*
 * Checks mail settings storage and sending. MailSettingsService is given a smtp.dat path but
 * stores settings in smtp.bin in the data folder, and the tests read them back with a new service,
 * including a damaged-file case. SendMail is run against an SMTP server started as a python3
 * aiosmtpd process whose Mailbox handler writes each message to a maildir; the message is then
 * parsed with MimeKit. FreePort gives a loopback port both for that server and for the
 * connection-failure tests, where nothing listens on it. As in the address book tests, each fact
 * gets a fresh temp folder as the static data folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Libraries.Models;
using Libraries.ModelServices.Impl;
using Libraries.UI.Framework;
using MimeKit;
using Xunit;

namespace Libraries.ModelServices.Impl.Tests
{
    // Sets the static Utilities.LocalApplicationDataFolderPath, as AddressBookTests does: one collection, so the two never run at once.
    [Collection("LocalApplicationDataFolderPath")]
    public class MailTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "mail-" + Guid.NewGuid().ToString("N"));

        public MailTests()
        {
            Directory.CreateDirectory(dir);
            Utilities.LocalApplicationDataFolderPath = dir;
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Binding port 0 makes the system choose a free port; the listener is stopped at once, so
        /// the port is free again when returned.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static MailSettings SmtpSettings(int port)
        {
            // Plain SMTP to loopback with a sender address and a timeout of "10"; UserID, Password
            // and SecureConnection are left unset unless a test adds them.
            return new MailSettings
            {
                MailProtocol = Utilities.eMAILSERVER.SMTP,
                SmtpServerName = "127.0.0.1",
                SmtpPortNumber = port.ToString(),
                EmailAddress = "board@example.org",
                TimeOut = "10"
            };
        }

        [Fact]
        public void MailSettingsRoundTrip()
        {
            string dat = Path.Combine(dir, "smtp.dat");
            var settings = SmtpSettings(2525);
            settings.SecureConnection = true;
            settings.UserID = "board";
            // The @ and = in the password must survive storage unchanged.
            settings.Password = "p@ss=word";
            new MailSettingsService(dat).SetMailSettings(settings);

            Assert.True(File.Exists(Path.Combine(dir, "smtp.bin")));
            var read = new MailSettingsService(dat).GetMailSettings();

            Assert.Equal(Utilities.eMAILSERVER.SMTP, read.MailProtocol);
            Assert.Equal("127.0.0.1", read.ServerName);
            Assert.Equal("2525", read.PortNumber);
            Assert.True(read.SecureConnection);
            Assert.Equal("board@example.org", read.EmailAddress);
            Assert.Equal("board", read.UserID);
            Assert.Equal("p@ss=word", read.Password);
            Assert.Equal("10", read.TimeOut);
        }

        [Fact]
        public void GmailSettingsKeepTheSenderAddress()
        {
            string dat = Path.Combine(dir, "smtp.dat");
            // Gmail values are set through their Gmail-specific properties but read back as
            // PortNumber and MailServerTimeOut.
            var settings = new MailSettings { MailProtocol = Utilities.eMAILSERVER.GOOGLE, EmailAddress = "board@gmail.example", GmailPortNumber = "587", GmailTimeOut = "90", SigninStatus = true };
            new MailSettingsService(dat).SetMailSettings(settings);

            var read = new MailSettingsService(dat).GetMailSettings();

            Assert.Equal(Utilities.eMAILSERVER.GOOGLE, read.MailProtocol);
            Assert.Equal("board@gmail.example", read.EmailAddress);
            Assert.Equal("587", read.PortNumber);
            Assert.Equal("90", read.MailServerTimeOut);
            Assert.True(read.SigninStatus);
        }

        [Fact]
        public void NoSettingsFileGivesNullAndSendMailFalse()
        {
            string dat = Path.Combine(dir, "smtp.dat");
            Assert.Null(new MailSettingsService(dat).GetMailSettings());
            // SendMail returns object, so the boxed false is compared; with no settings file,
            // sending fails even with no recipients.
            Assert.Equal(false, new MailMemberService(Path.Combine(dir, "Addr.dat"), dat, null).SendMail(new MailMember[0]));
        }

        [Fact]
        public void SendMailDeliversThePdfToTheSmtpServer()
        {
            int port = FreePort();
            string maildir = Path.Combine(dir, "maildir");
            // Needs /usr/bin/python3 with the aiosmtpd module; -l sets the listen address and the
            // Mailbox handler stores each received message as a file under maildir.
            var server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                $"-m aiosmtpd -n -l 127.0.0.1:{port} -c aiosmtpd.handlers.Mailbox \"{maildir}\"")
            { UseShellExecute = false });
            try
            {
                // The process accepts connections only after it has started, so the test waits for
                // the port before sending.
                WaitForPort(port);
                string dat = Path.Combine(dir, "smtp.dat");
                new MailSettingsService(dat).SetMailSettings(SmtpSettings(port));
                string pdf = Path.Combine(dir, "board.pdf");
                byte[] pdfBytes = System.Text.Encoding.ASCII.GetBytes("%PDF-1.4\n%test page\n%%EOF\n");
                File.WriteAllBytes(pdf, pdfBytes);

                object result = new MailMemberService(Path.Combine(dir, "Addr.dat"), dat, pdf)
                    .SendMail(new[] { new MailMember("Ann", "Lee", "ann@example.org", "") });

                Assert.Equal(true, result);
                // Exactly one message must have arrived; Mailbox puts new messages in the new
                // subfolder.
                string file = Directory.GetFiles(Path.Combine(maildir, "new")).Single();
                var message = MimeMessage.Load(file);
                Assert.Equal("ann@example.org", message.To.Mailboxes.Single().Address);
                Assert.Equal("board@example.org", message.From.Mailboxes.Single().Address);
                // The PDF must be the only attachment, typed application/pdf, named after the
                // file, and its decoded bytes must equal what was written.
                var attachment = (MimePart)message.Attachments.Single();
                Assert.Equal("application/pdf", attachment.ContentType.MimeType);
                Assert.Equal("board.pdf", attachment.FileName);
                using (var content = new MemoryStream())
                {
                    attachment.Content.DecodeTo(content);
                    Assert.Equal(pdfBytes, content.ToArray());
                }
            }
            finally
            {
                // Runs even when an assertion fails, so the server process does not outlive the
                // test.
                server.Kill();
                server.WaitForExit();
            }
        }

        [Fact]
        public void UnreachableServerIsConnectionTimeout()
        {
            // Nothing listens on the fresh port, so setup must report CONNECTION_TIMEOUT.
            Assert.Equal(RETURN_VALUE.CONNECTION_TIMEOUT, new MailKitService().SetupSMTPClient(SmtpSettings(FreePort())));
        }

        [Fact]
        public void GmailServerNameIsKeptOnReload()
        {
            string dat = Path.Combine(dir, "smtp.dat");
            // A Gmail server name is saved and must come back as ServerName.
            new MailSettingsService(dat).SetMailSettings(new MailSettings { MailProtocol = Utilities.eMAILSERVER.GOOGLE, GmailServerName = "smtp.example.org" });

            Assert.Equal("smtp.example.org", new MailSettingsService(dat).GetMailSettings().ServerName);
        }

        [Fact]
        public void FailedSmtpSetupIsTriedAgain()
        {
            var service = new MailKitService();
            var settings = SmtpSettings(FreePort());
            service.SetupSMTPClient(settings);

            // A second setup after a failed one must try again and report the same
            // CONNECTION_TIMEOUT.
            Assert.Equal(RETURN_VALUE.CONNECTION_TIMEOUT, service.SetupSMTPClient(settings));
        }

        [Fact]
        public void FailedSendReleasesTheAttachment()
        {
            var service = new MailKitService();
            service.SetupSMTPClient(SmtpSettings(FreePort()));
            string pdf = Path.Combine(dir, "board.pdf");
            File.WriteAllText(pdf, "%PDF-1.4");

            Assert.ThrowsAny<Exception>(() => service.SendMessage(new MailMember("Mail", "Sender", "board@example.org", ""),
                new List<MailMember> { new MailMember("Ann", "Lee", "ann@example.org", "") }, "s", "b", pdf));
            // Opening the PDF with FileShare.None throws if any handle is still open, so this line
            // passes only if the failed send closed the attachment.
            new FileStream(pdf, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void SettingsAreSavedAfterADamagedFile()
        {
            string dat = Path.Combine(dir, "smtp.dat");
            // A damaged smtp.bin reads as no settings; saving afterwards must replace it with
            // readable settings.
            File.WriteAllBytes(Path.Combine(dir, "smtp.bin"), new byte[40]);
            var service = new MailSettingsService(dat);
            Assert.Null(service.GetMailSettings());

            service.SetMailSettings(SmtpSettings(2525));

            Assert.Equal("2525", new MailSettingsService(dat).GetMailSettings().PortNumber);
        }

        private static void WaitForPort(int port)
        {
            // Up to 100 tries 100 ms apart, about ten seconds, before giving up with
            // TimeoutException.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        // A successful connect shows the server is listening; the client is
                        // disposed on return.
                        client.Connect(IPAddress.Loopback, port);
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new TimeoutException("SMTP server did not start");
        }
    }
}
