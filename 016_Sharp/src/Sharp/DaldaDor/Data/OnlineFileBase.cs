/*
 * Holds the details of one entry in a storage listing: its name, full path, the folder path shown
 * to users, the parent folder path, the icon path, and an attribute object. The dates, the
 * read-only and hidden flags and the extension are all read from that attribute object. The
 * constructor stores every value and then derives the extension from the file name. Most
 * properties are read-only, but the current folder path, the icon path and the extension can be
 * reassigned after construction.
 */
using System;
using System.IO;
using Sharp.CustomDialog.GallaVanUtility;

namespace Sharp.DaldaDor.Data
{
    /// <summary>
    /// オンラインストレージ　ファイル情報の基底クラス
    /// </summary>
    public class OnlineFileBase
    {
        protected const string LOG_TAG = "OnlineFile";

        public string FileName
        {
            get { return fileName; }
        }

        public DateTime CreateDate
        {
            get { return Attribute.createDate; }
        }

        public DateTime UpdateDate
        {
            get { return Attribute.updateDate; }
        }

        public string Path
        {
            get { return path; }
        }

        public bool IsReadOnly
        {
            get { return Attribute.isReadOnly; }
        }

        public bool IsHidden
        {
            get { return Attribute.isHidden; }
        }

        public string DisplayFolderPath
        {
            get { return dispFolderPath; }
        }

        public string CurrentFolderPath
        {
            get { return currentFolderPath; }
            // The parent folder path can be replaced after construction, unlike the full path and
            // the display path.
            set { currentFolderPath = value; }
        }

        public string FileIconPath
        {
            get { return fileIconPath; }
            set { fileIconPath = value; }

        }

        /// <summary>
        /// Reads and writes the extension kept in the attribute object, so a value set here
        /// replaces the one the constructor derived from the file name.
        /// </summary>
        public string Extention
        {
            get { return Attribute.extention; }
            set { Attribute.extention = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <param name="path">ファイルパス</param>
        /// <param name="dispPath">表示名称パス</param>
        /// <param name="currentPath">親フォルダパス</param>
        /// <param name="iconPath">ファイルアイコンの保存先パス</param>
        /// <param name="attribute">属性情報</param>
        public OnlineFileBase(string fileName, string path, string dispPath, string currentPath, string iconPath, OnlineAttribute attribute)
        {
            this.fileName = fileName;
            this.path = path;

            this.dispFolderPath = dispPath;
            this.currentFolderPath = currentPath;
            this.FileIconPath = iconPath;
            // This must be assigned before the extension step below, because that step writes into
            // this object.
            this.Attribute = attribute;

            // 拡張子をセット
            try
            {
                // HasExtension is false when the name has no dot suffix, and the extension is then
                // empty; otherwise GetExtension keeps the leading dot, so "report.txt" gives
                // ".txt". If either call throws, the extension keeps whatever value the attribute
                // already had.
                this.Attribute.extention = System.IO.Path.HasExtension(fileName) ? System.IO.Path.GetExtension(fileName) : string.Empty;
            }
            catch (Exception e)
            {
            }

        }

        /// <summary>
        /// デバッグ用のメタデータ出力（DEBUGビルドでのみ呼び出される）
        /// </summary>
        /// <param name="obj">対象のファイル情報</param>
        [System.Diagnostics.Conditional("DEBUG")]
        public static void DebugLog(OnlineFileBase obj)
        {
        }

        private string fileName;        //ファイル名
        private string path;            //参照先ファイルフルパス
        private string dispFolderPath;    //表示名称：ユーザー向け。ツールチップ等へ表示するパス
        private string currentFolderPath;   //カレントパス
        private string fileIconPath;     // ファイルアイコンの保存先パス
        private OnlineAttribute Attribute;  // 属性情報
    }
}
