/*
 * Runs the file dialog's online storage against the server that the DcoServer fixture provides for
 * the whole class. Each test saves an account under its own XDG_DATA_HOME and builds a DcoStorage
 * from Globals.DcoLoginUI, whose account dialog is answered by the Answer timer. The dialogs field
 * counts how many times that dialog appeared. Dispose clears the variable and deletes the data
 * folder.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GallaVan.Tests;
using LibDCOSetting;
using PenSoft;
using Sharp.DaldaDor;
using Xunit;
using static LibDCOSetting.LibDCOSetting;

namespace SHPenSoftware.Tests
{
    /// <summary>
    /// The file dialog's Data Cabinet storage as Globals builds it (the account of 005's dialog,
    /// DCOAccount.xml under XDG_DATA_HOME), against stubs/dco-server.
    /// </summary>
    public class OnlineFileDialogTests : IClassFixture<DcoServer>, IDisposable
    {
        private readonly DcoServer server;
        private readonly string dataHome = Path.Combine(Path.GetTempPath(), "i33-" + Guid.NewGuid().ToString("N"));
        private int dialogs;

        public OnlineFileDialogTests(DcoServer server)
        {
            this.server = server;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Directory.Delete(dataHome, true);
        }

        private DcoStorage NewStorage(string storedPassword)
        {
            var accounts = new DCOAccountS();
            accounts.UpdateDCOAccount(0, new DCOAccount(DcoServer.Tenant, DcoServer.User, storedPassword), true);
            SaveDCOAccount(accounts);
            // The thumbnail folder sits under the data folder, so the recursive delete in Dispose
            // removes it too.
            return new DcoStorage(Globals.DcoLoginUI(false, false), Path.Combine(dataHome, "thumbs"));
        }

        // Answers each account dialog in turn: types the password and presses OK, or Cancel for null.
        private Timer Answer(params string[] passwords)
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<FormDCOSetting>().FirstOrDefault();
                // Checking Visible skips a form that exists but is not shown yet, so each dialog
                // is answered only once it can take input.
                if (form == null || !form.Visible) return;
                // Once the given answers run out the password is null, which presses Cancel, so an
                // unexpected extra prompt ends instead of waiting.
                string password = dialogs < passwords.Length ? passwords[dialogs] : null;
                dialogs++;
                form.Controls.Find("textBoxDCOPassword", true).Single().Text = password;
                ((Button)form.Controls.Find(password == null ? "buttonCancel" : "buttonOK", true).Single()).PerformClick();
            };
            timer.Start();
            return timer;
        }

        [Fact]
        public void SavedFileOpensAsLocalCopyWithSameBytes()
        {
            string saved = Path.Combine(dataHome, "note.swsx");
            Directory.CreateDirectory(dataHome);
            File.WriteAllBytes(saved, new byte[] { 0, 1, 2, 250, 13, 10 });
            using (var storage = NewStorage(DcoServer.Password))
            using (Answer())
            {
                // The file is uploaded and then downloaded under the same name built with
                // CombinePath; the local copy must sit under the data folder and match byte for
                // byte, including 0, 250 and a CR LF pair that a text transfer would alter.
                Assert.True(Globals.UploadFileOnDCO(storage, saved, "/note.swsx"));
                Collection<string> local = Globals.DownloadOnlineFiles(storage, new Collection<string> { storage.CombinePath("/", "note.swsx") });
                Assert.Equal(File.ReadAllBytes(saved), File.ReadAllBytes(local.Single()));
                Assert.StartsWith(dataHome, local[0]);
            }
            // Zero dialogs shows that the stored correct password was used without any prompt.
            Assert.Equal(0, dialogs);
        }

        [Fact]
        public void RefusedPasswordAsksAgainUntilCancelOrRightOne()
        {
            using (var storage = NewStorage("wrong"))
            using (Answer(null, DcoServer.Password))
            {
                int listed = 0, errors = 0;
                storage.ResultFileInfo += (s, e) => listed++;
                // The file view shows the error and asks for a retry (bounded here, so a prompt that
                // never comes fails the test instead of looping).
                Func<bool> showError = () => ++errors < 5;
                // With a wrong stored password the first listing prompts once, the test cancels,
                // and null is returned; the second listing prompts again, gets the right password
                // and succeeds, giving totals of two dialogs, one listing result and one error
                // shown.
                Assert.Null(storage.RequestFileList("/", showError, null));
                Assert.Equal(1, dialogs);
                Assert.NotNull(storage.RequestFileList("/", showError, null));
                Assert.Equal(new[] { 2, 1, 1 }, new[] { dialogs, listed, errors });
            }
            // The password entered in the dialog is saved back, so the account file now holds the
            // correct one.
            Assert.Equal(DcoServer.Password, LoadDCOAccount().GetSelectedAccount().GetPassword());
        }
    }
}
