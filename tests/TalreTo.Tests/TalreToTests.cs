/*
 * Checks the folder-watching side of TalreTo. TalreToSetup reads a key=value settings file.
 * MakeFileList polls a folder and groups new, changed and deleted image files into ImportNote
 * entries. WriteXML writes those entries to XML, which the ElnoVo importer parses back. Each test
 * works in its own temp folder, which Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using TalreTo;
using Xunit;

namespace TalreTo.Tests
{
    public class TalreToTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "TalreTo_" + Guid.NewGuid().ToString("N"));

        public TalreToTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private string write(string name, string text)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void SettingReadsTheShippedTalreToDat()
        {
            TalreToSetup setup = new TalreToSetup();
            // TalreTo.dat is read from the test output folder; the expected values are the ones in
            // that file.
            Assert.True(setup.Setting(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TalreTo.dat")));
            Assert.Equal(@"C:\ProgramData\ExampleVendor\PenSoftware\JPEG", setup.WatchPath);
            Assert.Equal(1000, setup.Interval);
            Assert.Equal(EnumTypes.NoticeTiming.FileAmount, setup.NoticeTiming);
            Assert.Equal("", setup.PasteType);
            Assert.Equal("SHPenSoftware.exe", setup.SendApp["PenSoft"]);
        }

        [Fact]
        public void SettingFailsWithoutWatchPathOrOnABadNumber()
        {
            // Without WatchPath, Setting fails even when Interval is valid. A non-numeric Interval
            // also makes it fail.
            Assert.False(new TalreToSetup().Setting(write("a.dat", "Interval=500\n")));
            Assert.False(new TalreToSetup().Setting(write("b.dat", "WatchPath=C:\\w\nInterval=soon\n")));
        }

        [Fact]
        public void GetContentsWaitsForQuietThenHandsOnNewChangedAndDeletedImages()
        {
            // 0.jpg exists before the list is created, so it belongs to the starting state and is
            // never reported as new.
            string old = write("0.jpg", "old");
            MakeFileList list = new MakeFileList(dir);

            string img = write("1.jpg", "a");
            write("notes.txt", "not an image");
            // The first poll sees 1.jpg appear: IsChanged is true and nothing is handed on yet.
            list.GetContents();
            Assert.True(list.IsChanged);
            Assert.Empty(list.Note);

            // The second poll finds no change, so the waiting image goes out in one note.
            // notes.txt is never included because only images count.
            list.GetContents();
            Assert.False(list.IsChanged);
            Assert.Equal(new[] { img }, list.Note.Single().ImageFiles.Select(f => f.FullName));

            // Note is rebuilt on each call, so a quiet poll with nothing pending gives an empty
            // list.
            list.GetContents();
            Assert.Empty(list.Note);

            File.WriteAllText(img, "changed");
            File.Delete(old);
            // The first poll sees the edit and the deletion, and the second, quiet poll hands both
            // on in one note: the changed image under ImageFiles and the removed one under
            // DeleteFiles.
            list.GetContents();
            list.GetContents();
            MakeFileList.ImportNote note = list.Note.Single();
            Assert.Equal(new[] { img }, note.ImageFiles.Select(f => f.FullName));
            Assert.Equal(new[] { old }, note.DeleteFiles.Select(f => f.FullName));
        }

        [Fact]
        public void GetAllFilesHandsOnWhileTheFolderIsStillChanging()
        {
            MakeFileList list = new MakeFileList(dir);
            string img = write("2.png", "b");
            // GetAllFiles hands the new image on in the same call that still reports IsChanged,
            // without waiting for a quiet poll.
            list.GetAllFiles();
            Assert.True(list.IsChanged);
            Assert.Equal(new[] { img }, list.Note.Single().ImageFiles.Select(f => f.FullName));
        }

        [Fact]
        public void FileXmlIsReadBackByElnoVoImportImageXML()
        {
            MakeFileList.ImportNote note = new MakeFileList.ImportNote();
            note.ImageFiles.Add(new FileInfo(Path.Combine(dir, "1.jpg")));
            note.ImageFiles.Add(new FileInfo(Path.Combine(dir, "2.jpg")));
            note.DeleteFiles.Add(new FileInfo(Path.Combine(dir, "0.jpg")));
            string xml = Path.Combine(dir, "file.xml");
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = Encoding.UTF8 };
            // The strings "object" and "tiled" come back from the parser as Paste.ImageObject and
            // Align.Tiled.
            MakeFileList.WriteXML(xml, settings, new List<MakeFileList.ImportNote> { note }, "object", "tiled");

            Type parserType = typeof(Sharp.RenbeTix.ElnoVo.ImportImageXML);
            // The parser's constructor and Parse are not public, so they are reached by
            // reflection. Parse takes the XML path and returns whether parsing succeeded.
            object parser = Activator.CreateInstance(parserType, true);
            bool parsed = (bool)parserType.GetMethod("Parse", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(parser, new object[] { xml });
            Sharp.RenbeTix.ElnoVo.ImportImageXML result = (Sharp.RenbeTix.ElnoVo.ImportImageXML)parser;

            Assert.True(parsed);
            Assert.Equal(Sharp.RenbeTix.SHPenData.Types.ImportImageXMLTypes.Paste.ImageObject, result.Paste);
            Assert.Equal(Sharp.RenbeTix.SHPenData.Types.ImportImageXMLTypes.Align.Tiled, result.Align);
            // The parser holds the files as full-path strings, in the order they were written.
            Assert.Equal(note.ImageFiles.Select(f => f.FullName), result.Note.Single().ImageFiles);
            Assert.Equal(new[] { note.DeleteFiles[0].FullName }, result.Note.Single().DeleteFiles);
        }
    }
}
