/*
 * Checks CabDotNet.MakeCab end to end. The test builds two source files in a fresh temporary
 * folder and packs them into a cabinet. It then runs the external cabextract tool to list and
 * extract that cabinet, and compares the extracted files with the originals. The test therefore
 * needs cabextract on the PATH.
 */
using System.Collections;
using System.Diagnostics;
using System.IO;
using Sharp.RenbeTix.SHPenControl.CabLib;
using Xunit;

namespace ElnoVo.Tests
{
    public class CabinetTests
    {
        [Fact]
        public void MakeCabWritesACabinetThatCabextractReads()
        {
            string dir = Path.GetDirectoryName(StoreHelper.NewDbPath());
            string src = Path.Combine(dir, "src");
            Directory.CreateDirectory(src);
            File.WriteAllText(Path.Combine(src, "index.xml"), "<Cabinet/>");
            // 70000 bytes exceed the 32768-byte limit of one cabinet data block, so note.db has to
            // span three blocks; i * 7 truncated to a byte gives a repeating, non-constant
            // pattern.
            var big = new byte[70000];
            for (int i = 0; i < big.Length; i++) big[i] = (byte)(i * 7);
            File.WriteAllBytes(Path.Combine(src, "note.db"), big);

            // The output folder is passed with a trailing slash and the cabinet name separately;
            // the name need not end in .cab.
            CabDotNet.MakeCab(new ArrayList { Path.Combine(src, "index.xml"), Path.Combine(src, "note.db") }, dir + "/", "note.swsx");

            string cab = Path.Combine(dir, "note.swsx");
            Assert.True(File.Exists(cab));
            string listing = Run("cabextract", "-l \"" + cab + "\"");
            Assert.Contains("index.xml", listing);
            Assert.Contains("note.db", listing);

            string outDir = Path.Combine(dir, "out");
            Run("cabextract", "-q -d \"" + outDir + "\" \"" + cab + "\"");
            Assert.Equal(big, File.ReadAllBytes(Path.Combine(outDir, "note.db")));
            Assert.Equal("<Cabinet/>", File.ReadAllText(Path.Combine(outDir, "index.xml")));
        }

        /// <summary>
        /// Reads all of stdout before waiting, so a full pipe cannot stall the child, and fails the
        /// test on any nonzero exit code.
        /// </summary>
        private static string Run(string file, string args)
        {
            var p = Process.Start(new ProcessStartInfo(file, args) { RedirectStandardOutput = true, UseShellExecute = false });
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
            return output;
        }
    }
}
