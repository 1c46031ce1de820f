/*
 * An image whose pixels are kept in memory as a decoded BitmapImage along with its file type,
 * instead of being read from disk on each request. It can be built from a file, from an existing
 * bitmap with or without a known type, or by deserialization. Its overrides answer size, DPI,
 * scaling and saving from that in-memory bitmap. For serialization, GetObjectData encodes the
 * bitmap into a MemoryStream stored under "BitmapData" next to "BitmapType", and the protected
 * constructor reads those two keys back and decodes the stream, so the key names must stay
 * identical in both places.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenUtility;
namespace Sharp.RenbeTix.SHPenData
{
	/// <summary>
	///バイナリから作るBitmap
	/// </summary>
    [Serializable]
    public class BitmapEntity : BitmapData, ISerializable
	{
		/// <summary>
		/// 変更は認めません。
		/// </summary>
		public readonly FileTypes type;
		/// <summary>
		/// The decoded image. It is null when the file could not be recognized or when the
		/// serialized data held no image.
		/// </summary>
		private BitmapImage bitmap;
		/// <summary>
		/// ファイルパスから作る
		/// </summary>
		/// <param name="filePath"></param>
		public BitmapEntity(string filePath)
		{
			//プロパティを取得
			ImageProperties properties = ImageUtility.GetImageProperties(filePath);

			// GetImageProperties returns null for a file it cannot read. In that case the entity
			// records Unknown with no bitmap instead of throwing.
			if (properties != null)
			{
				type = properties.Type;
				bitmap = ImageUtility.ConvertFromFile(filePath);
			}
			else
			{
				type = FileTypes.Unknown;
				bitmap = null;
			}
		}

		/// <summary>
		/// ビットマップから作る
		/// </summary>
		/// <param name="bitmap"></param>
		public BitmapEntity(BitmapImage bitmap, FileTypes type)
		{
			this.type = type;
			//このデータから画像を作ります。
			this.bitmap = bitmap;
		}

        /// <summary>
        /// ビットマップから作る
        /// </summary>
        /// <param name="bitmap"></param>
        public BitmapEntity(BitmapImage bitmap)
        {
            FileTypes ft = FileTypes.Unknown;
            // The type is read from the bitmap itself, and a null bitmap keeps Unknown.
            if (bitmap != null) { ft = ImageUtility.GetImageType(bitmap); }
            this.type = ft;
            //このデータから画像を作ります。
            this.bitmap = bitmap;
        }
		#region ISerializable メンバ

		//デシリアライズ
		protected BitmapEntity(SerializationInfo info, StreamingContext context)
		{
            if (info == null)
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }
			// The keys read here must match the ones written in GetObjectData.
			this.type = (FileTypes)info.GetValue("BitmapType",typeof(FileTypes));
            using (var stream = (MemoryStream)info.GetValue("BitmapData",typeof(MemoryStream)))
            {
                // The stream is null when the serialized object had no bitmap, and then the bitmap
                // field stays null.
                if (stream != null)
                {
                    // Rewinds the stream so decoding starts at the first byte of the encoded
                    // image, wherever the position was left.
                    stream.Position = 0;
                    //画像が破壊されていたら読み込めない
                    bitmap = ImageUtility.ConvertFromStream(stream, System.Windows.Size.Empty);
                }
            }		
		}
		//シリアライズ

		/// <summary>
		/// MSguideによる普通のシリアライズ化
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
            if (info == null) { throw new SHPenException(SHPenException.Errors.Parameter); }
		    MemoryStream data = null;
		    // With no bitmap, null is stored under BitmapData, which the deserialization
		    // constructor reads back as no image.
		    if (this.Bitmap != null)
		    {
		        data = new MemoryStream();
		        // The Encoder property of the base class picks the format, and the single frame is
		        // written into the memory stream that becomes the serialized payload.
		        BitmapEncoder encoder = this.Encoder;
                encoder.Frames.Add(BitmapFrame.Create(Bitmap));
		        encoder.Save(data);
		    }
		    info.AddValue("BitmapType", type);
		    info.AddValue("BitmapData", data);
		}

	    #endregion
		#region メソッド
		/// <summary>
		/// ビットマップから画像を作ります
		/// </summary>
		/// <returns></returns>
		protected override BitmapImage onGetBitmap() { return bitmap; }
		/// <summary>
		/// ビットマップから拡大縮小した画像を作ります
		/// </summary>
		/// <returns></returns>
		protected override BitmapSource onGetScaledBitmap(double scale)
		{
			// Scales the in-memory bitmap evenly on both axes without decoding it again. For an
			// 800×600 image, scale 0.5 gives a 400×300 source.
			return new TransformedBitmap(
				onGetBitmap(),
				new ScaleTransform(scale, scale));
		}
		/// <summary>
		/// 画像データのタイプを取得します。
		/// </summary>
		/// <returns>画像データのタイプ</returns>
		protected override FileTypes onGetImageType() { return type; }
		/// <summary>
		/// 画像のサイズを取得します。
		/// </summary>
		/// <returns>画像のサイズ</returns>
		protected override Size onGetPixelSize() { return new Size(bitmap.PixelWidth, bitmap.PixelHeight); }
		/// <summary>
		/// ディスプレイ横DPI(X横)
		/// </summary>
		protected override double onDpiX()
		{ return bitmap.DpiX; }
		/// <summary>
		/// ディスプレイ縦DPI(Y縦)
		/// </summary>
		protected override double onDpiY()
		{ return bitmap.DpiY; }
		/// <summary>
		/// オリジナルのバックアップ
		/// </summary>
		protected override void onSave(string path, FileTypes fileType)
		{
			// Re-encodes the in-memory bitmap in the requested format, since this entity has no
			// source file to copy.
			BitmapEncoder encoder = ImageUtility.EncodeFactory(fileType);
			ImageUtility.SaveImage(path, this.bitmap, encoder);
		}
		/// <summary>
		/// オリジナルの拡大版の保存
		/// </summary>
		protected override void onSave(string path, FileTypes fileType, double scale)
		{
			BitmapEncoder encoder = ImageUtility.EncodeFactory(fileType);
			ImageUtility.SaveImage(path, this.bitmap, encoder, scale);
		}
		/// <summary>
		/// ファイルを再度、書き込む。
		/// </summary>
		/// <param name="directory"></param>
		/// <param name="prefix"></param>
		protected override void onBackupData(string directory, string prefix)
		{
			//バックアップでファイルは置かない
		}
		#endregion
	}
}
