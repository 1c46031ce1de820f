/*
 * Runs CommandLineHandler with -sendtoapplication against a registry and data folder that the test
 * owns. MONO_REGISTRY_PATH points Mono's registry at a temp root, where the test writes the
 * DataFolder value for the handler to read. The tests then check that the image is copied into the
 * JPEG folder under that DataFolder.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace ZalriRa.Tests
{
    public class CommandLineHandlerTests
    {
        [Fact]
        public void SendToApplicationCopiesTheImageIntoTheDataFoldersJpegFolder()
        {
            string root = Path.Combine(Path.GetTempPath(), "zalrira-" + Guid.NewGuid().ToString("N"));
            string dataFolder = Path.Combine(root, "data");
            Directory.CreateDirectory(Path.Combine(dataFolder, "JPEG"));
            // Each test points the registry at its own root before writing the key, so the
            // DataFolder value it writes is the one the handler reads.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(root, "registry"));
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\SHARP\PenSoftware"))
                key.SetValue("DataFolder", dataFolder);
            string image = Path.Combine(root, "photo.png");
            File.WriteAllBytes(image, new byte[] { 1, 2, 3 });

            new CommandLineHandler().Execute(new[] { "-sendtoapplication", image });

            string[] copied = Directory.GetFiles(Path.Combine(dataFolder, "JPEG"));
            Assert.Single(copied);
            // The copy keeps the original name after an underscore. The prefix is not checked, but
            // the bytes must match.
            Assert.EndsWith("_photo.png", copied[0]);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(copied[0]));
        }

        [Fact]
        public void SendToApplicationCreatesAMissingJpegFolder()
        {
            string root = Path.Combine(Path.GetTempPath(), "zalrira-" + Guid.NewGuid().ToString("N"));
            string dataFolder = Path.Combine(root, "data");
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(root, "registry"));
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\SHARP\PenSoftware"))
                key.SetValue("DataFolder", dataFolder);
            // Only the root is created here. The data folder and its JPEG folder do not exist, and
            // the handler must create them.
            string image = Path.Combine(Directory.CreateDirectory(root).FullName, "photo.png");
            File.WriteAllBytes(image, new byte[] { 1, 2, 3 });

            new CommandLineHandler().Execute(new[] { "-sendtoapplication", image });

            Assert.Single(Directory.GetFiles(Path.Combine(dataFolder, "JPEG"), "*_photo.png"));
        }
    }
}
