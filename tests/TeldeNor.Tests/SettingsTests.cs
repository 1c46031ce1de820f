/*
 * Checks the Settings readers for the capture tool's settings file: which application to send to,
 * and whether to show the dialog. They are tested both on a temp file, rewritten for each case,
 * and on the CaptureTool.dat that is shipped next to the tests.
 */
using System;
using System.IO;
using TeldeNor;
using Xunit;

namespace TeldeNor.Tests
{
    public class SettingsTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "CaptureTool_" + Guid.NewGuid().ToString("N") + ".dat");

        public void Dispose()
        {
            if (File.Exists(path))
                File.Delete(path);
        }

        private string write(params string[] lines)
        {
            File.WriteAllLines(path, lines);
            return path;
        }

        [Fact]
        public void ShippedCaptureToolDatSendsToPenSoftAndShowsTheDialog()
        {
            string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CaptureTool.dat");
            Assert.Equal(Types.AppTypes.PenSoft, Settings.ReadSendAppNameSetting(shipped));
            Assert.True(Settings.ReadOpenDialogSetting(shipped));
        }

        [Fact]
        public void SendAppNameSkipsCommentsAndTakesTheFirstTagOnly()
        {
            // The line starting with ';' is skipped, the section header and blank line are
            // ignored, and the first SendAppName wins, so the result is PenMobile.
            write(";SendAppName=PenSoft", "[CaptureTool]", "", "SendAppName=PenMobile", "SendAppName=PenSoft");
            Assert.Equal(Types.AppTypes.PenMobile, Settings.ReadSendAppNameSetting(path));
        }

        [Fact]
        public void SendAppNameIsNoneForAnInexactNameOrAMissingFile()
        {
            // A trailing space makes the name inexact, so the result is None. A missing file also
            // gives None instead of throwing.
            write("SendAppName=PenSoft ");
            Assert.Equal(Types.AppTypes.None, Settings.ReadSendAppNameSetting(path));
            Assert.Equal(Types.AppTypes.None, Settings.ReadSendAppNameSetting(path + ".missing"));
        }

        [Fact]
        public void OpenDialogIsFalseOnlyForANonZeroNumber()
        {
            // Only a non-zero number turns the dialog off. A non-number and a missing key both
            // leave it on.
            write("OpenDialog=1");
            Assert.False(Settings.ReadOpenDialogSetting(path));
            write("OpenDialog=x");
            Assert.True(Settings.ReadOpenDialogSetting(path));
            write("[CaptureTool]");
            Assert.True(Settings.ReadOpenDialogSetting(path));
        }
    }
}
