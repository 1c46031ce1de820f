/*
 * Defines the data types for entries in an online storage listing. OnlineFileInfo and
 * OnlineFolderInfo add nothing and pass all six arguments to OnlineFileBase, so the class itself
 * marks the entry as a file or a folder. OnlineFolderInfoEx adds a create-subfolder permission and
 * a parent folder path. OnlineAttribute bundles the dates, read-only and hidden flags and an
 * extension that go with each entry.
 */
using System;
using System.Diagnostics;

namespace Sharp.DaldaDor.Data
{
    /// <summary>
    /// オンラインストレージファイルを含んだクラス
    /// </summary>
    public class OnlineFileInfo : OnlineFileBase
    {
        /// <summary>
        /// Only the type differs from the folder class; both pass the same arguments to the base in
        /// the same order.
        /// </summary>
        public OnlineFileInfo(string fileName, string path, string dispPath, string currentPath, string fileIconPath, OnlineAttribute attribute)
            : base(fileName, path, dispPath, currentPath, fileIconPath, attribute)
        {

        }
    }

    /// <summary>
    /// オンラインストレージフォルダを含んだクラス
    /// </summary>
    public class OnlineFolderInfo : OnlineFileBase
    {
        public OnlineFolderInfo(string fileName, string path, string dispPath, string currentPath, string fileIconPath, OnlineAttribute attribute)
            : base(fileName, path, dispPath, currentPath, fileIconPath, attribute)
        {

        }
    }

    /// <summary>オンラインストレージフォルダクラス(拡張用)</summary>
    public class OnlineFolderInfoEx : OnlineFolderInfo
    {
        /// <summary>子フォルダ追加権限(拡張用)</summary>
        public bool CanCreateDirectory { get; set; }

        /// <summary>親のフォルダパス（拡張用）</summary>
        public string ParentFolderPath { get; set; }

        // パラメータコンストラクタ
        public OnlineFolderInfoEx(string fileName, string path, bool canCreateDirectory, string dispPath, string currentPath, string parentPath, string fileIconPath, OnlineAttribute attribute)
            : base(fileName, path, dispPath, currentPath, fileIconPath, attribute)
        {
            // The extra values are plain settable properties, so they can change after
            // construction independently of the base data.
            CanCreateDirectory = canCreateDirectory;
            ParentFolderPath = parentPath;
        }

        /// <summary>
        /// With Conditional("DEBUG"), calls to these empty methods are removed from non-DEBUG
        /// builds, so they have no effect in any build.
        /// </summary>
        [Conditional("DEBUG")]
        private static void DebugLogEx(OnlineFolderInfoEx obj) { }
        [Conditional("DEBUG")]
        public static void DebugLog(OnlineFolderInfoEx obj) { }
    }

    /// <summary>オンラインストレージ属性を格納するクラス</summary>
    public class OnlineAttribute
    {
        /// <summary>作成日時</summary>
        public DateTime createDate;
        /// <summary>更新日時</summary>
        public DateTime updateDate;
        /// <summary>読み取り専用フラグ</summary>
        public bool isReadOnly = false;
        /// <summary>隠しファイルフラグ</summary>
        public bool isHidden = false;
        /// <summary>拡張子（ＳＤ対応でのみ使用）</summary>
        public string extention = string.Empty;

        /// <summary>
        /// Leaves both dates at default(DateTime), both flags false and the extension empty.
        /// </summary>
        public OnlineAttribute()
        {
        }

        /// <summary>コンストラクタ</summary>
        /// <param name="createdDate">作成日時</param>
        /// <param name="updatedDate">更新日時</param>
        /// <param name="isreadonly">読み込み専用フラグ</param>
        /// <param name="ishidden">隠しファイルフラグ</param>
        /// <param name="extensionValue">拡張子</param>
        public OnlineAttribute(DateTime createdDate, DateTime updatedDate, bool isreadonly, bool ishidden, string extensionValue="")
        {
            createDate = createdDate;
            updateDate = updatedDate;
            isReadOnly = isreadonly;
            isHidden = ishidden;
            // The extension defaults to an empty string when the caller omits it.
            extention = extensionValue;
        }
    }
}
