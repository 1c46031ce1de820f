/*
 * Turns an in-memory Note into an SpmDoc and writes an SpmDoc out as an XML file. Convert records
 * the working directories in static fields and restarts the temporary file counter, so temporary
 * names begin again at tmp0 for each conversion. It then lets the SpmDoc build itself from the
 * note. Export lets the SpmDoc set the writer options and then write its header followed by its
 * elements.
 */
using System;
using System.IO;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using System.Xml;

namespace Sharp.RenbeTix.SHPenControl.FileAccess.SpmConverter
{
	/// <summary>
	/// SPM形式の読み込みと書き込み行います。
	/// </summary>
	internal class SpmConverter
	{
		/// <summary>
		/// 一時フォルダ作成のための作業フォルダパス名です。
		/// </summary>
		public static String WorkingBaseDirectory;

		/// <summary>
		/// 作業ディレクトリです。
		/// </summary>
		public static String WorkingDirectory;

		/// <summary>
		/// 解凍した後のファイルからドキュメントを作成します。
		/// </summary>
		/// <param name="data">SPMファイル。</param>
		/// <param name="workingBaseDirectory">作業が行われるベースディレクトリ名（終端は「\」で終わっている必要があります）。</param>
		/// <param name="workingDirectory">作業ディレクトリ名（終端は「\」で終わっている必要があります）。</param>
		public Data.SpmDoc Convert(Object data, Collection<PageId> pageIds, String workingBaseDirectory, String workingDirectory, bool canPdfAnalyze, BitmapSource transparentBoardBackgroundImage)
		{
			// Null arguments, and any data that is not a Note, are rejected with a parameter
			// error.
			if (data == null || workingBaseDirectory == null || workingDirectory == null) {
				throw new SHPenException(SHPenException.Errors.Parameter);
			}

			// These static fields are shared by every instance, and each Convert call overwrites
			// them. They are set before the Note check, so a call later rejected as a non-Note
			// still changes them.
			SpmConverter.WorkingBaseDirectory = workingBaseDirectory;
			SpmConverter.WorkingDirectory = workingDirectory;

			TemporaryFile.Start();
			
			Data.SpmDoc doc = new Data.SpmDoc();

			if (data is Note) {
				Note note = (Note)data;
				doc.ConvertSpm(note, pageIds, canPdfAnalyze, transparentBoardBackgroundImage);

			} else {
				throw new SHPenException(SHPenException.Errors.Parameter);
			}

			return doc;
		}

		/// <summary>
		/// SPMファイルを出力します。
		/// </summary>
		/// <param name="spm">SPM構造体クラス。</param>
		/// <param name="filePath">出力先。</param>
		public void Export(Data.SpmDoc spm, String filePath)
		{
			if (spm == null || filePath == null) {
				throw new SHPenException(SHPenException.Errors.Parameter);
			}

			XmlWriterSettings settings = new XmlWriterSettings();
			spm.InitializeWriterSettings(settings);

			// The using block disposes the writer even if writing throws, and the header is
			// written before the elements.
			using (XmlWriter writer = XmlWriter.Create(filePath, settings)) {
				spm.WriteHeader(writer);
				spm.WriteElements(writer);
				writer.Flush();
			}
		}
	}
}
