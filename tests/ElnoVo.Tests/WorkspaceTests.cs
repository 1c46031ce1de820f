/*
 * Checks that Cabinet.Create and Sheet.Create read an expanded workspace folder. The test writes
 * the sheet, workspace and index XML files by hand, in the element layout the readers parse, and
 * then reads them back. A sheet path pointing outside the folder must make Cabinet.Create throw
 * SHPenException. A sheet whose Properteis element is empty must read back with no background.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Sharp.RenbeTix.SHPenControl.BelderaWorkspace;
using Xunit;

namespace ElnoVo.Tests
{
    public class WorkspaceTests
    {
        /// <summary>
        /// Writes UTF-8 without a byte order mark; the file is complete only after the writer is
        /// disposed at the end of the using block.
        /// </summary>
        private static void Write(string path, System.Action<XmlWriter> write)
        {
            using (var writer = XmlWriter.Create(path, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
            {
                writer.WriteStartDocument();
                write(writer);
            }
        }

        [Fact]
        public void ExpandedSwsReadsBackWorkspaceSheetAndBackground()
        {
            string dir = Path.GetDirectoryName(StoreHelper.NewDbPath());
            // The test compares only the background's resolved path, not the content of this file.
            File.WriteAllText(Path.Combine(dir, "bg.png"), "png");
            Write(Path.Combine(dir, "sheet1.xml"), w =>
            {
                w.WriteStartElement("Sheet");
                w.WriteAttributeString("Version", "1");
                w.WriteAttributeString("sizex", "800");
                w.WriteAttributeString("sizey", "600");
                w.WriteStartElement("Properteis");
                w.WriteStartElement("Background");
                w.WriteAttributeString("type", "Image");
                w.WriteAttributeString("fit", "FitSheet");
                // The background file is given relative to the folder, and the reader must turn it
                // into dir/bg.png.
                w.WriteAttributeString("file", "bg.png");
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteStartElement("Objects");
                w.WriteEndElement();
                w.WriteStartElement("Groups");
                w.WriteEndElement();
                w.WriteEndElement();
            });
            Write(Path.Combine(dir, "wspace.xml"), w =>
            {
                w.WriteStartElement("WorkSpace");
                w.WriteAttributeString("Version", "1");
                w.WriteStartElement("Properteis");
                w.WriteElementString("CreationDT", "2024-01-02 03:04:05");
                w.WriteElementString("LastUpdateDT", "2024-01-02 03:04:06");
                w.WriteEndElement();
                w.WriteStartElement("Sheets");
                w.WriteStartElement("Sheet");
                // Sheets are referenced by file name relative to the expanded folder, with the
                // size given here as well as in the sheet file.
                w.WriteAttributeString("file", "sheet1.xml");
                w.WriteAttributeString("sizex", "800");
                w.WriteAttributeString("sizey", "600");
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
            });
            // index.xml is written from an empty Cabinet through Cabinet.WriteElements, so it is
            // in the same format the program writes.
            Write(Path.Combine(dir, "index.xml"), w => Cabinet.WriteElements(w, new Cabinet()));

            var cabinet = Cabinet.Create(dir);
            // topLevel is cast to Workspace; any other type throws InvalidCastException and fails
            // the test.
            var workspace = (Workspace)cabinet.topLevel;
            var sheet = workspace.sheets.Single();
            Assert.Equal(800, sheet.sizeX);
            var background = Assert.IsType<BackGroundImage>(sheet.backGround);
            Assert.Equal(BackGroundImage.FitType.FitSheet, background.Fit);
            Assert.Equal(Path.Combine(dir, "bg.png"), background.FileName);
            Assert.Empty(sheet.Objects);
            // The expected value is the LastUpdateDT text, not the CreationDT text.
            Assert.Equal(new System.DateTime(2024, 1, 2, 3, 4, 6), workspace.lastUpdateDt);

            // a sheet file outside the expanded folder is refused
            File.WriteAllText(Path.Combine(dir, "wspace.xml"), File.ReadAllText(Path.Combine(dir, "wspace.xml")).Replace("sheet1.xml", "../sheet1.xml"));
            // Replacing the name with ../sheet1.xml makes the sheet path leave dir by one level.
            Assert.Throws<Sharp.RenbeTix.ElnoVo.SHPenException>(() => Cabinet.Create(dir));
        }

        [Fact]
        public void WrittenSheetWithoutBackgroundReadsBackWithItsSize()
        {
            string dir = Path.GetDirectoryName(StoreHelper.NewDbPath());
            // as Sheet.WriteElements writes a sheet without an image background
            Write(Path.Combine(dir, "sheet1.xml"), w =>
            {
                w.WriteStartElement("Sheet");
                w.WriteAttributeString("Version", "1");
                w.WriteAttributeString("sizex", "800");
                w.WriteAttributeString("sizey", "600");
                w.WriteStartElement("Properteis");
                w.WriteEndElement();
                w.WriteStartElement("Objects");
                w.WriteEndElement();
                w.WriteStartElement("Groups");
                w.WriteEndElement();
                w.WriteEndElement();
            });

            // Sheet.Create resolves the file name against the cabinet's BaseDirectory; a bare
            // Cabinet with only that property set is enough for one sheet.
            var sheet = Sheet.Create("sheet1.xml", new Cabinet { BaseDirectory = dir });
            Assert.Null(sheet.backGround);
            Assert.Equal(800, sheet.sizeX);
            Assert.Equal(600, sheet.sizeY);
        }
    }
}
