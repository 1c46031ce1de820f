using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using PenSoft;
using Xunit;

namespace SHPenSoftware.Tests
{
    /// <summary>
    /// The start-up checks that load without WPF: the serial-number pattern in front of
    /// everything else, and which files given on the command line the program opens.
    /// </summary>
    public class StartupTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "SHPenSoftware_" + Guid.NewGuid().ToString("N"));

        public StartupTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        // The constructor reads App's settings, which need WPF; the file checks do not.
        private static CommandLineArgumentHandler handler()
        {
            return (CommandLineArgumentHandler)FormatterServices.GetUninitializedObject(typeof(CommandLineArgumentHandler));
        }

        private string file(string name)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, "");
            return path;
        }

        [Theory]
        [InlineData("")]
        [InlineData("1A23456Z")]
        [InlineData("AA234567")]
        [InlineData("1A23456")]
        [InlineData("1A23456X9")]
        [InlineData(" 1A23456X")]
        [InlineData("013311112")]
        [InlineData("012211112")]
        [InlineData("012311111")]
        public void SerialPatternRefusesMalformedText(string serial)
        {
            Assert.False(SerialNumberPattern.IsMatch(serial));
        }

        [Fact]
        public void EachSupportedExtensionGetsItsOwnFileType()
        {
            CommandLineArgumentHandler cmd = handler();
            string[] names = { "a.swsx", "a.sws", "a.swso", "a.jpg", "a.tif", "a.bmp", "a.png", "a.pdf" };
            var types = names.Select(name =>
            {
                Assert.True(cmd.IsSupportedFile(file(name)), name);
                return cmd.inputFileType;
            }).ToList();
            Assert.Equal(names.Length, types.Distinct().Count());

            // Case and the long spellings of JPEG and TIFF give the same types.
            Assert.True(cmd.IsSupportedFile(file("b.JPEG")));
            Assert.Equal(types[3], cmd.inputFileType);
            Assert.True(cmd.IsSupportedFile(file("b.tiff")));
            Assert.Equal(types[4], cmd.inputFileType);
        }

        [Fact]
        public void UnknownOrMissingFilesAreNotOpened()
        {
            CommandLineArgumentHandler cmd = handler();
            Assert.False(cmd.IsSupportedFile(file("a.xml")));
            Assert.False(cmd.IsSupportedFile(Path.Combine(folder, "missing.swsx")));
        }

        [Fact]
        public void OverlayFileSwitchesOverlayOnExceptInMultiBoard()
        {
            CommandLineArgumentHandler cmd = handler();
            Assert.True(cmd.CheckOverlayMode(".swso"));

            cmd.IsOverlayMode = true;
            Assert.False(cmd.CheckOverlayMode(".SWSX"));
            Assert.True(cmd.CheckOverlayMode(".png"));

            // In multi-board mode an overlay file is dropped instead.
            cmd.IsTokorotenMode = true;
            cmd.CommandLineFilePath = "a.swso";
            Assert.False(cmd.CheckOverlayMode(".swso"));
            Assert.Equal(string.Empty, cmd.CommandLineFilePath);
        }
    }
}
