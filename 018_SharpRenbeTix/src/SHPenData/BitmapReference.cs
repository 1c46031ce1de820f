/*
 * An image that stays on disk. Only its path is kept, along with the type, pixel size and DPI read
 * once at construction, and each request for the bitmap decodes the file again. Saving copies the
 * file unchanged when the requested type matches the recorded type, and otherwise decodes and
 * re-encodes it. onBackupData copies the file into a backup folder and then points FilePath at the
 * copy, so later reads and saves use the backup.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Security.Cryptography;
using System.Text;
using Sharp.RenbeTix.SHPenData.Types;
using System.Security;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenUtility;

namespace Sharp.RenbeTix.SHPenData
{
	/// <summary>
	/// ディスクにあるファイルから作るBitmap
	/// </summary>
    [Serializable]
	public class BitmapReference : BitmapData
	{
		#region フィールド
        /// <summary>ファイルパス</summary>
        String _filePath;

		/// <summary>画像タイプ</summary>
		FileTypes _type;

		/// <summary>画像のサイズ（ピクセルで表す）</summary>
		Size _size;

		/// <summary>Dpi</summary>
		double _dpiX;

		/// <summary>Dpi</summary>
		double _dpiY;
		#endregion

		#region プロパティ

		/// <summary>保存ファイル名</summary>
		public string FileName
		{
			// Derived from the current path, so it changes when onBackupData repoints FilePath.
			get { return Path.GetFileName(_filePath); }
		}

        /// <summary>ファイルパス</summary>
        public String FilePath
        {
            get { return _filePath; }
            // 固定したいと思ったが、後方互換のため。
            internal set { _filePath = value; } 
        }
		#endregion

		#region コンストラクタ
		/// <summary>
		/// ディスクにある画像から作る
		/// </summary>
		/// <param name="filePath">画像ファイルのパス</param>
		public BitmapReference(string filePath)
		{
			FilePath = filePath;
			//プロパティを取得
			ImageProperties properties = ImageUtility.GetImageProperties(filePath);

			// Null properties means the file could not be read as a supported image. The object is
			// still created, with Unknown type, empty size and DotsPerInch DPI.
			if (properties != null)
			{
				_type = properties.Type;
				_size = properties.Size;
				// DPI is taken from the first decoded frame.
				_dpiX = properties.Decoder.Frames[0].DpiX;
				_dpiY = properties.Decoder.Frames[0].DpiY;
			}
			else 
            {   //サポートされている情報はとれない
                _type = FileTypes.Unknown;
				_size = Size.Empty;
				//Windows標準のdpi
				_dpiX = DotsPerInch.X;
				_dpiY = DotsPerInch.X;
			}
		}
		#endregion

		#region メソッド
		/// <summary>
		/// ファイルパスから画像を作ります。
		/// </summary>
		/// <returns>成功すると画像が、失敗するとnull</returns>
		protected override BitmapImage onGetBitmap()
		{ return ImageUtility.ConvertFromFile(FilePath); }
		/// <summary>
		/// ファイルパスから画像を作ります。
		/// </summary>
		/// <returns>成功すると画像が、失敗するとnull</returns>
		protected override BitmapSource onGetScaledBitmap(double scale)
		{
			// The decode size is the recorded pixel size times scale, so a 1000×500 image at scale
			// 0.2 is requested at 200×100.
			Size originalSize = onGetPixelSize();
			return ImageUtility.ConvertFromFile(
				FilePath, new Size(
					originalSize.Width * scale,
					originalSize.Height * scale));
		}

		/// <summary>
		/// 画像データのタイプを取得します。
		/// </summary>
		/// <returns>画像データのタイプ</returns>
		protected override FileTypes onGetImageType() { return _type; }

		/// <summary>
		/// 画像のサイズを取得します。
		/// </summary>
		/// <returns>画像のサイズ</returns>
		protected override Size onGetPixelSize() { return _size; }

		/// <summary>
		/// ディスプレイ横DPI(X横)
		/// </summary>
		protected override double onDpiX() { return _dpiX; }
		/// <summary>
		/// ディスプレイ縦DPI(Y縦)
		/// </summary>
		protected override double onDpiY() { return _dpiY; }
		/// <summary>
		/// オリジナルのバックアップ
		/// </summary>
		protected override void onSave(string path, FileTypes fileType)
		{
			// When the formats match, the file bytes are copied unchanged, which avoids a decode
			// and re-encode.
			if (ImageType == fileType)
            {
				ImageUtility.CopyImage(this.FilePath, path);
			}
            else
            {
				//違う場合はあきらめてメモリ使用して保存
				BitmapEncoder encoder = ImageUtility.EncodeFactory(fileType);
				ImageUtility.SaveImage(path, onGetBitmap(), encoder);
			}
		}
		/// <summary>
		/// オリジナルの拡大版の保存
		/// </summary>
		protected override void onSave(string path, FileTypes fileType, double scale)
		{
			if (ImageType == fileType) {
				ImageUtility.CopyImage(this.FilePath, path, scale);
			} else {
				//違う場合はあきらめてメモリ使用して保存
				BitmapEncoder encoder = ImageUtility.EncodeFactory(fileType);
				ImageUtility.SaveImage(path, onGetBitmap(), encoder, scale);
			}
		}
		/// <summary>
		/// ファイルを再度、書き込む。
		/// </summary>
		/// <param name="directory"></param>
		/// <param name="prefix"></param>
		protected override void onBackupData(string directory, string prefix)
		{
			// Any exception from the checks or the copy is passed to SHPenException.Get and is not
			// rethrown from this method.
			try
			{
				// An empty path or a file that no longer exists is skipped, and FilePath is left
				// unchanged.
				if (!string.IsNullOrEmpty(this.FilePath) && 
                    File.Exists(this.FilePath)) {
					// The backup name is the prefix followed by the original file name. With
					// prefix "p_" and file a.png, the copy is p_a.png inside directory.
					string filePath = Path.Combine(directory, prefix +
						Path.GetFileName(this.FilePath));
					//画像は無加工でコピーしてよい
					ImageUtility.CopyImage(this.FilePath, filePath);
					// Updated only after the copy, so if the copy throws, the object still refers
					// to the original file.
					this.FilePath = filePath;
				}
			}
			catch (Exception err) { SHPenException.Get(err); }
		}
		#endregion
	}
}
