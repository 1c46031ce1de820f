/*
 * Checks PdfFileAccess.Import by writing a minimal PDF by hand, importing it at 144 dpi and
 * reading the image size straight out of the resulting PNG header. It then checks that DeleteFiles
 * removes the imported file and that Import returns false for a missing file.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.SHPenData.Types;
using Xunit;

namespace ElnoVo.Tests
{
    public class PdfImportTests
    {
        /// <summary>A one-page PDF (200 x 100 points) with a black square.</summary>
        private static void WritePdf(string path)
        {
            // The stream fills a 50 x 50 square at (20,20) in black; its Length is the character
            // count, which equals the byte count because the file is written as ASCII.
            string content = "0 0 0 rg 20 20 50 50 re f";
            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 200 100] /Contents 4 0 R >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                // Each object's offset is recorded before the object is appended, because the xref
                // table must give the byte position where every object starts; with ASCII text,
                // the StringBuilder length is that byte offset.
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            // The table begins with object 0, the fixed free entry, so it has one more entry than
            // there are objects (5 here); each offset is written as ten digits, as the PDF xref
            // format requires.
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            File.WriteAllText(path, pdf.ToString(), Encoding.ASCII);
        }

        [Fact]
        public void PdfPageComesInAsPngImage()
        {
            string pdf = Path.Combine(Path.GetDirectoryName(StoreHelper.NewDbPath()), "in.pdf");
            WritePdf(pdf);
            var access = new PdfFileAccess() { Resolution = 144 };
            Assert.True(access.Import(pdf));

            string[] files = access.GetImportFileList();
            Assert.Single(files);
            byte[] png = File.ReadAllBytes(files[0]);
            // Every PNG file starts with the byte 0x89 followed by the ASCII letters PNG.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { png[0], png[1], png[2], png[3] });
            // IHDR width and height: 200 x 100 points at 144 dpi
            Assert.Equal(400, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
            // IHDR holds width at bytes 16-19 and height at bytes 20-23, big-endian: 200 points x
            // 144 / 72 gives 400, and 100 points gives 200.
            Assert.Equal(200, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);
            access.DeleteFiles();
            Assert.False(File.Exists(files[0]));
            Assert.False(new PdfFileAccess().Import(pdf + ".missing"));
        }
    }
}
