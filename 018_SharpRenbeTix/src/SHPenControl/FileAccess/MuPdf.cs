using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Docnet.Core;
using Docnet.Core.Models;

namespace Sharp.RenbeTix.SHPenControl.FileAccess
{
    /// <summary>
    /// Rasterises the pages of a PDF into PNG files (one per page) for PDF import. The pages are
    /// rendered by PDFium through Docnet.Core and flattened onto white.
    /// </summary>
    internal class MuPdf
    {
        /// <summary>Rendering resolution in dots per inch.</summary>
        public double Resolution { get; set; }

        public MuPdf()
        {
            Resolution = 150;
        }

        /// <summary>
        /// Renders every page of pdfPath to page0001.png, page0002.png, … in outDirectory (a new
        /// temporary folder when null). Returns the files in page order, or null when the PDF
        /// cannot be read.
        /// </summary>
        public string[] Expantion(string pdfPath, string outDirectory)
        {
            if (string.IsNullOrEmpty(pdfPath) || !File.Exists(pdfPath) || Resolution <= 0)
            {
                return null;
            }
            if (string.IsNullOrEmpty(outDirectory))
            {
                outDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            }
            Directory.CreateDirectory(outDirectory);

            var files = new List<string>();
            try
            {
                using (var reader = DocLib.Instance.GetDocReader(pdfPath, new PageDimensions(Resolution / 72.0)))
                {
                    for (int i = 0; i < reader.GetPageCount(); i++)
                    {
                        using (var page = reader.GetPageReader(i))
                        {
                            string file = Path.Combine(outDirectory, string.Format("page{0:D4}.png", i + 1));
                            WritePng(file, page.GetImage(), page.GetPageWidth(), page.GetPageHeight());
                            files.Add(file);
                        }
                    }
                }
            }
            catch (Exception)
            {
                foreach (var file in files)
                {
                    File.Delete(file);
                }
                return null;
            }
            return files.Count == 0 ? null : files.ToArray();
        }

        /// <summary>Writes BGRA pixels as an RGB PNG, blending transparent parts onto white.</summary>
        private static void WritePng(string path, byte[] bgra, int width, int height)
        {
            byte[] raw = new byte[(width * 3 + 1) * height];
            int o = 0;
            for (int y = 0; y < height; y++)
            {
                raw[o++] = 0; // filter: none
                for (int x = 0; x < width; x++)
                {
                    int i = (y * width + x) * 4;
                    int a = bgra[i + 3];
                    raw[o++] = (byte)((bgra[i + 2] * a + 255 * (255 - a)) / 255);
                    raw[o++] = (byte)((bgra[i + 1] * a + 255 * (255 - a)) / 255);
                    raw[o++] = (byte)((bgra[i] * a + 255 * (255 - a)) / 255);
                }
            }

            using (var file = new FileStream(path, FileMode.Create, System.IO.FileAccess.Write))
            {
                file.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                var header = new MemoryStream();
                WriteInt(header, width);
                WriteInt(header, height);
                header.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5); // 8 bit, RGB
                WriteChunk(file, "IHDR", header.ToArray());
                WriteChunk(file, "IDAT", Zlib(raw));
                WriteChunk(file, "IEND", new byte[0]);
            }
        }

        private static byte[] Zlib(byte[] data)
        {
            var output = new MemoryStream();
            output.WriteByte(0x78);
            output.WriteByte(0x9C);
            using (var deflate = new DeflateStream(output, CompressionMode.Compress, true))
            {
                deflate.Write(data, 0, data.Length);
            }
            uint a = 1, b = 0;
            foreach (byte d in data)
            {
                a = (a + d) % 65521;
                b = (b + a) % 65521;
            }
            WriteInt(output, (int)((b << 16) | a));
            return output.ToArray();
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            WriteInt(stream, data.Length);
            byte[] typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
            stream.Write(typeBytes, 0, 4);
            stream.Write(data, 0, data.Length);
            uint crc = Crc(Crc(0xFFFFFFFF, typeBytes), data) ^ 0xFFFFFFFF;
            WriteInt(stream, (int)crc);
        }

        private static uint Crc(uint crc, byte[] data)
        {
            foreach (byte d in data)
            {
                crc ^= d;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            return crc;
        }

        private static void WriteInt(Stream stream, int value)
        {
            stream.WriteByte((byte)(value >> 24));
            stream.WriteByte((byte)(value >> 16));
            stream.WriteByte((byte)(value >> 8));
            stream.WriteByte((byte)value);
        }
    }
}
