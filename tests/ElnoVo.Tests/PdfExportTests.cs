/*
 * Checks PdfFileAccess.Export without the drawing path. Pages are injected into a SpmDoc by
 * reflection, each backed by a small blank image file, and the exported PDF's raw text is then
 * searched with regular expressions. Each page's MediaBox must use the point size given to that
 * page. Each image must be written as an 8-bit RGB DCTDecode stream with its pixel size, whether
 * its source was PNG or JPEG.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.SHPenControl.FileAccess.SpmConverter.Data;
using Xunit;

namespace ElnoVo.Tests
{
    public class PdfExportTests
    {
        // SpmDoc lists pages only as ConvertSpm draws them (WPF); the test lists its own images.
        private static void AddPage(SpmDoc doc, string dir, string name, ImageFormat format, int width, int height, double pointWidth, double pointHeight)
        {
            string file = Path.Combine(dir, name);
            using (var bitmap = new Bitmap(width, height))
            {
                bitmap.Save(file, format);
            }
            // SpmPage is a non-public nested type, so it is created by reflection. Its public
            // Image, Width and Height fields are set by name, and the page is appended to the
            // private pages field, which must implement IList.
            Type type = typeof(SpmDoc).GetNestedType("SpmPage", BindingFlags.NonPublic);
            object page = Activator.CreateInstance(type);
            type.GetField("Image").SetValue(page, file);
            type.GetField("Width").SetValue(page, pointWidth);
            type.GetField("Height").SetValue(page, pointHeight);
            ((IList)typeof(SpmDoc).GetField("pages", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(doc)).Add(page);
        }

        [Fact]
        public async Task PngAndJpegPagesEachBecomeAPdfPageWithTheirImage()
        {
            string tmp = Path.GetDirectoryName(StoreHelper.NewDbPath());
            // The page images go in an SpmConverter subfolder of the folder later passed to Export
            // as its second argument.
            string spmDir = Path.Combine(tmp, "SpmConverter");
            Directory.CreateDirectory(spmDir);
            var doc = new SpmDoc();
            // Pixel and point sizes differ (40 x 20 pixels on a 30 x 15 point page), so the
            // MediaBox check and the image-size check each show which of the two sizes was used.
            AddPage(doc, spmDir, "tmp0.png", ImageFormat.Png, 40, 20, 30, 15);
            AddPage(doc, spmDir, "tmp1.jpg", ImageFormat.Jpeg, 30, 60, 22.5, 45);
            string pdf = Path.Combine(tmp, "out.pdf");

            // Off xunit's synchronization context: the engine's request worker would hold the test open.
            Task export = Task.Run(() => new PdfFileAccess().Export(pdf, tmp, doc));
            // If the 30-second delay wins WhenAny, the test fails instead of hanging; the
            // following await rethrows any exception from Export.
            Assert.Same(export, await Task.WhenAny(export, Task.Delay(30000)));
            await export;

            string text = File.ReadAllText(pdf);
            Assert.Equal(new[] { "30 15", "22.5 45" }, Regex.Matches(text, @"/MediaBox \[0 0 ([\d.]+ [\d.]+)\]").Cast<Match>().Select(m => m.Groups[1].Value));
            Assert.Equal(new[] { "40 /Height 20", "30 /Height 60" }, Regex.Matches(text, @"/Width (\d+ /Height \d+) /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode").Cast<Match>().Select(m => m.Groups[1].Value));
        }
    }
}
