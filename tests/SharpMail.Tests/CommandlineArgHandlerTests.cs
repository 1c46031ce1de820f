/*
 * Builds command lines in the caller's formats, splits them with a quote-aware splitter, and
 * checks what CommandlineArgHandler fills in. That covers the request type, the paths, the parent
 * window handle, the monitor index, and the static Utilities settings for the soft keyboard, the
 * timeout and wide boards. Utilities is static, so each test that asserts those settings also sets
 * them in its own command line.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Applications.MailMemberUI;
using Libraries.UI.Framework;
using Xunit;

namespace SharpMail.Tests
{
    /// <summary>
    /// The command lines are built with the formats of 019 (MainTab.StartMailSettingsProcess and
    /// MainWindow.SendEmail) and split into arguments as Windows does for quoted arguments.
    /// </summary>
    public class CommandlineArgHandlerTests
    {
        // xvfb-run's Xvfb resets when its last client disconnects. libgdiplus' startup opens and closes a display
        // connection of its own, so System.Drawing's first display, opened just then, could be refused during
        // that reset. WinForms' X11 driver connects first here and stays connected, as a desktop session would.
        static CommandlineArgHandlerTests() { _ = System.Windows.Forms.Screen.PrimaryScreen; }

        /// <summary>
        /// A quote switches quoted mode and is dropped. A space outside quotes ends the current
        /// argument. The flag any keeps "" as an empty argument, while a run of spaces adds
        /// nothing. Example: -apath "C:\a b" splits into "-apath" and "C:\a b".
        /// </summary>
        private static string[] Split(string commandLine)
        {
            var args = new List<string>();
            var current = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in commandLine)
            {
                if (c == '"') { quoted = !quoted; any = true; }
                else if (c == ' ' && !quoted) { if (any) args.Add(current.ToString()); current.Clear(); any = false; }
                else { current.Append(c); any = true; }
            }
            if (any) args.Add(current.ToString());
            return args.ToArray();
        }

        [Fact]
        public void AddressBookLineFromMainTab()
        {
            // The first Format has no placeholder, so it yields "-address " and its argument is
            // not used. The parent handle is written as bare hex ("1A2B"), and the left value is
            // formatted with the invariant culture so it reads "12.5" whatever the machine's
            // culture.
            string line = string.Format("-address ", "") + string.Format("-parent {0} -scale {1} -apath \"{2}\" -left \"{3}\" -keyboard \"{4}\" -Timeout \"{5}\"",
                new IntPtr(0x1A2B).ToString("X"), 1, @"C:\Users\u\AppData\Local\Sharp\Pensoftware\addr.dat", 12.5.ToString(System.Globalization.CultureInfo.InvariantCulture), false, 90.0);

            var handler = new CommandlineArgHandler(Split(line));

            Assert.Equal(CommandlineArgHandler.REQUEST_TYPE.ADDRESS, handler.requestType);
            Assert.Equal(new IntPtr(0x1A2B), handler.parentWindow);
            Assert.Equal(@"C:\Users\u\AppData\Local\Sharp\Pensoftware\addr.dat", handler.addressBookPath);
            Assert.Equal(12.5, handler.mainTabLeftValue);
            // No -xpos option is given, so monitorIndex keeps -1.
            Assert.Equal(-1, handler.monitorIndex);
            Assert.False(Utilities.UseSoftKeyBoard);
            // 90.0 is formatted as "90", and the handler reads it back as 90.0.
            Assert.Equal(90.0, Utilities.GMAILTimeOutValue);
        }

        [Fact]
        public void SettingsLineFromMainTabOnAWideBoard()
        {
            string line = string.Format("-settings ", "") + string.Format("-xpos {0} -parent {1} -scale {2} -spath \"{3}\" -keyboard \"{4}\"",
                1, new IntPtr(0xFF).ToString("X"), 2, @"C:\data\smtp.dat", true);

            var handler = new CommandlineArgHandler(Split(line));

            Assert.Equal(CommandlineArgHandler.REQUEST_TYPE.SETTINGS, handler.requestType);
            Assert.Equal(@"C:\data\smtp.dat", handler.settingsPath);
            // The single -xpos 1 option gives monitor index 1 and also sets IsWideBoard.
            Assert.Equal(1, handler.monitorIndex);
            Assert.True(Utilities.IsWideBoard);
            Assert.True(Utilities.UseSoftKeyBoard);
        }

        [Fact]
        public void SendMailLineFromMainWindowSkipsTheNamesFile()
        {
            // The mail list path has no option name in front of it; the asserts show it is not
            // taken as the attachment, address book or settings path.
            string line = String.Format("-create -parent {0} -scale {1} \"{2}\" -attpath \"{3}\" -apath \"{4}\" -spath \"{5}\" -keyboard \"{6}\" -Timeout \"{7}\"",
                new IntPtr(0x10).ToString("X"), 1, @"C:\temp\mail.csv", @"C:\temp\page 1.pdf", @"C:\data\Addr.dat", @"C:\data\smtp.dat", false, 60.0);

            var handler = new CommandlineArgHandler(Split(line));

            Assert.Equal(CommandlineArgHandler.REQUEST_TYPE.CREATE, handler.requestType);
            // The quotes keep the space in "page 1.pdf" inside one argument.
            Assert.Equal(@"C:\temp\page 1.pdf", handler.attatchmentPath);
            Assert.Equal(@"C:\data\Addr.dat", handler.addressBookPath);
            Assert.Equal(@"C:\data\smtp.dat", handler.settingsPath);
            Assert.Equal(new IntPtr(0x10), handler.parentWindow);
        }

        [Fact]
        public void NoRequestOptionOpensTheAddressBook()
        {
            // With no arguments at all the request type is ADDRESS.
            Assert.Equal(CommandlineArgHandler.REQUEST_TYPE.ADDRESS, new CommandlineArgHandler(new string[0]).requestType);
        }
    }
}
