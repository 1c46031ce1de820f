using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace TalreTo
{
    /// <summary>
    /// Scans the watch folder and collects the images that arrived or changed since they were
    /// last handed on, and the handed-on images that have gone since. Images already in the
    /// folder when the watcher starts are not handed on.
    /// </summary>
    public class MakeFileList
    {
        /// <summary>
        /// One Note element of file.xml: the images to import and the files that were deleted.
        /// </summary>
        public class ImportNote
        {
            public List<FileInfo> ImageFiles = new List<FileInfo>();
            public List<FileInfo> DeleteFiles = new List<FileInfo>();
        }

        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".tif", ".tiff" };

        private readonly string watchPath;
        // Length and write time of each image at the last scan.
        private Dictionary<string, Tuple<long, DateTime>> lastScan = new Dictionary<string, Tuple<long, DateTime>>();
        private readonly HashSet<string> handedOn = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> pending = new List<string>();
        private readonly List<string> deleted = new List<string>();

        /// <summary>
        /// The notes of the last GetContents/GetAllFiles; empty when there is nothing to send.
        /// </summary>
        public List<ImportNote> Note = new List<ImportNote>();

        /// <summary>
        /// True when the last scan found an image added, changed or removed.
        /// </summary>
        public bool IsChanged;

        public MakeFileList(string path)
        {
            watchPath = path;
            lastScan = scan();
            foreach (string file in lastScan.Keys)
                handedOn.Add(file);
        }

        /// <summary>
        /// Hands on what is pending once the folder has stopped changing: while images are still
        /// being written (IsChanged), Note stays empty.
        /// </summary>
        public void GetContents()
        {
            update();
            Note = IsChanged ? new List<ImportNote>() : takePending();
        }

        /// <summary>
        /// Hands on everything pending, whether or not the folder is still changing.
        /// </summary>
        public void GetAllFiles()
        {
            update();
            Note = takePending();
        }

        /// <summary>
        /// Writes file.xml for 018's ImportImageXML from MainWindow.writeXML.
        /// </summary>
        internal static void WriteXML(string filePath, XmlWriterSettings settings, List<ImportNote> notes, string pasteType, string alignType)
        {
            try
            {
                using (FileStream outFile = File.Create(filePath))
                {
                    using (XmlWriter writer = XmlWriter.Create(outFile, settings))
                    {
                        // Write the Xml declaration.
                        writer.WriteStartDocument();

                        // Write Root Element
                        writer.WriteStartElement("Images");
                        writer.WriteAttributeString("paste", pasteType);
                        writer.WriteAttributeString("align", alignType);

                        if (notes != null)
                        {
                            foreach (var note in notes)
                            {
                                // Write Document Element
                                writer.WriteStartElement("Note");

                                foreach (var file in note.ImageFiles)
                                {
                                    // Write Node Element
                                    writer.WriteStartElement("Image");
                                    writer.WriteAttributeString("path", file.FullName);
                                    writer.WriteEndElement();
                                }
                                foreach (var file in note.DeleteFiles)
                                {
                                    // Write Node Element
                                    writer.WriteStartElement("delete");
                                    writer.WriteAttributeString("path", file.FullName);
                                    writer.WriteEndElement();
                                }

                                // Write close Document Element.
                                writer.WriteEndElement();
                            }
                        }

                        // Write close root Element.
                        writer.WriteEndElement();

                        // Write the XML to file and close the writer.
                        writer.Flush();
                    }
                    outFile.Close();
                }
            }
            catch (Exception e)
            {
                // Errors end the method quietly, so callers cannot tell whether the list was
                // written.
                return;
            }
        }

        private Dictionary<string, Tuple<long, DateTime>> scan()
        {
            Dictionary<string, Tuple<long, DateTime>> files = new Dictionary<string, Tuple<long, DateTime>>(StringComparer.OrdinalIgnoreCase);
            if (!Directory.Exists(watchPath))
                return files;
            foreach (FileInfo fi in new DirectoryInfo(watchPath).GetFiles())
            {
                if (ImageExtensions.Contains(fi.Extension.ToLowerInvariant()))
                    files[fi.FullName] = Tuple.Create(fi.Length, fi.LastWriteTimeUtc);
            }
            return files;
        }

        private void update()
        {
            Dictionary<string, Tuple<long, DateTime>> current = scan();
            IsChanged = false;

            foreach (KeyValuePair<string, Tuple<long, DateTime>> file in current)
            {
                Tuple<long, DateTime> before;
                if (lastScan.TryGetValue(file.Key, out before) && before.Equals(file.Value))
                    continue;
                IsChanged = true;
                if (!pending.Contains(file.Key))
                    pending.Add(file.Key);
            }
            foreach (string file in lastScan.Keys.Where(f => !current.ContainsKey(f)).ToList())
            {
                IsChanged = true;
                pending.Remove(file);
                if (handedOn.Remove(file))
                    deleted.Add(file);
            }
            lastScan = current;
        }

        private List<ImportNote> takePending()
        {
            List<ImportNote> notes = new List<ImportNote>();
            if (pending.Count == 0 && deleted.Count == 0)
                return notes;

            ImportNote note = new ImportNote();
            foreach (string file in pending.OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                note.ImageFiles.Add(new FileInfo(file));
                handedOn.Add(file);
            }
            foreach (string file in deleted)
                note.DeleteFiles.Add(new FileInfo(file));
            pending.Clear();
            deleted.Clear();
            notes.Add(note);
            return notes;
        }
    }
}
