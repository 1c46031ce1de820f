/*
 * Checks that accounts saved with SaveDCOAccount come back from LoadDCOAccount, and that the
 * settings dialog keeps edited slots and reports the confirmed selection. Each test instance
 * points XDG_DATA_HOME at its own temp folder in the constructor; Dispose restores the previous
 * value and removes the folder, so no test sees another test's file. The dialog test drives the
 * modal form from a WinForms timer, whose ticks run on the UI thread while ShowDCOSettingDialog
 * runs its message loop.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static LibDCOSetting.LibDCOSetting;

namespace LibDCOSetting.Tests
{
    // The accounts file lives under LocalApplicationData, which Mono takes from XDG_DATA_HOME: point it at a temp folder.
    public class LibDCOSettingTests : IDisposable
    {
        private readonly string dataHome = Path.Combine(Path.GetTempPath(), "dcosetting-" + Guid.NewGuid().ToString("N"));
        private readonly string oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public LibDCOSettingTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
            if (Directory.Exists(dataHome)) Directory.Delete(dataHome, true);
        }

        /// <summary>
        /// Flattens one account into company ID, user name and password, so a whole slot is
        /// compared in a single assertion.
        /// </summary>
        private static string[] Slot(DCOAccountS accounts, int i)
        {
            var a = accounts.GetAccount(i);
            return new[] { a.GetCompanyID(), a.GetUserName(), a.GetPassword() };
        }

        [Fact]
        public void LoadReturnsWhatSaveStored()
        {
            // Before any save there is no file yet, and slot 2 is expected to load as three empty
            // strings rather than fail.
            Assert.Equal(new[] { "", "", "" }, Slot(LoadDCOAccount(), 2));
            var accounts = new DCOAccountS();
            // The password contains &, < and a quote, so it has to survive whatever encoding the
            // stored file uses and come back unchanged.
            accounts.UpdateDCOAccount(0, new DCOAccount("T1", "alice", "p&<\"1"), false);
            accounts.UpdateDCOAccount(2, new DCOAccount("T3", "carol", "p3"), true);
            SaveDCOAccount(accounts);

            var loaded = LoadDCOAccount();
            Assert.Equal(2, loaded.GetSelectedIndex());
            Assert.Equal(new[] { "T1", "alice", "p&<\"1" }, Slot(loaded, 0));
            Assert.Equal(new[] { "", "", "" }, Slot(loaded, 1));
            Assert.Equal("carol", loaded.GetSelectedAccount().GetUserName());
        }

        [Fact]
        public void DialogKeepsTypedSlotsAndSelectsTheOneConfirmed()
        {
            var stored = new DCOAccountS();
            stored.UpdateDCOAccount(0, new DCOAccount("T1", "alice", "p1"), true);
            SaveDCOAccount(stored);
            string shownUser = null;

            var timer = new Timer { Interval = 100 };
            // The timer keeps ticking until the form exists; stopping it first prevents a later
            // tick from typing into the dialog a second time.
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<FormDCOSetting>().FirstOrDefault();
                if (form == null) return;
                timer.Stop();
                Func<string, Control> find = name => form.Controls.Find(name, true).Single();
                // The login box is read before any change, to confirm that slot 0 was filled from
                // the stored file.
                shownUser = find("textBoxDCOLoginName").Text;
                // A new password typed while slot 0 is still selected must be kept after switching
                // to slot 1, as the later check for new1 in slot 0 shows.
                find("textBoxDCOPassword").Text = "new1";
                ((ComboBox)find("comboBoxDCO")).SelectedIndex = 1;
                find("textBoxDCOCampanyID").Text = "T2";
                find("textBoxDCOLoginName").Text = "bob";
                find("textBoxDCOPassword").Text = "p2";
                ((Button)find("buttonOK")).PerformClick();
            };
            timer.Start();

            bool ok = ShowDCOSettingDialog(IntPtr.Zero, out DCOAccountS result, false, false, true, out bool save, -1, false);
            timer.Dispose();

            Assert.True(ok);
            Assert.True(save);
            Assert.Equal("alice", shownUser);
            Assert.Equal(new[] { "T1", "alice", "new1" }, Slot(result, 0));
            Assert.Equal(new[] { "T2", "bob", "p2" }, Slot(result, 1));
            Assert.Equal(1, result.GetSelectedIndex());
        }
    }
}
