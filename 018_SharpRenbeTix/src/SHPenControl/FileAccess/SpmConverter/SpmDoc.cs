using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenUtility;

namespace Sharp.RenbeTix.SHPenControl.FileAccess.SpmConverter.Data
{
    /// <summary>
    /// The page description (.spm) the SoftDSS engine turns into a PDF: one Page element per
    /// note page with its size in points and the page drawn as a PNG in the working directory.
    /// When the note's original PDF can be written back, each page also names its source page.
    /// </summary>
    internal class SpmDoc
    {
        public const string Version = "1.0";

        private class SpmPage
        {
            public double Width;
            public double Height;
            public string Image;
            /// <summary>
            /// 1-based position of the page within pageIds, written as sourcePage only when a
            /// source PDF is named.
            /// </summary>
            public int SourcePage;
        }

        private readonly List<SpmPage> pages = new List<SpmPage>();
        private string sourcePdf;

        /// <summary>Draws each page of the note into the working directory and lists it.</summary>
        public void ConvertSpm(Note note, Collection<PageId> pageIds, bool canPdfAnalyze, BitmapSource transparentBoardBackgroundImage)
        {
            if (note == null || pageIds == null)
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }
            pages.Clear();
            // A null or empty value leaves out both the source attribute and every sourcePage
            // attribute.
            sourcePdf = canPdfAnalyze ? note.GetData().OriginalFileName : null;
            System.Windows.Threading.Dispatcher dispatcher = NoteManager.GetInstance().Dispatcher;
            int index = 0;
            foreach (PageId pageId in pageIds)
            {
                // Incremented before use, so the first listed page gets SourcePage 1.
                index++;
                Page page = note.GetPage(pageId);
                // Drawing a page builds WPF objects (its canvas), so it runs on the dispatcher thread,
                // as Note.GetPageThumbnail does; the export runs on a worker thread.
                Action draw = () =>
                {
                    page.OpenPage(true);
                    try
                    {
                        BitmapSource bitmap = page.GetDrawBitmap();
                        if (bitmap == null)
                        {
                            // A null bitmap, such as from a page with zero width or height, aborts
                            // the whole conversion; pages drawn before it stay in the list.
                            throw new SHPenException(SHPenException.Errors.Parameter);
                        }
                        BackgroundSetting background = page.GetBackGround();
                        if (background != null && background.BackgroundType == BackgroundTypes.Transparent && transparentBoardBackgroundImage != null)
                        {
                            // Only a transparent page with a background image supplied gets that
                            // image; every other page is flattened onto white.
                            bitmap = ImageUtility.GetSpecifiedBackgroundBitmapSource(bitmap, transparentBoardBackgroundImage, bitmap.DpiX, bitmap.DpiY);
                        }
                        else
                        {
                            bitmap = ImageUtility.GetWhiteBackgroundBitmapSource(bitmap, bitmap.DpiX, bitmap.DpiY);
                        }
                        string file = Path.Combine(SpmConverter.WorkingDirectory, TemporaryFile.GetTempFileNameWithoutExtension() + ".png");
                        ImageUtility.SaveImage(file, bitmap, new PngBitmapEncoder());
                        Size size = page.GetPageSize();
                        // Example: a 960 x 1280 page is listed as 720 x 960 points.
                        pages.Add(new SpmPage
                        {
                            // 96 device-independent pixels per inch, 72 points per inch
                            Width = size.Width * 72 / 96,
                            Height = size.Height * 72 / 96,
                            Image = file,
                            SourcePage = index,
                        });
                    }
                    finally
                    {
                        // Matches the OpenPage above without saving a thumbnail, even when drawing
                        // throws.
                        page.ClosePage(false);
                    }
                };
                if (dispatcher.CheckAccess())
                {
                    draw();
                }
                else
                {
                    // Invoke blocks until the page is drawn, so pages are added one at a time in
                    // pageIds order.
                    dispatcher.Invoke(draw);
                }
            }
        }

        public void InitializeWriterSettings(XmlWriterSettings settings)
        {
            // false means no byte order mark is written.
            settings.Encoding = new UTF8Encoding(false);
            settings.Indent = true;
            settings.CloseOutput = true;
        }

        public void WriteHeader(XmlWriter writer)
        {
            writer.WriteStartDocument();
            writer.WriteStartElement("Spm");
            writer.WriteAttributeString("version", Version);
            // Invariant culture keeps digits and decimal separators independent of the user's
            // locale.
            writer.WriteAttributeString("pages", pages.Count.ToString(CultureInfo.InvariantCulture));
            if (!string.IsNullOrEmpty(sourcePdf))
            {
                writer.WriteAttributeString("source", sourcePdf);
            }
        }

        public void WriteElements(XmlWriter writer)
        {
            foreach (SpmPage page in pages)
            {
                writer.WriteStartElement("Page");
                writer.WriteAttributeString("width", page.Width.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("height", page.Height.ToString(CultureInfo.InvariantCulture));
                if (!string.IsNullOrEmpty(sourcePdf))
                {
                    writer.WriteAttributeString("sourcePage", page.SourcePage.ToString(CultureInfo.InvariantCulture));
                }
                writer.WriteStartElement("Image");
                writer.WriteAttributeString("file", page.Image);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            // Closes the Spm root opened in WriteHeader.
            writer.WriteEndElement();
            writer.WriteEndDocument();
        }
    }
}
