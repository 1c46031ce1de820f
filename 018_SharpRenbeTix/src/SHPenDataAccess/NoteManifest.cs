/*
 * Reads and writes the index.xml manifest of one note folder and the PNG preview images stored
 * beside it. Instance methods work on the folder given to the constructor. Read parses the
 * manifest into a NoteXml, and Write replaces it with the output of NoteXml.ToXml. The preview
 * methods save, load and clear page and bookmark thumbnails, whose file names come from the two
 * static name helpers. The static ReadNoteId and UpdateNoteId work on a manifest in any folder and
 * touch only the ID attribute of its Note element, without building a NoteXml.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.Drawing;
using Sharp.RenbeTix.SHPenUtility;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;

namespace Sharp.RenbeTix.SHPenDataAccess
{
	/// <summary>
	/// メモ管理クラス
	/// </summary>
	internal class NoteManifest : IDisposable
	{
		#region 定数

		/// <summary>
		/// 設定ファイル名
		/// </summary>
		public const string ManifestFileName = "index.xml";

		#endregion

		#region フィールド

		/// <summary>
		/// ファイルパス
		/// </summary>
		private string directory;

		/// <summary>
		/// 設定ファイルパス
		/// </summary>
		private string path { get { return Path.Combine(directory,ManifestFileName); } }
		#endregion

		/// <summary>
		/// 新しいインスタンスを初期化する。
		/// </summary>
		/// <param name="directory">メモのフォルダ</param>
		public NoteManifest(string directory) { this.directory = directory; }
		#region メソッド
		/// <summary>
		/// ファイルから読み込みます。
		/// </summary>
		/// <returns>読み込んだ情報</returns>
		public NoteXml Read(int index = 0)
        {
			// A missing manifest is reported as FileNotFound before XDocument.Load is tried.
			if(!File.Exists(path))
            {
				throw new SHPenException(SHPenException.Errors.FileNotFound);
			}
			//ファイル解析
			return new NoteXml(XDocument.Load(path), directory, index);
		}
		/// <summary>
		/// xmlをmanifestファイルに書き込む
		/// </summary>
		/// <param name="noteXml"></param>
		/// <returns></returns>
		public void Write(NoteXml noteXml, string dbName)
        {
			//１度ファイルを消す
			DataUtility.DeleteFile(path);
			// The old manifest is deleted first and the new one is saved to the same path, with
			// dbName written as the Contents attribute of the Note element.
			noteXml.ToXml(dbName).Save(path);
		}
		/// <summary>
		/// プレビューのファイル名を作る
		/// </summary>
		/// <param name="id">ページID</param>
		public static string GetPreviewFileName(PageId id) { return ImageUtility.GetFileName(NoteXml.PreviewPrefix, id.Value.ToString(), NoteXml.PreviewExtention); }
		/// <summary>
		/// プレビューのファイル名を作る
		/// </summary>
		/// <param name="id">ページID</param>
		public static string GetBookMarkPreviewFileName(PageId id, int bookMarkIndex) { return String.Format("{0}{1}_{2}{3}", NoteXml.PreviewPrefixBookMark, id.Value, bookMarkIndex, NoteXml.PreviewExtention); }
		/// <summary>メモのプレビューを保存する。</summary>
		public void SavePreview(PageId id, BitmapSource preview,System.Drawing.Size saveThumbnailSize)
		{
			// A null preview is ignored, and any existing preview file is left in place.
			if (preview != null)
			{
				string filename = GetPreviewFileName(id);
				string path = System.IO.Path.Combine(directory, filename);
				// AdjstMaxScale derives a scale from the preview's pixel size and the thumbnail
				// bound, and the image is saved as PNG at that scale.
				double scale = ImageUtility.AdjstMaxScale(preview.PixelWidth, preview.PixelHeight, new System.Windows.Size(saveThumbnailSize.Width, saveThumbnailSize.Height));
				ImageUtility.SaveImage(path, preview, ImageUtility.EncodeFactory(FileTypes.Png), scale);
			}
		}
		/// <summary>メモのしおりプレビューを保存する。</summary>
		public void SaveBookMarkPreview(PageId id, BitmapSource preview, System.Drawing.Size saveThumbnailSize, int bookMarkIndex)
		{
			if (preview != null)
			{
				// Bookmark preview names are BM_, the page ID, an underscore, the bookmark index
				// and .png. Page 12 with index 3 gives BM_12_3.png, so each bookmark of a page
				// gets its own file.
				string path = System.IO.Path.Combine(directory, GetBookMarkPreviewFileName(id, bookMarkIndex));
				double scale = ImageUtility.AdjstMaxScale(preview.PixelWidth, preview.PixelHeight, new System.Windows.Size(saveThumbnailSize.Width, saveThumbnailSize.Height));
				ImageUtility.SaveImage(path, preview, ImageUtility.EncodeFactory(FileTypes.Png), scale);
			}
		}
		//画像読み出し
		/// <summary>メモのプレビューを読み込みます。</summary>
		/// <param name="id">ページID</param>
		public BitmapImage LoadPreview(PageId id)
		{
			string filename = GetPreviewFileName(id);
			string path = Path.Combine(directory, filename);
			BitmapImage ret = null;

			// Returns null when the page has no preview file, instead of throwing.
			if (File.Exists(path))
			{
				ret = ImageUtility.ConvertFromFile(path);
			}
			return ret;
		}
		/// <summary>メモのしおりプレビューを読み込みます。</summary>
		/// <param name="id">ページID</param>
		public BitmapImage LoadBookMarkPreview(PageId id, int bookMarkIndex)
		{
			string filename = GetBookMarkPreviewFileName(id, bookMarkIndex);
			string path = Path.Combine(directory, filename);
			BitmapImage ret = null;

			if (File.Exists(path))
			{
				ret = ImageUtility.ConvertFromFile(path);
			}
			return ret;
		}

		/// <summary>プレビューの画像を読み込む。</summary>
		public BitmapImage LoadPreview(string filename)
		{
			// Null, empty or whitespace names return null. Any other name is loaded from this
			// folder without checking that the file exists.
			if (!string.IsNullOrWhiteSpace(filename))
			{
				return ImageUtility.ConvertFromFile(Path.Combine(directory, filename));
			}
			return null;
		}

		/// <summary>メモのプレビューを削除する。</summary>
		public void ClearPreview()
		{
			//ファイル削除
			string filter = ImageUtility.GetFileName(NoteXml.PreviewPrefix, "*", NoteXml.PreviewExtention);
			// The filter comes from the same name helper as the page previews, with * in place of
			// the page ID, so matching preview files in this folder are deleted.
			DataUtility.DeleteFiles(Directory.GetFiles(directory, filter));
		}

		#endregion

		#region 静的メソッド

		/// <summary>メモを識別するIDを読み取ります。</summary>
		/// <returns>メモID</returns>
		public static string ReadNoteId(string directory)
		{
			string path = Path.Combine(directory, ManifestFileName);
			if (!File.Exists(path))
			{
				throw new SHPenException(SHPenException.Errors.FileNotFound);
			}
			// XElement.Load returns the root element, so this finds the Note child of the root and
			// returns the value of its ID attribute.
			return XElement.Load(path).Element(NoteXml.Tag.Note.ToString()).Attribute(NoteXml.Attr.ID.ToString()).Value;
		}

		/// <summary>メモを識別するIDを更新します。</summary>
		/// <returns>メモID</returns>
		public static string UpdateNoteId(string directory, string id)
		{
			//ファイル解析
			string path = Path.Combine(directory, ManifestFileName);
			if (!File.Exists(path))
			{
				throw new SHPenException(SHPenException.Errors.FileNotFound);
			}
			// Only the ID attribute is changed, and the rest of the manifest is saved back as it
			// was loaded.
			XElement document = XElement.Load(path);
			//要素の取得
			document.Element(NoteXml.Tag.Note.ToString()).Attribute(NoteXml.Attr.ID.ToString()).Value = id;
			//更新したので保存する
			document.Save(path);
			// Returns the id it was given, not a value read back from the file.
			return id;
		}

		#endregion

		#region Disposeパタン
		/// <summary>
		/// もういらなくなったxmlのリソースを解放する。
		/// </summary>
		public void Dispose() { }
		#endregion
	}
}
