/*
 * Splits a PDF into per-page image files through MuPdf, and builds PDFs from note pages through
 * SpmConverter and SoftDss. Import fills OutFiles and records the source and resolution;
 * GetImportFileList and DeleteFiles work on that state, so they need a successful Import first.
 * Exporting takes two calls with the same tmpPath. The static ExportConvert recreates the
 * SpmConverter and AppConvert folders and returns the converted data. The instance method Export
 * then writes spm.spm, runs SoftDss into a randomly named PDF, copies it to outPath and removes
 * the temporary folders.
 */
using System;
using System.Linq;
using System.Text;
using Sharp.RenbeTix.SHPenControl.FileAccess;
using Sharp.RenbeTix.SHPenDataAccess;
using System.IO;
using Sharp.RenbeTix.SHPenUtility;
using Sharp.RenbeTix.SHPenControl.FileAccess.SoftDss;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenControl.FileAccess.SpmConverter;
using Sharp.RenbeTix.SHPenControl.FileAccess.SpmConverter.Data;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace Sharp.RenbeTix.SHPenControl
{
    class PdfFileAccess
    {

		protected string[] OutFiles;

		protected FileTypes Type;
		protected string OriginFile;
        public double Resolution { get; set; }

        public PdfFileAccess()
            : base()
        {
            this.Resolution = -1;
            this.OutFiles = null;
            this.Type = FileTypes.Unknown;
            this.OriginFile = null;
        }

        /// <summary>
        /// 指定したファイルを分解し、ページごとの画像ファイルとして保存する
        /// </summary>
        /// <param name="filePath"></param>
        public bool Import( string filePath )
        {
            MuPdf muPdf = new MuPdf();
            bool result = false;

            // -1 means no resolution was set, so MuPdf keeps its default. After a successful
            // import, Resolution is set to the value MuPdf actually used.
            if( Resolution != -1 )
            {
                muPdf.Resolution = Resolution;
            }

            this.OutFiles = muPdf.Expantion( filePath, null );

            // A null or empty page list returns false. OutFiles still holds what Expantion
            // returned, but OriginFile and Type keep their previous values.
            if (OutFiles != null && this.OutFiles.Count() != 0)
            {
                result = true;
                this.OriginFile = filePath;
                this.Type = FileTypes.Png;
                this.Resolution = muPdf.Resolution;
            }

            return result;
        }

        /// <summary>
        /// インポートしたファイル一覧を取得
        /// </summary>
        public string[] GetImportFileList()
        {
            return this.OutFiles;
        }

        /// <summary>
        /// インポートしたファイルを削除
        /// </summary>
        public void DeleteFiles()
        {
            DataUtility.DeleteFiles( this.OutFiles );
        }

        public static object ExportConvert(Note note, Collection<PageId> pageIds, string tmpPath, BitmapSource transparentBoardBackgroundImage)
        {
            // Any folder left over from an earlier export under tmpPath is deleted with its
            // contents and recreated empty.
            var spmConverterPath = Path.Combine(tmpPath, "SpmConverter");
            if (Directory.Exists(spmConverterPath))
            {
                Directory.Delete(spmConverterPath, true);
            }
            Directory.CreateDirectory(spmConverterPath);

            var appConvertPath = Path.Combine(tmpPath, "AppConvert");
            if (Directory.Exists(appConvertPath))
            {
                Directory.Delete(appConvertPath, true);
            }
            Directory.CreateDirectory(appConvertPath);

            var WriteBack = SHPenController.GetInstance().GetBasicInfoData().IsPdfWriteBack;
            bool pdfWriteBackFlag = false;
            // Write-back is only turned on when the note is flagged for it and
            // SoftDss.CanPdfAnalyze accepts the note's original file for the given page count.
            if (note.IsPDFWriteBack)
            {
                SoftDss softdss = new SoftDss();
                if (softdss!=null)
                {
                    pdfWriteBackFlag = softdss.CanPdfAnalyze(Path.Combine(NoteManager.CreateNoteFolderPath(note.GetNoteId() ), note.GetData().OriginalFileName), appConvertPath, pageIds.Count);
                }
            }

            SpmConverter converter = new SpmConverter();
            return converter.Convert(note, pageIds, tmpPath, spmConverterPath, pdfWriteBackFlag, transparentBoardBackgroundImage);
        }

        public void Export(string outPath, string tmpPath, object data)
        {
            // data must be the SpmDoc returned by ExportConvert, and the SpmConverter folder that
            // call created under tmpPath must still exist; otherwise a Parameter error is thrown.
            if (data is SpmDoc)
            {
                var spmOutPath = Path.Combine(tmpPath, "SpmConverter");
                if (!Directory.Exists(spmOutPath))
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }
                var spmPath = Path.Combine(spmOutPath, "spm.spm");

                var spmData = (SpmDoc)data;

                var spmconverter = new SpmConverter();
                spmconverter.Export(spmData, spmPath);

                var pdfPath = Path.Combine(tmpPath, Path.GetRandomFileName() + ".pdf");

                //pdfが存在していればここで消しとく
                DataUtility.DeleteFile(pdfPath);

                var softdss = new SoftDss();
                var result = softdss.Run(spmPath, pdfPath, tmpPath);

                // 0 means success. Result code 2013 is reported as a FileAccess error, and any
                // other nonzero code as a Parameter error; on those paths the temporary folders
                // are left in place.
                if (result != 0)
                {
                    if (result == 2013)
                    {
                        throw new SHPenException(SHPenException.Errors.FileAccess);
                    }
                    else
                    {
                        throw new SHPenException(SHPenException.Errors.Parameter);
                    }
                }

                //pdfを書き戻し
                var pdfCopyPath = pdfPath;
                var outPdfPath = outPath;
                // outPath is overwritten, and then the temporary PDF is removed.
                File.Copy(pdfCopyPath, outPdfPath, true);
                DataUtility.DeleteFile(pdfCopyPath);

                //一時ディレクトリ削除
                var tmp = Path.Combine(tmpPath, "AppConvert");
                // AppConvert is removed only if it is present; the SpmConverter folder was already
                // confirmed to exist at the start.
                if (Directory.Exists(tmp)) Directory.Delete(tmp, true);
                Directory.Delete(spmOutPath, true);
            }
            else
            {
                throw new SHPenException( SHPenException.Errors.Parameter );
            }
        }
    }
}
