/*
 * Ties an image object kept through BaseObject to bitmap files in the folder of NoteDataPath: a
 * full image and an optional trimmed image, found by the names in the base's ImageFileName and
 * TrimedFileName. Creating from ImageData first clears earlier files for the object's ID, then
 * saves the full image, then saves the trimmed one. For each file, readers get either a
 * BitmapReference or a BitmapEntity, chosen by isReference. When no trimmed file is recorded,
 * TrimedImage instead clips the full image to TrimedRect in memory, and DeleteTrimImage sends
 * later reads back to that path.
 */
using System.IO;
using System.Windows;

using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenDataAccess;
using Sharp.RenbeTix.SHPenUtility;

namespace Sharp.RenbeTix.SHPenObject
{
    /// <summary>
    /// 画像ｵﾌﾞｼﾞｪｸﾄ
    /// </summary>
    internal class ImageObject : BaseObject
    {
        public ImageObject(DataConnection connection, ObjectId id, ObjectDetail item)
            : base(connection, id, item)
        {
        }

        /// <summary>
        /// Both saves build file names from ID.Value, so they rely on the base constructor having
        /// set ID. SaveImage runs first because it clears files matching this ID's trimmed-name
        /// form before the trimmed image is written.
        /// </summary>
        public ImageObject(DataConnection connection, PageId parent, ImageData data, ObjectId id = null)
            : base(connection, parent, data, ObjectTypes.Image, id)
        {
            SaveImage(data);
            SaveTrimImage(data.TrimedImage, data.GetTrimedFileName(ID.Value.ToString(), false));
        }

        /// <summary>
        /// ｵﾌﾞｼﾞｪｸﾄのﾌｧｲﾙ形式
        /// </summary>
        public FileTypes Format
        {
            // The file format is stored in the base's integer AuxType and cast to and from
            // FileTypes.
            get { return (FileTypes)this.AuxType; }
            set { this.AuxType = (int)value; }
        }

        /// <summary>
        /// 画像ﾃﾞｰﾀ
        /// </summary>
        public BitmapData Image { get { return LoadImage(true); } }

        /// <summary>
        /// 切抜き画像ﾃﾞｰﾀ
        /// </summary>
        public BitmapData TrimedImage
        {
            get
            {
                //  ﾌｧｲﾙは無い場合

                //  画像のみのﾃﾞｰﾀから生成
                var bitmap = LoadTrimImage(true);
                // Null means TrimedFileName is blank, so the trimmed image is rebuilt by clipping
                // the full image to TrimedRect with the image's own encoder. The result is not
                // written to disk, and it stays null when there is no full image or the conversion
                // returns null.
                if (bitmap == null)
                {
                    var data = this.Image;
                    if (data != null)
                    {
                        var image = ImageUtility.ConvertFromBitmapSource(data.Clip(TrimedRect), data.Encoder);
                        bitmap = (image == null) ? null : new BitmapEntity(image);
                    }
                }
                return bitmap;
            }
        }

        /// <summary>
        /// ﾌｧｲﾙ名
        /// </summary>
        private new string ImageFileName { get { return  base.ImageFileName; }  }

        /// <summary>
        /// ﾌｧｲﾙ名
        /// </summary>
        private new string TrimedFileName { get { return base.TrimedFileName; } set { base.TrimedFileName = value; } }

        /// <summary>
        /// ﾃﾞｰﾀを取得
        /// </summary>
        /// <param name="isReference"></param>
        /// <returns></returns>
        public override BaseData GetData(bool isReference = true)
        {
            var image = LoadImage(isReference);
            var timage = LoadTrimImage(isReference);
            // The same isReference value is used for both loads, so the full and trimmed bitmaps
            // come back in the same form.
            return new ImageData(ObjectRect, Magnification, Rotation, Opacity, Order, CreateDate, TrimedRect, image, timage);
        }

        /// <summary>
        /// ﾌｧｲﾙ保存
        /// </summary>
        /// <param name="data"></param>
        private string SaveImage(ImageData data)
        {
            // Earlier files for this ID are removed first, using the true-flag forms of both the
            // image and the trimmed names, before any new image is written.
            var name = ID.Value.ToString();

            //  ﾌｧｲﾙ削除
            var folder = Path.GetDirectoryName(NoteDataPath);
            DataUtility.DeleteFiles(folder, data.GetImageFileName(name, true));
            DataUtility.DeleteFiles(folder, data.GetTrimedFileName(name, true));

            //  画像ﾌｧｲﾙ
            var filename = string.Empty;
            if (data.Image != null)
            {
                filename = data.GetImageFileName(name, false);
                if (!string.IsNullOrWhiteSpace(filename))
                {
                    //  末尾に名称を加算
                    var fullname = Path.Combine(folder, filename);

                    data.Image.Save(fullname);
                    // After saving, data.Image is replaced with a BitmapReference to the saved
                    // path, so the caller's ImageData now points at the file. The method returns
                    // the file name, or an empty string when there was no image or the name was
                    // blank.
                    data.Image = new BitmapReference(fullname);
                }
            }
            return filename;
        }

        /// <summary>
        /// 切抜き保存
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="filename"></param>
        public void SaveTrimImage(BitmapData bitmap, string filename)
        {
            // A null bitmap or a blank name leaves both the disk and TrimedFileName untouched.
            // Otherwise any existing file at the path is deleted before saving, and the name is
            // recorded only after Save returns, which is where LoadTrimImage will look.
            if ((bitmap != null) && !string.IsNullOrWhiteSpace(filename))
            {
                var fullname = Path.Combine(Path.GetDirectoryName(NoteDataPath), filename);
                DataUtility.DeleteFile(fullname);
                bitmap.Save(fullname);
                this.TrimedFileName = filename;
            }
        }

        /// <summary>
        /// 切抜きﾌｧｲﾙ削除
        /// </summary>
        /// <returns></returns>
        public bool DeleteTrimImage()
        {
            var filename = this.TrimedFileName;
            // Returns false and does nothing when no trimmed name is recorded. Clearing the name
            // makes TrimedImage fall back to clipping the full image.
            if (!string.IsNullOrWhiteSpace(filename))
            {
                DataUtility.DeleteFile(Path.Combine(Path.GetDirectoryName(NoteDataPath), filename));
                this.TrimedFileName = string.Empty;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 切抜きﾌｧｲﾙを取得
        /// </summary>
        /// <param name="isReference"></param>
        /// <returns></returns>
        private BitmapData LoadTrimImage(bool isReference = true)
        {
            BitmapData bitmap = null;
            var filename = TrimedFileName;
            // A blank name yields null; isReference picks between a BitmapReference and a
            // BitmapEntity built from the same full path.
            if (!string.IsNullOrWhiteSpace(filename))
            {
                var fullname = Path.Combine(Path.GetDirectoryName(NoteDataPath), filename);
                if (isReference)
                {
                    bitmap = new BitmapReference(fullname);
                }
                else
                {
                    bitmap = new BitmapEntity(fullname);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// 画像ﾌｧｲﾙを取得
        /// </summary>
        /// <param name="isReference"></param>
        /// <returns></returns>
        private BitmapData LoadImage(bool isReference = true)
        {
            BitmapData bitmap = null;
            var filename = ImageFileName;
            // Follows the same folder and isReference rule as LoadTrimImage; a blank ImageFileName
            // gives null, which Image and GetData pass on.
            if (!string.IsNullOrWhiteSpace(filename))
            {
                var fullname = Path.Combine(Path.GetDirectoryName(NoteDataPath), filename);
                if (isReference)
                {
                    bitmap = new BitmapReference(fullname);
                }
                else
                {
                    bitmap = new BitmapEntity(fullname);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// TrimedRect is the clip area TrimedImage uses when no trimmed file exists, and GetData
        /// also passes it into ImageData.
        /// </summary>
        public Rect GetTrimedRect() { return TrimedRect; }

        public void SetTrimedRect(Rect rect) { TrimedRect = rect; }
    }
}
