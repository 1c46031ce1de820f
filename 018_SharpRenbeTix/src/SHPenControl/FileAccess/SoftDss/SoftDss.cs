using System;
using System.IO;
using System.Threading;
using Sharp.JALMETRA.SoftDSS;

namespace Sharp.RenbeTix.SHPenControl.FileAccess.SoftDss
{
    /// <summary>
    /// The two jobs the note export asks of the SoftDSS engine (021), through SoftDssControl:
    /// analysing the note's original PDF so pages can be written back into it, and turning an
    /// .spm page description into a PDF. A job runs on the engine's queue; these calls wait for it.
    /// </summary>
    internal class SoftDss
    {
        /// <summary>Engine result for a file that cannot be read or written.</summary>
        public const int FileAccessError = 2013;

        /// <summary>How long a job may take before it is cancelled.</summary>
        private static readonly TimeSpan JobTimeout = TimeSpan.FromMinutes(10);

        /// <summary>
        /// True when the engine analyses the PDF without error and returns one result per page, so
        /// the export may write its pages back into that PDF.
        /// </summary>
        public bool CanPdfAnalyze(string pdfPath, string outDirectory, int pageCount)
        {
            if (!File.Exists(pdfPath) || pageCount <= 0)
            {
                return false;
            }
            Directory.CreateDirectory(outDirectory);
            uint pages;
            int result = RunJob(pdfPath, Path.Combine(outDirectory, "analyze.pdf"), outDirectory, FunctionMode.ImageAnalyzeReturn, out pages);
            return result == 0 && pages == pageCount;
        }

        /// <summary>
        /// Converts the .spm file to a PDF. Returns 0 on success, else the engine's error code
        /// (2013 for a file access error).
        /// </summary>
        public int Run(string spmPath, string pdfPath, string tempPath)
        {
            if (!File.Exists(spmPath))
            {
                return FileAccessError;
            }
            uint pages;
            int result = RunJob(spmPath, pdfPath, tempPath, FunctionMode.All_Off, out pages);
            if (result == 0 && !File.Exists(pdfPath))
            {
                result = FileAccessError;
            }
            return result;
        }

        private int RunJob(string input, string output, string tempFolder, FunctionMode mode, out uint pages)
        {
            pages = 0;
            using (var control = new SoftDssControl())
            using (var finished = new ManualResetEvent(false))
            {
                uint total = 0;
                control.InitInputParams();
                control.InitCommonParams();
                control.InitPropertyParams();
                control.ModeFunc = mode;
                control._SDSS.ProgressEventHandler += (sender, e) =>
                {
                    control.DSS_ProgressEvent(sender, e);
                    total = e.TotalPageNumber;
                    if (e.Status == CoreStatus.Finalization || e.Status == CoreStatus.Canceled || e.ErrorCode != 0)
                    {
                        finished.Set();
                    }
                };

                int jobId = 0;
                int result = control.Execute(input, output, tempFolder, ref jobId);
                if (result != 0)
                {
                    return result;
                }
                // The engine writes the output and ends the job only on Fin.
                control.Fin(jobId);
                if (!finished.WaitOne(JobTimeout))
                {
                    control.Cancel(jobId);
                    return FileAccessError;
                }
                pages = total;
                if (control.State == CoreStatus.Canceled && control.Error == 0)
                {
                    return FileAccessError;
                }
                return control.Error;
            }
        }
    }
}
