/*
 * Checks that ImportImageXML.Parse reads the root element's paste and align attributes, groups
 * Image and delete entries by Note, and returns false for a file that does not exist.
 */
using System.IO;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData.Types;
using Xunit;

namespace ElnoVo.Tests
{
    public class ImportImageXmlTests
    {
        [Fact]
        public void ParsesNotesImagesAndDeleteEntries()
        {
            string file = Path.Combine(Path.GetDirectoryName(StoreHelper.NewDbPath()), "import.xml");
            // The Image directly under Images belongs to no Note and must not show up in either
            // parsed note. The delete entry for a.png is kept in DeleteFiles, and a.png stays in
            // ImageFiles.
            File.WriteAllText(file,
                "<?xml version=\"1.0\"?><Images paste=\"object\" align=\"full\">" +
                "<Image path=\"orphan.png\"/>" +
                "<Note><Image path=\"a.png\"/><Image path=\"b.png\"/><delete path=\"a.png\"/></Note>" +
                "<Note><Image path=\"c.png\"/></Note></Images>");

            var xml = new ImportImageXML();
            Assert.True(xml.Parse(file));
            Assert.Equal(ImportImageXMLTypes.Paste.ImageObject, xml.Paste);
            Assert.Equal(ImportImageXMLTypes.Align.Full, xml.Align);
            Assert.Equal(2, xml.Note.Count);
            Assert.Equal(new[] { "a.png", "b.png" }, xml.Note[0].ImageFiles);
            Assert.Equal(new[] { "a.png" }, xml.Note[0].DeleteFiles);
            Assert.Equal(new[] { "c.png" }, xml.Note[1].ImageFiles);
            Assert.False(xml.Parse(file + ".missing"));
        }
    }
}
