using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace Sharp.RenbeTix.SHPenDataAccess
{
    internal class SyncDataController : IDisposable
    {
        private SQLiteAccess access;

        public SyncDataController(string path)
        {
            this.access = new SQLiteAccess(path);
        }


        /// <summary>
        /// Records come through this instance's SQLiteAccess, which Dispose releases, so read them
        /// before disposing.
        /// </summary>
        public IEnumerable<IDataRecord> DataReader(string query, Dictionary<string, object> condition = null)
        {
            return this.access.DataReader(query, condition);
        }

        #region データベースアクセス
        /// <summary>
        /// データベースにバージョン情報を設定する
        /// </summary>
        /// <param name="version">プログラムで埋め込まれているバージョンを指定する</param>
        /// <param name="path">データベースパスを指定する</param>
        public static void SetVersion(string path, long version)
        {
            string query = string.Format("PRAGMA user_version = {0}", version);

            using (var access = new SQLiteAccess(path))
            {
                access.Execute(query);
                access.Commit();
            }
        }
        
        /// <summary>
        /// データベースからバージョン情報を取得する
        /// </summary>
        /// <param name="path">バージョン情報が存在するデータベースパスを指定する</param>
        public static long GetVersion(string path)
        {
            string query = "PRAGMA user_version";

            long result;
            using (var access = new SQLiteAccess(path))
            {
                // SQLite reports user_version as 0 until it is set, so a new or foreign file reads
                // as version 0. The scalar is cast straight to long.
                result = (long)access.Scalar(query, null);
            }
            return result;
        }

        /// <summary>
        /// テーブルとインデックスを作成する
        /// </summary>
        /// <param name="path">作成するデータベースパスを指定する</param>
        /// <param name="query"></param>
        /// <param name="indexs"></param>
        public static void Create(string path, string query, Collection<string> indexs = null)
        {
            // The table statement and all its index statements share one access and a single
            // Commit.
            using (var access = new SQLiteAccess(path))
            {
                access.Execute(query);
                if (indexs != null)
                {
                    foreach (var index in indexs)
                    {
                        access.Execute(index);
                    }
                }
                access.Commit();
            }
        }


        /// <summary>
        /// テーブルに複数の列を追加する
        /// </summary>
        /// <param name="path">該当するデータベースパスを指定する</param>
        /// <param name="table">テーブル名を指定する</param>
        /// <param name="columns">列定義を指定する</param>
        public static void Alter(string path, string table, IEnumerable<string> columns)
        {
            // Each column gets its own alter statement, access and commit, because SQLite's add
            // column takes one column at a time; a null list does nothing.
            if (columns != null)
            {
                foreach (string column in columns)
                {
                    Alter(path, table, column);
                }
            }
        }

        /// <summary>
        /// テーブルに列を追加する。
        /// </summary>
        /// <param name="path"></param>
        /// <param name="table"></param>
        /// <param name="column"></param>
        public static void Alter(string path, string table, string column)
        {
            // column is a full definition such as "trim_left real not null default 0". SQLite
            // rejects adding a column that already exists.
            string query = string.Format("alter table {0} add column {1}", table, column);

            using (var access = new SQLiteAccess(path))
            {
                access.Execute(query);
                access.Commit();
            }
        }

        /// <summary>
        /// ・存在する場合即座に破棄する
        /// </summary>
        /// <param name="path">オープンするデータベース パスを指定する</param>
        /// <param name="table">破棄するテーブルを指定する</param>
        public static void Drop(string path, string table)
        {
            // "if exists" turns dropping a missing table into a no-op instead of an error.
            string query = string.Format("drop table if exists {0}", table);

            using (var access = new SQLiteAccess(path))
            {
                access.Execute(query);
                access.Commit();
            }
        }

        /// <summary>
        /// ・クエリからフィールドスカラー値を取り出す
        /// </summary>
        /// <param name="path">アクセスするデータベースのパスを指定する</param>
        /// <param name="query">標準的なクエリを指定する</param>
        /// <param name="condition">条件文を指定する</param>
        /// <returns>DatabaseFieldを取得した結果を返す</returns>
        public static long Scalar(string path, string query, Dictionary<string, object> condition = null)
        {
            long value;
            using (var access = new SQLiteAccess(path))
            {
                // The value is cast straight to long, so the query is expected to return an
                // integer in the first column of the first row.
                value = (long)access.Scalar(query, condition);
            }
            return value;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            this.access.Dispose();
        }

        public static long TableExists(string path, string table)
        {
            long count;
            // Null becomes an empty name and single quotes are doubled because the name sits
            // inside a quoted literal, so "a'b" gives 'a''b'. Scalar yields the matched name, so a
            // non-empty result counts as 1 and no match as 0.
            string query = string.Format(@"SELECT name FROM sqlite_master WHERE type='table' AND name='{0}'", (table ?? string.Empty).Replace("'", "''"));

            using (var access = new SQLiteAccess(path))
            {
                count = (string.IsNullOrEmpty((string)access.Scalar(query, null))) ? 0 : 1;
            }

            return count;
        }

        #endregion
    }
}
