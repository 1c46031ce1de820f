/*
 * Abstract base for the data-access objects of one SQLite database file. Both constructors record
 * the path and create its folder; the versioned one then compares the file's stored version with
 * the program's, calling the subclass's Compatible hook on a mismatch or stamping a missing file
 * with the version. Static helpers build SQL text for create, insert, update, delete, count, read
 * and FTS search and pack it with its value dictionaries into RequestQuery objects. UpdateRequest
 * hands a batch of these to AsyncDataController. Condition values use @w_ placeholders and set or
 * insert values use @, so one column can appear in both dictionaries of an update.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenDataAccess.Types;
using Sharp.RenbeTix.ElnoVo;

namespace Sharp.RenbeTix.SHPenDataAccess
{
    internal abstract class BaseDao : IDisposable
    {
        /// <summary>
        /// データベースPath
        /// </summary>
        private string dataSource;

        /// <summary>
        /// Static cache slots shared by all instances of every subclass; Dispose on any instance
        /// resets all three to null.
        /// </summary>
        protected static string cacheKey1;
        protected static string cacheKey2;
        protected static object cacheObjectRecord;

        /// <summary>
        /// データベースのバージョンがプログラムのバージョンと異なる場合に互換処理を行う
        /// </summary>
        /// <param name="previous">データベースのバージョン</param>
        /// <param name="current">プログラムのバージョン</param>
        protected abstract void Compatible(long previous, long current);

        protected string DatabasePath { get { return this.dataSource; } }
        /// <summary>
        /// Path.GetDirectoryName gives an empty string for a bare file name and null for a root
        /// path; initialize checks for both.
        /// </summary>
        protected string DatabaseDirectory { get { return Path.GetDirectoryName(this.DatabasePath); } }

        #region 作成・破棄
        protected BaseDao(string dataSource)
        {
            this.initialize(dataSource);
        }

        /// <summary>
        /// On an existing file, any mismatch, older or newer, goes to Compatible, which then owns
        /// the version update. Equal versions do nothing. For example, a file at 6 opened with 7
        /// calls Compatible(6, 7). A file that doesn't exist yet only gets the version written.
        /// </summary>
        protected BaseDao(string dataSource, long version)
        {
            this.initialize(dataSource);
            if (File.Exists(this.DatabasePath))
            {
                var dbversion = SyncDataController.GetVersion(this.DatabasePath);
                var targetversion = version;
                if (dbversion != targetversion)
                {
                    this.Compatible(dbversion, targetversion);
                    return;
                }
            }
            else
            {
                SyncDataController.SetVersion(this.DatabasePath, version);
            }
        }

        private void initialize(string dataSource)
        {
            this.dataSource = dataSource;

            string folder = this.DatabaseDirectory;
            // With no directory part, such as the bare name "note.db", the folder is empty and
            // creation is skipped.
            if (!string.IsNullOrWhiteSpace(folder) &&
                !Directory.Exists(folder))
            {       // 記載パスに構成されていない場合、作成する
                Directory.CreateDirectory(folder);
            }
        }
        #endregion

        /// <summary>
        /// ----------------------------------------
        /// テーブルを作成するSQLを取得する
        /// </summary>
        /// <param name="noteId">ノート識別子を指定する</param>
        /// <param name="path">データベースパスを指定する</param>
        /// <param name="table">テーブル名を指定する</param>
        /// <param name="colums">列名を指定する</param>
        /// <param name="isVirtualFts">virtualテーブルで作成する場合、trueを指定する</param>
        /// <returns></returns>
        protected static string GetCreateQuery(string noteId, string path, string table, string[] colums, bool isVirtualFts = false)
        {
            // Each entry of colums is a full column definition, joined as is. For example, table
            // "t" with {"a text", "b integer"} gives "create table if not exists t (a text, b
            // integer)", or with isVirtualFts "create virtual table if not exists t using fts4(a
            // text, b integer)". "if not exists" leaves an existing table untouched on repeat
            // calls.
            string column = string.Join(", ", colums);
            string query = string.Empty;
            if (isVirtualFts)
            {
                query = string.Format("create virtual table if not exists {0} using fts4({1})",
                table, column);
            }
            else
            {
                query = string.Format("create table if not exists {0} ({1})", table, column);
            }

            return query;
        }

        /// <summary>
        /// ----------------------------------------
        /// 指定したデータを挿入するリクエストを取得する
        /// </summary>
        /// <param name="table">テーブル名を指定する</param>
        /// <param name="insertItem">列名と値を指定する</param>
        /// <param name="notification">完了通知先を指定する</param>
        /// <returns></returns>
        protected static RequestQuery GetInsertQuery(string table,
            Dictionary<string, object> insertItem, INotifiable notification = null)
        {
            // The keys of insertItem are same as the names of table columns.
            if (insertItem == null)
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }
            string column = string.Join(", ", insertItem.Keys);
            // Keys serve both as column names and, prefixed with @, as placeholders, and the
            // dictionary itself is carried as the value set. For example, {name, size} gives
            // "insert into t (name, size) values (@name, @size)".
            string colvalue = string.Join(", ", insertItem.Keys.Select(p => "@" + p));

            string query = string.Format("insert into {0} ({1}) values ({2})",
                table, column, colvalue);

            return new RequestQuery(CommandTypes.Insert, query, null, insertItem, notification);
        }

        /// <summary>
        /// ----------------------------------------
        /// 条件に一致するデータを更新するリクエストを取得する
        /// </summary>
        /// <param name="table">テーブル名を指定する</param>
        /// <param name="updateItem">更新する列名と値を指定する</param>
        /// <param name="whereParam">条件の列名と値を指定する</param>
        /// <param name="notification">完了通知先を指定する</param>
        /// <returns></returns>
        protected static RequestQuery GetUpdateQuery(string table,
            Dictionary<string, object> updateItem, Dictionary<string, object> whereParam = null, INotifiable notification = null)
        {
            // The keys of insertItem or whereItem are same as the names of table columns.
            if (updateItem == null)
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }
            
            // Set placeholders are @col and where placeholders are @w_col, so one column can be
            // both updated and tested. For example, updateItem {title} with whereParam {id} gives
            // "update t set title=@title where id=@w_id".
            string updateSet = string.Join(", ", updateItem.Keys.Select(p => p + "=@" + p));
            string whereCause = "";
            // A null or empty whereParam leaves no where clause, so the update applies to every
            // row of the table.
            if (whereParam != null &&
                whereParam.Count > 0)
            {
                whereCause = "where " + string.Join(" and ", whereParam.Keys.Select(p => p + "=@w_" + p));
            }

            string query = string.Format("update {0} set {1} {2}",
                table, updateSet, whereCause);

            return new RequestQuery(CommandTypes.Update, query, whereParam, updateItem, notification);
        }

        /// <summary>
        /// ----------------------------------------
        /// 条件に一致するデータを削除するリクエストを取得する
        /// </summary>
        /// <param name="table">テーブル名を指定する</param>
        /// <param name="whereParam">条件の列名と値を指定する</param>
        /// <param name="notification">完了通知先を指定する</param>
        /// <returns></returns>
        protected static RequestQuery GetDeleteQuery(string table, Dictionary<string, object> whereParam = null, INotifiable notification = null)
        {
            // As with update, a null or empty whereParam removes every row of the table.
            string whereCause = "";
            if (whereParam != null &&
                whereParam.Count > 0)
            {
                whereCause = "where " + string.Join(" and ", whereParam.Keys.Select(p => p + "=@w_" + p));
            }

            string query = string.Format("delete from {0} {1}", table, whereCause);

            return new RequestQuery(CommandTypes.Delete, query, whereParam, null, notification);
        }

        protected static RequestQuery GetCountQuery(string table, Dictionary<string, object> whereParam = null)
        {
            // Unlike the other builders, a count needs at least one condition; null or empty
            // throws a Parameter error. For example, {id} gives "select count(*) from t where
            // id=@w_id".
            if (whereParam == null || whereParam.Count == 0)
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }
            string whereCause = "where " + string.Join(" and ", whereParam.Keys.Select(p => p + "=@w_" + p));

            string query = string.Format("select count(*) from {0} {1}", table, whereCause);

            return new RequestQuery(CommandTypes.Reader, query, whereParam, null, null);
        }

        /// <summary>
        /// ----------------------------------------
        /// 条件に一致するデータを読み込むリクエストを取得する
        /// </summary>
        /// <param name="table">テーブル名を指定する</param>
        /// <param name="parameter">列名を指定する</param>
        /// <param name="whereParam">条件の列名と値を指定する</param>
        /// <returns></returns>
        protected static RequestQuery GetReadQuery(string table, string[] parameter, Dictionary<string, object> whereParam = null)
        {
            // parameter lists the selected columns; without conditions all rows are read. For
            // example, {"a", "b"} with {id} gives "select a, b from t where id=@w_id".
            string column = string.Join(", ", parameter);

            string whereCause = "";
            if (whereParam != null &&
                whereParam.Count > 0)
            {
                whereCause = "where " + string.Join(" and ", whereParam.Keys.Select(p => p + "=@w_" + p));
            }

            string query = string.Format("select {0} from {1} {2}", column, table, whereCause);

            return new RequestQuery(CommandTypes.Reader, query, whereParam, null, null);
        }

        /// <summary>
        /// ----------------------------------------
        /// 全文検索でデータを読み込むリクエストを取得する
        /// </summary>
        /// <param name="table">テーブル名を指定する</param>
        /// <param name="parameter">列名を指定する</param>
        /// <param name="searchField">検索対象の列名を指定する</param>
        /// <param name="searchWord">検索語を指定する</param>
        /// <param name="whereParam">条件の列名と値を指定する</param>
        /// <returns></returns>
        protected static RequestQuery GetSearchQuery(string table, string[] parameter, string searchField, string searchWord, Dictionary<string, object> whereParam = null)
        {
            if (string.IsNullOrEmpty(searchField) || string.IsNullOrEmpty(searchWord))
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }
            string column = string.Join(", ", parameter);

            // Spaces become FTS OR operators, so "red pen" matches rows containing either word.
            // Single quotes are then doubled because the word goes into a quoted literal instead
            // of a bound parameter: "it's red" becomes 'it''s OR red'.
            searchWord = searchWord.Replace(" ", " OR ");
            string whereCause = "where " + searchField + " match '" + searchWord.Replace("'", "''") + "'";
            // Extra conditions are appended with and, still using @w_ placeholders bound from
            // whereParam.
            if (whereParam != null &&
                whereParam.Count > 0)
            {
                whereCause += " and " + string.Join(" and ", whereParam.Keys.Select(p => p + "=@w_" + p));
            }

            string query = string.Format("select {0} from {1} {2}", column, table, whereCause);

            return new RequestQuery(CommandTypes.Reader, query, whereParam, null, null);
        }

        #region protected static variables
        /// <summary>
        /// 指定したテーブルの先頭1件を取得するSQLを取得する。
        /// </summary>
        /// <returns>SQL</returns>
        protected static RequestQuery GetReadQuery(string table)
        {
            // limit 1 returns at most one row with all columns. With no order by, SQLite decides
            // which row that is.
            string query = string.Format("select * from {0} limit 1", table);
            return new RequestQuery(CommandTypes.Reader, query, null, null, null);
        }
        #endregion

        #region public
        public void UpdateRequest(Collection<RequestQuery> requests, string noteId = null)
        {
            // With the default null noteId, AsyncDataController sends the batch at once; with a
            // note id, the batch is held while that note is suspended.
            AsyncDataController.PostMessage(new ModifyMessage(noteId, this.DatabasePath, requests));
        }

        #endregion


        #region IDisposable Members

        public void Dispose()
        {
            // Only the shared static cache is reset here, so disposing one instance clears it for
            // all others as well.
            cacheKey1 = null;
            cacheKey2 = null;
            cacheObjectRecord = null;
        }

        #endregion
    }
}
