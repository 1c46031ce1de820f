/*
 * Checks how GettingFileExtension turns command-line arguments into save paths. The first argument
 * chooses PDF or SWSX output, and both the "-savepdf" and "/SAVESWSX" forms are accepted. Each
 * InitializeFileExtension call yields the path for the next page according to its background type.
 * The expected paths are joined with a backslash, so these tests assume Windows-style separators.
 */
using System.IO;
using PensoftCLITool;
using Sharp.RenbeTix.SHPenData.Types;
using Xunit;

namespace PensoftCLITool.Tests
{
    public class GettingFileExtensionTests
    {
        private static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "clitool-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void PdfNamesNumberPaperNotesAndMarkBoardNotes()
        {
            string dir = NewDir();
            var names = new GettingFileExtension(new[] { "-savepdf", Path.Combine(dir, "notes.swsx") });
            Assert.Equal(FileTypes.Pdf, names.TypeofFile);

            names.InitializeFileExtension(BackgroundTypes.White);
            // In PDF mode the first white page keeps the base name, a transparent page adds -o,
            // and the second white page is numbered -2.
            Assert.Equal(dir + "\\notes.pdf", names.SavingFilePath);
            names.InitializeFileExtension(BackgroundTypes.Transparent);
            Assert.Equal(dir + "\\notes-o.pdf", names.SavingFilePath);
            names.InitializeFileExtension(BackgroundTypes.White);
            Assert.Equal(dir + "\\notes-2.pdf", names.SavingFilePath);
        }

        [Fact]
        public void SwsxModeGivesSwsxAndSwsoAndRemovesAnOldFile()
        {
            string dir = NewDir();
            var names = new GettingFileExtension(new[] { "/SAVESWSX", Path.Combine(dir, "notes.pdf") });
            Assert.Equal(FileTypes.Swsx, names.TypeofFile);

            names.InitializeFileExtension(BackgroundTypes.Transparent);
            Assert.Equal(dir + "\\notes.swso", names.SavingFilePath);

            // The notes.swsx written here must be gone after the call, so handing out that name
            // also removes the stale file.
            File.WriteAllText(Path.Combine(dir, "notes.swsx"), "old");
            names.InitializeFileExtension(BackgroundTypes.White);
            Assert.Equal(dir + "\\notes.swsx", names.SavingFilePath);
            Assert.False(File.Exists(Path.Combine(dir, "notes.swsx")));
        }

        [Fact]
        public void BareFileNameStaysInTheCurrentFolder()
        {
            var names = new GettingFileExtension(new[] { "-savepdf", "notes.swsx" });

            names.InitializeFileExtension(BackgroundTypes.White);
            Assert.Equal("notes.pdf", names.SavingFilePath);
        }
    }
}
