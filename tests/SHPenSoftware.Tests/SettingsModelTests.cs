/*
 * Checks the settings models that serialize without WPF by round-tripping them through
 * XmlSerializer in memory, along with the native DEVMODE layout, password encryption and the
 * touch-panel version parser in Globals. RoundTrip serializes into a MemoryStream, rewinds it and
 * deserializes, so a value survives only through the members the serializer writes.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using PenSoft;
using Sharp.RenbeTix.SHPenExternal.Print;
using Xunit;

namespace SHPenSoftware.Tests
{
    /// <summary>
    /// The settings models that load without WPF, through the XML serializer the settings file
    /// uses (Globals.SerializeSettings / DeSerializeSettings); the models with colours and the
    /// whole ApplicationSettings need WPF.
    /// </summary>
    public class SettingsModelTests
    {
        private static T RoundTrip<T>(T value)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.Serialize(stream, value);
                // The stream must be rewound because Serialize leaves the position at the end,
                // where Deserialize would find no document.
                stream.Position = 0;
                return (T)serializer.Deserialize(stream);
            }
        }

        [Fact]
        public void AccountsAndMailingListSurviveTheFile()
        {
            var mail = RoundTrip(new MailSettings { MailServer = "127.0.0.1", Account = "board@example.test", Password = "p" });
            Assert.Equal("127.0.0.1", mail.MailServer);
            Assert.Equal("board@example.test", mail.Account);

            var list = new AddressList();
            list.Add(new Contact("Ann", "ann@example.test"));
            list.Add(new Contact("Bob", "bob@example.test"));
            var read = RoundTrip(list);
            Assert.Equal(2, read.Count);
            Assert.Equal("bob@example.test", read[1].EmailAddress);

            var cloud = RoundTrip(new CloudSettings { SiteURL = "http://127.0.0.1/site", DisplayQRCode = DisplayQRCodeType.Link_Limit });
            Assert.Equal(DisplayQRCodeType.Link_Limit, cloud.DisplayQRCode);
        }

        [Fact]
        public void PrinterSettingsKeepTheDriverData()
        {
            // The bytes include 0 and 250, so any lossy text conversion of the driver data would
            // show up in the comparison.
            byte[] devmode = { 1, 2, 3, 250, 0, 7 };
            IntPtr memory = Marshal.AllocHGlobal(devmode.Length);
            try
            {
                Marshal.Copy(devmode, 0, memory, devmode.Length);
                var print = new PrintDataSettings { PrinterName = "Office", PrintDatePosition = PositionTypes.RightBottom };
                // The bytes are taken from native memory here; the unmanaged block is freed in
                // finally even when an assertion fails.
                print.UpdatePublicDevmode(memory, devmode.Length);

                var read = RoundTrip(print);
                Assert.Equal(devmode, read.PublicDevmode);
                Assert.Equal(PositionTypes.RightBottom, read.PrintDatePosition);

                // A copy owns its bytes; clearing the original (no printer) leaves it alone.
                var copy = new PrintDataSettings(read);
                // A zero pointer with length 0 leaves an empty array rather than null, which
                // Assert.Empty requires.
                read.UpdatePublicDevmode(IntPtr.Zero, 0);
                Assert.Empty(read.PublicDevmode);
                Assert.Equal(devmode, copy.PublicDevmode);
            }
            finally
            {
                Marshal.FreeHGlobal(memory);
            }
        }

        [Fact]
        public void DevmodeLoadsWithTheNativeOffsets()
        {
            // These offsets pin the struct to the native layout: dmFormName spans 64 bytes, from
            // 102 to 166, and the whole struct is 188 bytes.
            Assert.Equal(84, (int)Marshal.OffsetOf(typeof(DEVMODE), "dmDisplayOrientation"));
            Assert.Equal(102, (int)Marshal.OffsetOf(typeof(DEVMODE), "dmFormName"));
            Assert.Equal(166, (int)Marshal.OffsetOf(typeof(DEVMODE), "dmLogPixels"));
            Assert.Equal(188, Marshal.SizeOf(typeof(DEVMODE)));
        }

        [Fact]
        public void SavedPasswordsAreNotPlainAndComeBack()
        {
            string saved = Globals.EncryptPassword("s3cret");
            Assert.DoesNotContain("s3cret", saved);
            Assert.Equal("s3cret", Globals.DecryptPassword(saved));
            // Text that is not Base64 is expected to decrypt to an empty string rather than throw,
            // and an empty password encrypts to an empty string.
            Assert.Equal(string.Empty, Globals.DecryptPassword("not base64 at all"));
            Assert.Equal(string.Empty, Globals.EncryptPassword(string.Empty));
        }

        [Theory]
        [InlineData("2.3.2.5", 4, true, new[] { 2, 3, 2, 5 })]
        [InlineData("1.06.7", 2, true, new[] { 1, 6 })]
        [InlineData("2.3", 4, false, null)]
        [InlineData("1.x", 2, false, null)]
        [InlineData("", 2, false, null)]
        public void PanelVersionTextsAreSplitIntoNumbers(string text, int count, bool ok, int[] expected)
        {
            var numbers = new int[count];
            Assert.Equal(ok, Globals.CheckTouchPanel.GetVersionNumber(text, ref numbers));
            if (ok)
                Assert.Equal(expected, numbers);
        }
    }
}
