/*
 * Creates and upgrades this module's SQLite database files and handles the file chores around
 * them. The Create methods make the folder, let the DAOs create their tables and stamp the
 * program's version. The Compatible methods compare a file's stored version with the program's and
 * either drop stale tables or add columns and migrate rows. DeleteFile and DeleteDirectory clear
 * read-only attributes, delete, then poll until the entry is gone or throw FileLock.
 * TextToListStyle and ListStyleToText convert between comma-separated invariant-culture numbers
 * and double lists.
 */
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenDataAccess;
using Sharp.RenbeTix.SHPenUtility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace Sharp.RenbeTix.SHPenDataAccess
{
    /// <summary>
    /// SHPenDataAccess DLL内で使用するユーティリティクラスです。
    /// データベースの作成/更新、ファイルの操作を行うメソッドがあります。
    /// </summary>
    internal class DataUtility
    {
        /// <summary>
        /// Versions written into each database's user_version by the Create and Compatible methods.
        /// </summary>
        internal const long ApplicationDataVersion = 6L;
        internal const long SearchDataVersion = 6L;
        /// <summary>
        /// Note data is one step past its first-release value (7 against 6); CompatibleNoteData
        /// performs that step.
        /// </summary>
        internal const long NoteDataVersion = 7L;
        /// <summary>
        /// Only NoteDataVersion_FirstRelease is compared against below; the app and search checks
        /// use their current versions.
        /// </summary>
        internal const long ApplicationDataVersion_FirstRelease = 6L;
        internal const long SearchDataVersion_FirstRelease = 6L;
        internal const long NoteDataVersion_FirstRelease = 6L;

        /// <summary>
        /// ファイルアクセス失敗時、再アクセスするまでのインターバル(ms)
        /// </summary>
        private const int FILE_ACCESS_RETRY_INTERVAL = 100;

        /// <summary>
        /// ファイルアクセス失敗時、実行してみる回数
        /// </summary>
        private const int FILE_ACCESS_RETRY_MAX = 50;

        /// <summary>
        /// note.dbを作成して、テーブルを作成する
        /// </summary>
        /// <param name="path">作成するnote.dbのパスを指定する</param>
        public static void CreateAppDatabase(string path)
        {
            // The folder is made first so the file's directory exists when the DAO opens the path.
            DataUtility.CreateDirectory(path);
            using (var notedetaildao = new NoteDetailDao(path))
            {
                notedetaildao.Create();
            }

            // The version is written only after Create returns, so an exception from Create leaves
            // the file unstamped.
            SyncDataController.SetVersion(path, DataUtility.ApplicationDataVersion);
        }

        /// <summary>
        /// text_search.dbを作成して、テーブルを作成する
        /// </summary>
        /// <param name="path">作成するtext_search.dbのパスを指定する</param>
        public static void CreateSearchDatabase(string path)
        {
            DataUtility.CreateDirectory(path);
            using (var textsearchdao = new TextSearchDao(path))
            {
                textsearchdao.Create();
            }

            SyncDataController.SetVersion(path, DataUtility.SearchDataVersion);
        }

        /// <summary>
        /// ・ノート識別子からファイルパスを作成して、その一箇所にだけパスを作成し、ファイルを生成する
        /// ・パス : RenbeTixフォルダ/Dairy/App_Data/Notebooks/{ノートID}/note_data.db
        /// </summary>
        /// <param name="id">NoteInfo作成/更新時使用したキー情報を指定する</param>
        public static void CreateNoteDatabase(NoteId id, string path)
        {
            DataUtility.CreateDirectory(path);
            // Read once before any DAO touches the path, so every Create call below is told
            // whether the file existed at the start, not whether an earlier DAO has just created
            // it.
            bool exists = File.Exists(path);

            using (var pagedetaildao = new PageDetailDao(id.Value.ToString(), path))
            {
                pagedetaildao.Create(exists, false);
                pagedetaildao.UpgradeToNewVersion(exists, false, PageDetail.SWSXVersion.OldVersion);
            }
            using (var bookmarkdetaildao = new BookmarkDetailDao(id.Value.ToString(), path))
            {
                bookmarkdetaildao.Create();
            }
            using (var objectdetaildao = new ObjectDetailDao(id.Value.ToString(), path))
            {
                objectdetaildao.Create(exists);
            }
            using (var endstatusdetaildao = new EndStatusDetailDao(id.Value.ToString(), path))
            {
                endstatusdetaildao.Create(exists);
            }
            // A second PageDetailDao pass runs after the other tables with the second flag true,
            // each pass followed by UpgradeToNewVersion with PageDetail.SWSXVersion.OldVersion.
            using (var pagedetaildao = new PageDetailDao(id.Value.ToString(), path))
            {
                pagedetaildao.Create(exists, true);
                pagedetaildao.UpgradeToNewVersion(exists, true, PageDetail.SWSXVersion.OldVersion);
            }
        }

        /// <summary>
        /// ・バージョンの差分から互換性を保てるように；ファイル/フォルダの削除/名前の変更をする
        /// ・短いかしれないが要望があればリスト，又は他の方式に置く
        /// </summary>
        /// <param name="previous">自動的に；現在使っているDBのバージョン情報を指定する</param>
        /// <param name="current">プログラムに埋め込まれているバージョン情報を指定する</param>
        public static void CompatibleAppData(string path, long previous, long current)
        {
            // Any file older than ApplicationDataVersion loses note_table; "if exists" makes this
            // a no-op when the table is absent. The version is then set to current in every case,
            // including a file newer than the program.
            if (previous < DataUtility.ApplicationDataVersion)
            {
                SyncDataController.Drop(path, "note_table");
            }
            SyncDataController.SetVersion(path, current);
        }

        /// <summary>
        /// 同上
        /// </summary>
        public static void CompatibleSearchData(string path, long previous, long current)
        {
            // Same rule for the search database and its searchtable.
            if (previous < DataUtility.SearchDataVersion)
            {
                SyncDataController.Drop(path, "searchtable");
            }
            SyncDataController.SetVersion(path, current);
        }

        /// <summary>
        /// 同上
        /// </summary>
        public static void CompatibleNoteData(string path, long previous, long current)
        {
            // Files older than the first release lose their three tables and return without a
            // version update, so user_version keeps its old value. For example, previous 5 stays
            // 5.
            if (previous < DataUtility.NoteDataVersion_FirstRelease)
            {
                SyncDataController.Drop(path, "page_table");
                SyncDataController.Drop(path, "object_table");
                SyncDataController.Drop(path, "end_status_table");
                return;
            }
            // A file newer than the program, such as previous 8 with current 7, throws
            // DBVersionUnknown before anything is changed.
            if (current < previous)
            {
                throw new SHPenException(SHPenException.Errors.DBVersionUnknown);
            }
            // The new version is written before the migration below, so a later open sees matching
            // versions and BaseDao doesn't call Compatible again.
            SyncDataController.SetVersion(path, current);

            /// ver.1.0.0
            if (previous <= DataUtility.NoteDataVersion_FirstRelease)
            {
                /// object_table 再編
                List<string> newcolumns = new List<string>()
                {
                    ObjectDetail.Selector.trim_left + " real not null default 0",
                    ObjectDetail.Selector.trim_top + " real not null default 0",
                    ObjectDetail.Selector.trim_right + " real not null default 0",
                    ObjectDetail.Selector.trim_bottom + " real not null default 0"
                };
                // Only a file at exactly the first-release version gets here, because older files
                // returned above, for example previous 6 with current 7. Each of the four trim
                // columns is added by its own statement and defaults to 0 for existing rows.
                SyncDataController.Alter(path, "object_table", newcolumns);

                IEnumerable<ObjectDetail> images = null;
                // Opened with a null note id only to read every row whose type is Image.
                using (var objdao = new ObjectDetailDao(null, path))
                {
                    images = objdao.SelectType((int)ObjectTypes.Image);
                }
                if (images != null)
                {
                    string folder = Path.GetDirectoryName(path);
                    foreach (var item in images)
                    {
                        BitmapData trimimage = null;
                        // Image paths stored in the row are relative to the database's folder; a
                        // missing file leaves its bitmap null.
                        string trim_path = Path.Combine(folder, item.TrimImage);
                        if (File.Exists(trim_path))
                        {
                            trimimage = new BitmapReference(trim_path);
                        }
                        BitmapData originimage = null;
                        string origin_path = Path.Combine(folder, item.Image);
                        if (File.Exists(origin_path))
                        {
                            originimage = new BitmapReference(origin_path);
                        }
                        // Rows whose original image file is missing are left as they were.
                        if (originimage != null)
                        {
                            /// Trim
                            var bmpsize = originimage.PixelSize;
                            // The trim rectangle becomes the whole original bitmap: trim_left and
                            // trim_top keep their default 0, and right and bottom take its pixel
                            // width and height.
                            item.TrimRight = bmpsize.Width;
                            item.TrimBottom = bmpsize.Height;
                            /// Scale
                            if (trimimage != null)
                            {
                                var trimsize = trimimage.PixelSize;
                                // Scale is the object's on-page width and height over the bitmap's
                                // pixel size, taken from the trimmed image when it exists and
                                // otherwise from the original.
                                item.ScaleX = (item.Right - item.Left) / trimsize.Width;
                                item.ScaleY = (item.Bottom - item.Top) / trimsize.Height;
                            }
                            else
                            {
                                item.ScaleX = (item.Right - item.Left) / bmpsize.Width;
                                item.ScaleY = (item.Bottom - item.Top) / bmpsize.Height;
                            }
                            /// UPDATE
                            using (var objdao = new ObjectDetailDao(null, path))
                            {
                                // Only the four recomputed columns are written back, one row at a
                                // time, each through a fresh DAO.
                                objdao.UpdateSync(item, new ObjectDetail.Selector[] {
                                    ObjectDetail.Selector.trim_right,
                                    ObjectDetail.Selector.trim_bottom,
                                    ObjectDetail.Selector.scale_x,
                                    ObjectDetail.Selector.scale_y
                                });
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ・必要なディレクトリが存在しない時、生成する
        /// </summary>
        /// <param name="path">作成するパスを指定する</param>
        public static void CreateDirectory(string path)
        {
            /// ファイル名を除いたパスを作成する
            string folder = Path.GetDirectoryName(path);

            // An existing folder is left alone; CreateDirectory also builds any missing parent
            // folders.
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        /// <summary>
        /// ・ファイルリストから削除する
        /// </summary>
        /// <param name="files">破棄していいファイル一覧を指定する</param>
        /// <returns>結果を返す</returns>
        public static bool DeleteFiles(string[] files)
        {
            // Every file is tried even after a failure, and each failure is logged. The result is
            // true only when all deletions succeeded; a null or empty list counts as success.
            bool result = true;

            if (files != null &&
                0 < files.Count())
            {
                foreach (var file in files)
                {
                    try
                    {
                        DataUtility.DeleteFile(file);
                    }
                    catch (Exception ex)
                    {
                        result = false;
                        Logger.Exception(ex);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// ・指定したファイルを一覧から一つづつ削除する
        /// </summary>
        /// <param name="directory">探しに行くディレクトリのパスを指定する</param>
        /// <param name="regularName">ディレクトリ内にある該当するファイル名を指定する</param>
        /// <returns>結果を返す</returns>
        public static bool DeleteFiles(string directory, string regularName)
        {
            // regularName is a wildcard pattern such as "*.tmp" matched in the top folder only.
            // GetFiles throws if the directory doesn't exist, before any deletion starts.
            return DataUtility.DeleteFiles(Directory.GetFiles(directory, regularName, SearchOption.TopDirectoryOnly));
        }

        /// <summary>
        /// ・パスから文字列を取り出して数値のリストにする
        /// ・，で区切られた文字列
        /// </summary>
        /// <param name="text">数値,数値で置かれた文字列を指定する</param>
        /// <returns>double型のリストを返す</returns>
        public static List<double> TextToListStyle(string text)
        {
            List<double> result = new List<double>();
            // Parsing stops at the first invalid entry and keeps what was read so far. For
            // example, "3, 3,x,4" gives [3, 3], and null or blank text gives an empty list.
            if (string.IsNullOrWhiteSpace(text))
            {
                return new List<double>();
            }
            foreach (string value in text.Split(','))
            {
                double x;
                bool isOK = double.TryParse(value,
                    NumberStyles.AllowLeadingWhite |
                    NumberStyles.AllowTrailingWhite |
                    NumberStyles.AllowLeadingSign |
                    NumberStyles.AllowDecimalPoint |
                    NumberStyles.AllowThousands |
                    NumberStyles.AllowExponent,
                    CultureInfo.InvariantCulture,
                    out x);
                if (isOK == false)
                {
                    break;
                }
                result.Add(x);
            }
            return result;
        }

        /// <summary>
        /// ・数値のリストから，で区切られた文字列を生成する
        /// </summary>
        /// <param name="list">double型のリストを指定する</param>
        /// <returns>数値,数値で置かれた文字列を返す</returns>
        public static string ListStyleToText(List<double> list)
        {
            string result = string.Empty;
            if (list != null)
            {
                // Invariant culture keeps the decimal point a period, so TextToListStyle can read
                // the text back on any locale. For example, [0.5, 3] gives "0.5,3", and null gives
                // an empty string.
                result = string.Join(",", list.Select(x => x.ToString(CultureInfo.InvariantCulture)));
            }
            return result;
        }

        /// <summary>
        /// ファイルアクセスが優先度の問題で失敗したとしても正常に削除完了するようにデリートする。
        /// </summary>
        /// <param name="path">対象パス</param>
        public static void DeleteFile(string path)
        {
            // ファイルが存在する
            if (File.Exists(path) == true)
            {
                // ファイルの属性を取得
                FileAttributes attrs = File.GetAttributes(path);
                if ((attrs & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    // 読み取り専用ファイルを削除できるよう、読み取り専用解除を試みる
                    attrs &= ~FileAttributes.ReadOnly;
                    File.SetAttributes(path, attrs);
                }

                // ファイルを削除
                File.Delete(path);

                // ファイルアクセスに失敗している場合を考慮してここで最大cnt回まで繰り返してみる
                int cnt = DataUtility.FILE_ACCESS_RETRY_MAX;

                // File.Delete can return before the entry disappears, so existence is polled up to
                // FILE_ACCESS_RETRY_MAX times, FILE_ACCESS_RETRY_INTERVAL ms apart (50 × 100 ms,
                // about 5 seconds). cnt reaches 0 only when every check still found the file,
                // which is what the throw below tests.
                for (; cnt > 0; cnt--)
                {
                    // ファイルが削除できた
                    if (File.Exists(path) == false)
                    {
                        break;
                    }
                    // てか僅かでも待ちを入れたら実行上もそれほどシビアな待ち合わせ到達がないはず・・・
                    Thread.Sleep(DataUtility.FILE_ACCESS_RETRY_INTERVAL); // ms
                }

                // 時間をアレだけ進めても削除できなかった場合はとりあえずExceptionを返してみる
                if (cnt <= 0)
                {
                    // ファイルを削除できなかった
                    throw new SHPenException(ElnoVo.SHPenException.Errors.FileLock);
                }
            }
        }

        /// <summary>
        /// ディレクトリ削除の不具合対応
        /// </summary>
        /// <param name="dir"></param>
        public static void DeleteDirectory(string dir)
        {
            // ディレクトリが存在すること
            if (Directory.Exists(dir) == true)
            {
                // フォルダを示すオブジェクトを生成
                DirectoryInfo dirInfo = new DirectoryInfo(dir);

                // フォルダが存在しているか
                if (dirInfo.Exists == true)
                {
                    // ファイルアクセスに失敗している場合を考慮してここで最大cnt回まで繰り返してみる
                    int cnt = DataUtility.FILE_ACCESS_RETRY_MAX;

                    // An IOException from the delete is logged and cnt is set to 0, so a FileLock
                    // is thrown for it.
                    try
                    {
                        // フォルダ内のすべてのファイル・フォルダの属性を削除
                        DataUtility.RemoveReadonlyAttribute(dirInfo);
                        // フォルダの削除
                        dirInfo.Delete(true);


                        // Delete(true) removes the contents recursively, and this loop then waits
                        // for the folder itself to vanish, with the same 50 × 100 ms limit as
                        // DeleteFile. Exceptions other than IOException, such as
                        // UnauthorizedAccessException, are not caught and reach the caller.
                        for (; cnt > 0; cnt--)
                        {
                            // フォルダが削除できた？
                            if (Directory.Exists(dir) == false)
                            {
                                break;
                            }
                            // てか僅かでも待ちを入れたら実行上もそれほどシビアな待ち合わせ到達がないはず・・・
                            Thread.Sleep(DataUtility.FILE_ACCESS_RETRY_INTERVAL); // ms
                        }
                    }
                    catch (IOException ex)
                    {
                        Logger.Exception(ex);
                        cnt = 0;
                    }

                    // 時間をアレだけ進めても削除できなかった場合はとりあえずExceptionを返してみる
                    if (cnt <= 0)
                    {
                        // フォルダを削除できなかった
                        throw new SHPenException(ElnoVo.SHPenException.Errors.FileLock);
                    }
                }
            }
        }

        /// <summary>
        /// フォルダ内のすべてのファイル・フォルダの属性を削除
        /// </summary>
        /// <param name="dirInfo">フォルダを示すオブジェクト</param>
        public static void RemoveReadonlyAttribute(DirectoryInfo dirInfo)
        {
            // 基のフォルダの属性を削除
            if ((dirInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                // Setting Normal replaces every attribute, not just ReadOnly, unlike DeleteFile,
                // which clears only that flag.
                dirInfo.Attributes = FileAttributes.Normal;
            }
            // フォルダ内のすべてのファイルの属性を削除
            foreach (FileInfo fi in dirInfo.GetFiles())
            {
                if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    fi.Attributes = FileAttributes.Normal;
                }
            }
            // フォルダ内のすべてのフォルダの属性を再帰を使って削除
            foreach (DirectoryInfo di in dirInfo.GetDirectories())
            {
                // Recurses through every nested folder, so the whole tree is cleared before
                // DeleteDirectory calls Delete(true).
                RemoveReadonlyAttribute(di);
            }
        }
    }
}
