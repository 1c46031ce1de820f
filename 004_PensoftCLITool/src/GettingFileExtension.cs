/*
 * Turns the command-line mode and target path into an output path for each note. The constructor
 * fixes the output type. Each InitializeFileExtension call, made once per note, picks an extension
 * and suffix from the note's background and has InitializefilePath build the path and delete any
 * file already there. The counter advances for white notes only, so their names are numbered in
 * call order.
 */
using Sharp.RenbeTix.SHPenData.Types;
using System;
using System.IO;

namespace PensoftCLITool
{
    public class GettingFileExtension
    {
        private string extensionType = string.Empty;
        private const string FILEINDEX_SWSX = "1";
        private const string FILEINDEX_SWSO = "o";
        private string filePath = string.Empty;
        /// <summary>
        /// Counts white notes: the first gets no suffix, and later ones get -2, -3 and so on.
        /// </summary>
        private int fileIndex = 1;      
        public string SavingFilePath { get; set; }
        public FileTypes TypeofFile { get; set; }
        public GettingFileExtension(string[] args)
        {
            // Only -savepdf or /savepdf, in any letter case, selects PDF; every other first
            // argument falls through to the board format.
            switch (args[0].ToString().ToLower())
            {
                case "-savepdf":
                case "/savepdf":
                    this.TypeofFile = FileTypes.Pdf;
                    break;
                case "-saveswsx":
                case "/saveswsx":
                default:
                    this.TypeofFile = FileTypes.Swsx;
                    break;
            }
            filePath = args[1].ToString();
        }
        public void InitializeFileExtension(BackgroundTypes backgroundTypes)
        {
            string fileIndexValue;
            switch (backgroundTypes)
            {
                case BackgroundTypes.White:
                    // Example with target C:\out\board.pdf in PDF mode: the first white note goes
                    // to C:\out\board.pdf and the second to C:\out\board-2.pdf.
                    fileIndexValue = this.fileIndex.ToString() == FILEINDEX_SWSX ? string.Empty : this.fileIndex.ToString();
                    this.extensionType = FileTypes.Pdf == this.TypeofFile ? ".pdf" : ".swsx";
                    this.InitializefilePath(fileIndexValue);
                    this.fileIndex++;
                    break;
                case BackgroundTypes.Transparent:
                    // Transparent notes get -o in PDF mode, or the .swso extension otherwise, with
                    // no counter, so every transparent note maps to the same path. Other
                    // background types change neither the extension nor SavingFilePath.
                    fileIndexValue = FileTypes.Pdf == this.TypeofFile ? FILEINDEX_SWSO : string.Empty;
                    this.extensionType = FileTypes.Pdf == this.TypeofFile ? ".pdf" : ".swso";
                    this.InitializefilePath(fileIndexValue);
                    break;
            }
        }
        private void InitializefilePath(string fileIndexValue)
        {           
            fileIndexValue = string.IsNullOrEmpty(fileIndexValue) ? string.Empty : "-" + fileIndexValue;
            // Any extension on the given path is replaced, and a path without a directory gives a
            // name relative to the current directory.
            SavingFilePath = string.Format(@"{0}{1}{2}{3}", string.IsNullOrEmpty(Path.GetDirectoryName(filePath)) ? string.Empty : Path.GetDirectoryName(filePath) + @"\", Path.GetFileNameWithoutExtension(filePath), fileIndexValue, this.extensionType);
            // A file already at this path is removed before the save, including one written for an
            // earlier note.
            if (File.Exists(SavingFilePath))
            {
                File.Delete(SavingFilePath);
            }
        }

    }
}
