// STAND-IN for the native SoftDSS engine (the SoftDssApp_* functions of the engine DLLs that the
// C++/CLI wrapper was linked against, and the CRT/kernel32 helpers it called through Module1).
// The engine itself is not rebuilt here. This plain stand-in lets the wrapper's code run: it
// reads each page file, reports its size and orientation, keeps the page and a preview copy, and
// writes the pages into a simple PDF (JPEG pages embedded as images, other pages as blank A4
// pages; an .spm page set gives one page per PNG or JPEG image it lists, at its size). No OCR,
// deskew or crop is done. Critical sections are .NET monitors, new/delete are
// Marshal.AllocHGlobal/FreeHGlobal.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml;

namespace Sharp.JALMETRA.SoftDSS
{
    /// <summary>
    /// Static forwarders to SoftDssApp_Main_NativeMethods, the entry points through which LogFile
    /// and SoftDSS reach memory, locks and engine limits.
    /// </summary>
    internal static unsafe class Module1
    {
        public static void* @new(uint size)
        {
            return SoftDssApp_Main.SoftDssApp_Main_NativeMethods.@new(size);
        }

        public static void delete(void* p)
        {
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.delete(p);
        }

        public static void InitializeCriticalSection(_RTL_CRITICAL_SECTION* cs)
        {
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.InitializeCriticalSection(cs);
        }

        public static void DeleteCriticalSection(_RTL_CRITICAL_SECTION* cs)
        {
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.DeleteCriticalSection(cs);
        }

        /// <summary>
        /// The call blocks until the monitor behind cs-&gt;LockHandle is free. The same thread may
        /// enter again, and each Enter needs a matching Leave.
        /// </summary>
        public static void EnterCriticalSection(_RTL_CRITICAL_SECTION* cs)
        {
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(cs);
        }

        public static void LeaveCriticalSection(_RTL_CRITICAL_SECTION* cs)
        {
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(cs);
        }

        public static int SoftDssApp_GetProcessMaxPage()
        {
            return SoftDssApp_Main.SoftDssApp_Main_NativeMethods.SoftDssApp_GetProcessMaxPage();
        }
    }

    internal static class SoftDssApp_Main
    {
        internal static unsafe class SoftDssApp_Main_NativeMethods
        {
            /// <summary>
            /// These strings are allocated once in unmanaged memory and not freed here, so the
            /// pointers the GetVersion and GetSupportedLangs functions return stay valid for the
            /// process lifetime.
            /// </summary>
            private static readonly IntPtr s_mainVersion = Marshal.StringToHGlobalUni("SoftDssApp_Main 1.11.0.0");
            private static readonly IntPtr s_inHandlerVersion = Marshal.StringToHGlobalUni("SoftDssApp_InHandler 1.11.0.0");
            private static readonly IntPtr s_outGenVersion = Marshal.StringToHGlobalUni("SoftDssApp_OutGen 1.11.0.0");
            /// <summary>
            /// Each language tag sits on its own line, and every line ends in \r\n, the last one
            /// included.
            /// </summary>
            private static readonly IntPtr s_languages = Marshal.StringToHGlobalUni("ja-JP\r\nen-US\r\nde-DE\r\nfr-FR\r\nzh-CN\r\n");

            public static void* @new(uint size)
            {
                // AllocHGlobal does not clear the memory. The loop below zeroes it, so structs
                // allocated here start with all fields 0.
                IntPtr p = Marshal.AllocHGlobal((int)size);
                byte* b = (byte*)p.ToPointer();
                for (uint i = 0; i < size; i++)
                {
                    b[i] = 0;
                }
                return b;
            }

            public static void delete(void* p)
            {
                // A null pointer is ignored, as delete of null is.
                if (p != null)
                {
                    Marshal.FreeHGlobal(new IntPtr(p));
                }
            }

            public static void InitializeCriticalSection(_RTL_CRITICAL_SECTION* cs)
            {
                // Unmanaged memory cannot reference a managed object. The struct therefore stores
                // the IntPtr of a GCHandle that keeps the lock object alive.
                cs->LockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(new object()));
            }

            public static void DeleteCriticalSection(_RTL_CRITICAL_SECTION* cs)
            {
                // The handle is zeroed after it is freed, so a second delete does nothing.
                if (cs->LockHandle != IntPtr.Zero)
                {
                    GCHandle.FromIntPtr(cs->LockHandle).Free();
                    cs->LockHandle = IntPtr.Zero;
                }
            }

            public static void EnterCriticalSection(_RTL_CRITICAL_SECTION* cs)
            {
                Monitor.Enter(GCHandle.FromIntPtr(cs->LockHandle).Target);
            }

            public static void LeaveCriticalSection(_RTL_CRITICAL_SECTION* cs)
            {
                Monitor.Exit(GCHandle.FromIntPtr(cs->LockHandle).Target);
            }

            public static void Sleep(uint milliseconds)
            {
                Thread.Sleep((int)milliseconds);
            }

            /// <summary>
            /// Starts an empty list of pending jobs; the returned head is 0 (no job).
            /// </summary>
            public static int CreatePendingJobHead(void* pendingJob)
            {
                // The pointer is not used. A head of 0 stands for an empty list.
                return 0;
            }

            public static int SoftDssApp_GetProcessMaxPage()
            {
                // The engine limit is fixed at 1000 pages.
                return 1000;
            }

            public static char* SoftDssApp_GetVersion()
            {
                return (char*)s_mainVersion.ToPointer();
            }

            public static char* SoftDssApp_InHandlerGetVersion()
            {
                return (char*)s_inHandlerVersion.ToPointer();
            }

            public static char* SoftDssApp_OutGenGetVersion()
            {
                return (char*)s_outGenVersion.ToPointer();
            }

            public static char* SoftDssApp_GetSupportedLangs(char* baseDir)
            {
                return (char*)s_languages.ToPointer();
            }

            public static string ToManagedString(_PathBuffer* buffer)
            {
                // new string(char*) reads up to the first '\0' in the buffer.
                return new string(buffer->Text);
            }

            public static void FromManagedString(_PathBuffer* buffer, string value)
            {
                // The copy is capped at 519 characters, leaving the 520th slot for the terminator.
                // A 600-character path is stored as its first 519 characters.
                int n = Math.Min(value.Length, 519);
                for (int i = 0; i < n; i++)
                {
                    buffer->Text[i] = value[i];
                }
                buffer->Text[n] = '\0';
            }

            /// <summary>
            /// Handles one input page. It reads the page's size, reports it upright and not blank;
            /// unless only the stub is asked for, it keeps the page as outFilename and a copy as
            /// PreviewImage in the temp folder. 2013 means the input can't be read.
            /// </summary>
            public static int SoftDssApp_Main(char* outFilename, char* outBinFilename, char* inFilename,
                char* inBase, char* temp, SoftDssApp_InfoCtrl* ptsParm)
            {
                // The whole page file is read into memory, and a read failure returns 2013.
                string input = new string(inFilename);
                byte[] data;
                try
                {
                    data = File.ReadAllBytes(input);
                }
                catch (Exception)
                {
                    return 2013;
                }

                int width, height;
                // Formats other than PNG and JPEG report a size of 0 x 0.
                ReadImageSize(data, out width, out height);
                ptsParm->usPageWidth = (ushort)width;
                ptsParm->usPageHeight = (ushort)height;
                // A rotation of 0 gives orientation 1, and any other rotation value is copied as
                // it is. For example, 3 gives 3.
                ptsParm->usPageOrient = (ushort)(ptsParm->ucRotation == 0 ? 1 : ptsParm->ucRotation);
                // Only an empty file counts as blank.
                ptsParm->ucPageAttribute = (byte)(data.Length == 0 ? PageAttributeCode.PageAttribute_Blank : PageAttributeCode.PageAttribute_NonBlank);
                // In stub-only mode the call returns after filling size, orientation and
                // attribute, and writes no files.
                if (ptsParm->usStubOnly != 0)
                {
                    return 0;
                }

                try
                {
                    string output = new string(outFilename);
                    Directory.CreateDirectory(Path.GetDirectoryName(output));
                    File.WriteAllBytes(output, data);
                    string tempDir = new string(temp);
                    Directory.CreateDirectory(tempDir);
                    // The preview keeps the input's extension: scan.png becomes PreviewImage.png,
                    // replacing any earlier preview in that folder.
                    File.WriteAllBytes(Path.Combine(tempDir, "PreviewImage" + Path.GetExtension(input)), data);
                }
                catch (Exception)
                {
                    return 2013;
                }
                return 0;
            }

            /// <summary>
            /// A page of the PDF: its image, the folder that may hold its rotation.txt, and its size
            /// in points from an .spm page set (0 when the image's own size is used).
            /// </summary>
            private class OutPage
            {
                public string Image;
                public string Folder;
                public double Width;
                public double Height;
            }

            /// <summary>
            /// Writes the pages kept under pagesDir (folders P0001, P0002, ... each with one page
            /// file and perhaps a rotation.txt of "rotation skew") into outFilename as a PDF, with
            /// the creator and producer (when not empty) and, when asked, the creation date. A kept
            /// .spm page set (018's SpmConverter) stands for the page images it lists, in order.
            /// </summary>
            public static int SoftDssApp_OutGen(char* outFilename, char* pagesDir, char* pdfCreator, char* pdfProducer,
                SoftDssApp_InfoCtrl* ptsParm)
            {
                try
                {
                    List<OutPage> pages = new List<OutPage>();
                    // The ordinal sort puts folders in page order as long as their numbers have
                    // the same width, so P0002 comes before P0010.
                    string[] dirs = Directory.GetDirectories(new string(pagesDir), "P????");
                    Array.Sort(dirs, StringComparer.Ordinal);
                    foreach (string dir in dirs)
                    {
                        // Only the first matching page file in each folder is used.
                        string[] files = Directory.GetFiles(dir, "page.*");
                        if (files.Length > 0 && string.Equals(Path.GetExtension(files[0]), ".spm", StringComparison.OrdinalIgnoreCase))
                        {
                            XmlDocument spm = new XmlDocument();
                            spm.Load(files[0]);
                            foreach (XmlElement page in spm.SelectNodes("/Spm/Page"))
                            {
                                // Every page from one .spm shares its folder, and so one
                                // rotation.txt. Sizes are parsed with the invariant culture, so
                                // "595.5" reads the same on any locale. A missing attribute
                                // throws, which ends in 2013.
                                pages.Add(new OutPage { Image = ((XmlElement)page.SelectSingleNode("Image")).GetAttribute("file"), Folder = dir,
                                    Width = double.Parse(page.GetAttribute("width"), CultureInfo.InvariantCulture),
                                    Height = double.Parse(page.GetAttribute("height"), CultureInfo.InvariantCulture) });
                            }
                        }
                        else if (files.Length > 0)
                        {
                            // Width and Height stay 0, so WritePdf takes the size from the image.
                            pages.Add(new OutPage { Image = files[0], Folder = dir });
                        }
                    }
                    StringBuilder info = new StringBuilder();
                    // A string whose first character is the terminator adds no entry.
                    if (pdfCreator[0] != '\0')
                    {
                        info.Append(" /Creator (").Append(new string(pdfCreator)).Append(")");
                    }
                    if (pdfProducer[0] != '\0')
                    {
                        info.Append(" /Producer (").Append(new string(pdfProducer)).Append(")");
                    }
                    // Any nonzero mode adds the local time in PDF date form, D: followed by 14
                    // digits.
                    if (ptsParm->ucModePdfCreationDate != 0)
                    {
                        info.Append(" /CreationDate (D:").Append(DateTime.Now.ToString("yyyyMMddHHmmss")).Append(")");
                    }
                    WritePdf(new string(outFilename), pages, info.ToString());
                }
                catch (Exception)
                {
                    // Any failure returns 2013, including a bad .spm, a bad rotation.txt or an
                    // unreadable image. The PDF may be left partly written.
                    return 2013;
                }
                return 0;
            }

            private static void ReadImageSize(byte[] d, out int width, out int height)
            {
                width = 0;
                height = 0;
                // In a PNG, the IHDR width and height are big-endian at bytes 16 to 23, so more
                // than 24 bytes are needed.
                if (d.Length > 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
                {
                    width = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                    height = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                    return;
                }
                // A JPEG starts with FF D8. The loop walks the segments that follow.
                if (d.Length > 4 && d[0] == 0xFF && d[1] == 0xD8)
                {
                    int i = 2;
                    // The walk stops at a byte that does not start a marker, or when fewer than
                    // ten bytes are left.
                    while (i + 9 < d.Length && d[i] == 0xFF)
                    {
                        byte marker = d[i + 1];
                        // The segment length counts its own two bytes but not the marker.
                        int len = (d[i + 2] << 8) | d[i + 3];
                        // For SOF0 to SOF2, one precision byte follows the length, then height and
                        // width, each big-endian.
                        if (marker >= 0xC0 && marker <= 0xC2)
                        {
                            height = (d[i + 5] << 8) | d[i + 6];
                            width = (d[i + 7] << 8) | d[i + 8];
                            return;
                        }
                        // This skips to the next marker. An APP0 at i = 2 with length 16 moves i
                        // to 20.
                        i += 2 + len;
                    }
                }
            }

            /// <summary>A PNG page re-encoded as JPEG (the PDF embeds JPEG only); other data as it is.</summary>
            private static byte[] PngToJpeg(byte[] data)
            {
                // Non-PNG data is returned unchanged, and WritePdf decides afterwards whether it
                // is a JPEG.
                if (data.Length < 4 || data[0] != 0x89 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
                {
                    return data;
                }
                using (MemoryStream input = new MemoryStream(data))
                using (System.Drawing.Image image = System.Drawing.Image.FromStream(input))
                using (MemoryStream output = new MemoryStream())
                {
                    // System.Drawing decodes the PNG and saves it again in JPEG form.
                    image.Save(output, System.Drawing.Imaging.ImageFormat.Jpeg);
                    return output.ToArray();
                }
            }

            private static void WritePdf(string path, List<OutPage> pages, string info)
            {
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    // offsets[n - 1] holds the byte position of object n, which the xref table
                    // needs.
                    List<long> offsets = new List<long>();
                    Action<string> text = s => { byte[] b = Encoding.ASCII.GetBytes(s); fs.Write(b, 0, b.Length); };
                    // begin pads the list with zeros up to n, then records where object n starts.
                    Action<int> begin = n => { while (offsets.Count < n) offsets.Add(0); offsets[n - 1] = fs.Position; text(n + " 0 obj\n"); };

                    text("%PDF-1.4\n");
                    int pageCount = pages.Count;
                    // Objects: 1 catalog, 2 page tree, then per page: page, contents, image.
                    StringBuilder kids = new StringBuilder();
                    for (int i = 0; i < pageCount; i++)
                    {
                        // Each page's object number steps by three: 3, 6, 9 and so on.
                        kids.Append(3 + i * 3).Append(" 0 R ");
                    }
                    begin(1);
                    text("<< /Type /Catalog /Pages 2 0 R >>\nendobj\n");
                    begin(2);
                    text("<< /Type /Pages /Kids [" + kids + "] /Count " + pageCount + " >>\nendobj\n");
                    for (int i = 0; i < pageCount; i++)
                    {
                        // Page index 1 uses object 6 for the page, 7 for its contents and 8 for
                        // its image.
                        int pageObj = 3 + i * 3;
                        byte[] data = PngToJpeg(File.ReadAllBytes(pages[i].Image));
                        int rotate = 0;
                        string rotationFile = Path.Combine(pages[i].Folder, "rotation.txt");
                        if (File.Exists(rotationFile))
                        {
                            // The first number in rotation.txt, minus 1, times 90: "2 0" gives 90
                            // and "1 5" gives 0.
                            rotate = (int.Parse(File.ReadAllText(rotationFile).Split(' ')[0]) - 1) * 90;
                        }
                        int w, h;
                        ReadImageSize(data, out w, out h);
                        // Only a JPEG whose size could be read is drawn. Any other page is left
                        // blank.
                        bool jpeg = data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8 && w > 0 && h > 0;
                        // The size comes from the .spm first, then from the JPEG's pixels taken as
                        // points, and otherwise 595 x 842, which is A4 in points.
                        string pw = pages[i].Width > 0 ? pages[i].Width.ToString(CultureInfo.InvariantCulture) : jpeg ? w.ToString() : "595";
                        string ph = pages[i].Height > 0 ? pages[i].Height.ToString(CultureInfo.InvariantCulture) : jpeg ? h.ToString() : "842";
                        // The cm operator scales the image's unit square to the full page.
                        string content = jpeg ? "q " + pw + " 0 0 " + ph + " 0 0 cm /Im0 Do Q\n" : "";
                        begin(pageObj);
                        text("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + pw + " " + ph + "] /Rotate " + rotate + " /Contents " + (pageObj + 1) + " 0 R"
                            + (jpeg ? " /Resources << /XObject << /Im0 " + (pageObj + 2) + " 0 R >> >>" : "") + " >>\nendobj\n");
                        begin(pageObj + 1);
                        // The text is ASCII, so content.Length in characters equals the stream
                        // length in bytes.
                        text("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream\nendobj\n");
                        begin(pageObj + 2);
                        // The image object is written even for a blank page (as null), keeping
                        // three objects per page so the numbering above holds.
                        if (jpeg)
                        {
                            text("<< /Type /XObject /Subtype /Image /Width " + w + " /Height " + h
                                + " /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode /Length " + data.Length + " >>\nstream\n");
                            // The raw JPEG bytes are the stream, and DCTDecode tells readers to
                            // decode them as JPEG.
                            fs.Write(data, 0, data.Length);
                            text("\nendstream\nendobj\n");
                        }
                        else
                        {
                            text("null\nendobj\n");
                        }
                    }
                    // The info object follows the last page object: with two pages, objects 1 to 8
                    // exist and info is 9.
                    int infoObj = offsets.Count + 1;
                    begin(infoObj);
                    text("<<" + info + " >>\nendobj\n");
                    long xref = fs.Position;
                    // Entry 0 is the free list head, so the table and /Size count one more than
                    // the objects: 10 for 9 objects.
                    text("xref\n0 " + (offsets.Count + 1) + "\n0000000000 65535 f \n");
                    foreach (long o in offsets)
                    {
                        // Each xref entry is exactly 20 bytes: a 10-digit offset, a 5-digit
                        // generation, "n" and the line end.
                        text(o.ToString("D10") + " 00000 n \n");
                    }
                    // startxref gives the byte position of the xref table recorded above.
                    text("trailer\n<< /Size " + (offsets.Count + 1) + " /Root 1 0 R /Info " + infoObj + " 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
                }
            }
        }
    }
}
