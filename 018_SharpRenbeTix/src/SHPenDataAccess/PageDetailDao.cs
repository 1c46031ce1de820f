/*
 * Reads and writes the page records of one note. Pages with PageType 0 go in page_table and all
 * other pages go in stickyNote_page_table. Each write is built as a RequestQuery and posted in a
 * ModifyMessage tagged with the note id and database path, while reads and counts go straight
 * through SyncDataController. Insert and the list Select first call CheckSwsxVersion, which
 * detects an older page_table layout and alters the schema synchronously before the query is
 * built.
 */
namespace Sharp.RenbeTix.SHPenDataAccess
{
    using Sharp.RenbeTix.ElnoVo;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    internal class PageDetailDao : BaseDao
    {
        string noteId;
        public PageDetailDao(string noteId,string dataSource) : base(dataSource, 7L)
        {
            this.noteId = noteId;
        }

        protected override void Compatible(long previous, long current)
        {
            DataUtility.CompatibleNoteData(DatabasePath, previous, current);
        }
        /// <summary>
        /// Builds the create command for one of the two page tables and runs it through
        /// SyncDataController, not the message queue. CheckSwsxVersion calls it to add the
        /// sticky-note table during an upgrade.
        /// </summary>
        public void Create(bool isUpdate = false, bool isStikcyNoteTable = false)
        {
            string Command = string.Empty;
            if (!isStikcyNoteTable)
              Command = GetCreateQuery(noteId, DatabasePath, "page_table", PageDetail.Colums, false);
            else
              Command = GetCreateQuery(noteId, DatabasePath, "stickyNote_page_table", PageDetail.Colums, false);
            SyncDataController.Create(DatabasePath, Command);
        }

        public int Insert(PageDetail data, INotifiable notification = null)
        {
            // The schema check runs first, so the columns that ToDb writes exist before the insert
            // is queued.
            data.swsxVersion = CheckSwsxVersion();
            var proper = data.ToDb();
            var querys = new Collection<RequestQuery>();
            if (data.PageType == 0)
              querys.Add(GetInsertQuery("page_table", proper, notification));
            else
              querys.Add(GetInsertQuery("stickyNote_page_table", proper, notification));
            AsyncDataController.PostMessage(new ModifyMessage(noteId,DatabasePath, querys));
            // The row is written only when the posted message runs, so the return value is always
            // 0 and says nothing about success.
            return 0;
        }
        public void Update(PageDetail data, PageDetail.Selector[] selectors, INotifiable handleImage)
        {
            // Only the columns named in selectors are written, and the row is matched by page_id
            // in the table that PageType selects.
            var values = data.ToDb(selectors);
            var where = new Dictionary<string, object>()
            {
                { PageDetail.Selector.page_id.ToString(), data.PageId }
            };
            var querys = new Collection<RequestQuery>();
            if (data.PageType == 0)
              querys.Add(GetUpdateQuery("page_table", values, where, handleImage));
            else
            querys.Add(GetUpdateQuery("stickyNote_page_table", values, where, handleImage));
            AsyncDataController.PostMessage(new ModifyMessage(noteId,DatabasePath, querys));
        }
        /// <summary>
        /// Builds the same update as Update but without a notification and without posting it, so a
        /// caller can add it to a larger batch.
        /// </summary>
        public static RequestQuery GetUpdateRequest(PageDetail data, PageDetail.Selector[] selectors)
        {
            var values = data.ToDb(selectors);
            var where = new Dictionary<string, object>()
            {
                { PageDetail.Selector.page_id.ToString(), data.PageId }
            };
            if (data.PageType == 0)
              return GetUpdateQuery("page_table", values, where);
            return GetUpdateQuery("stickyNote_page_table", values, where);
        }

        public System.Collections.ObjectModel.Collection<PageDetail> Select()
        {
            // Besides returning the version, this call may alter the schema first.
            PageDetail.SWSXVersion vers = CheckSwsxVersion();

            string[] Select_All = new string[] { "*" };
            // Rows whose removed column is not 0 are left out of the result.
            var Where = new Dictionary<string, object>() { { PageDetail.Selector.removed.ToString(), 0 } };
            System.Collections.ObjectModel.Collection<PageDetail> pages = new System.Collections.ObjectModel.Collection<PageDetail>();
           
            using (var access = new SyncDataController(DatabasePath))
            {
                 var Query = GetReadQuery(("page_table"), Select_All, Where);

                 var result = access.DataReader(Query.Query, Query.Condition);
                string dbDir = DatabaseDirectory;
                foreach (var value in result)
                {
                    pages.Add(new PageDetail(value, dbDir));
                    pages[pages.Count - 1].swsxVersion = vers;
                }

                // CheckSwsxVersion returns VersionWithStickyNotes on every path, so sticky-note
                // rows are read here as well and are appended after the page_table rows.
                if (PageDetail.SWSXVersion.VersionWithStickyNotes == vers)
                {
                    Query = GetReadQuery(("stickyNote_page_table"), Select_All, Where);

                    result = access.DataReader(Query.Query, Query.Condition);
                     dbDir = DatabaseDirectory;
                    foreach (var value in result)
                    {
                        pages.Add(new PageDetail(value, dbDir));
                    }
                }
            }
            return pages;
        }

        /// <summary>
        /// Searches only page_table for a non-removed row with this id and returns null when none
        /// matches, so a sticky-note page id yields null. This overload does not run the schema
        /// check.
        /// </summary>
        public PageDetail Select(string pageId)
        {
            var Select_All = System.Enum.GetNames(typeof(PageDetail.Selector));
            var Where = new Dictionary<string, object>()
            {
                { PageDetail.Selector.page_id.ToString(), pageId },
                { PageDetail.Selector.removed.ToString(), 0 }
            };
            PageDetail instance = null;
            using (var access = new SyncDataController(DatabasePath))
            {
                var Query = GetReadQuery(("page_table"), Select_All, Where);
                var result = access.DataReader(Query.Query, Query.Condition).FirstOrDefault();
                if (result != null)
                {
                    instance = new PageDetail(result, DatabaseDirectory);
                }
            }
            return instance;
        }

        /// <summary>
        /// Counts the non-removed rows in page_table that have this page id.
        /// </summary>
        public long Count(String pageId)
        {
            var Where = new Dictionary<string, object>()
            {
                { PageDetail.Selector.page_id.ToString(), pageId },
                { PageDetail.Selector.removed.ToString(), 0 }
            };
            var Query = GetCountQuery(("page_table"), Where);
            return SyncDataController.Scalar(DatabasePath, Query.Query, Query.Condition);
        }

        /// <summary>
        /// Counts the sticky-note rows whose parentPageId is this page id. Unlike Count, it does
        /// not filter on removed.
        /// </summary>
        public long StickyNoteCount(String pageId)
        {
            var Where = new Dictionary<string, object>()
            {
                { PageDetail.NewSelector.parentPageId.ToString(), pageId },
            };
            var Query = GetCountQuery(("stickyNote_page_table"), Where);
            return SyncDataController.Scalar(DatabasePath, Query.Query, Query.Condition);
        }
         /// <summary>
         /// Counts the rows in the named table that have the given pageType. The table name is
         /// passed through unchecked.
         /// </summary>
         public long PageCount(int pageType,string tableName)
        {
            var Where = new Dictionary<string, object>()
            {
                { PageDetail.NewSelector.pageType.ToString(), pageType },
            };
            var Query = GetCountQuery(tableName, Where);
            return SyncDataController.Scalar(DatabasePath, Query.Query, Query.Condition);
        }

        /// <summary>
        /// A null or blank pageId leaves the where clause empty, so every page row is deleted. When
        /// querys is supplied, requests are only appended for the caller to post. On both paths the
        /// sticky-note table is included only if it exists.
        /// </summary>
        public void Delete(INotifiable deleteNotify = null, string pageId = null, Collection<RequestQuery> querys = null)
        {
            Dictionary<String, object> Where = new Dictionary<String, Object>();
            if (!String.IsNullOrWhiteSpace(pageId))
            {
                Where.Add(PageDetail.Selector.page_id.ToString(), pageId);
            }

            if (querys != null)
            {
                // The same deleteNotify goes on both requests, so when the sticky-note table
                // exists ModifyMessage.Run notifies it twice after the commit.
                querys.Add(GetDeleteQuery("page_table", Where, deleteNotify));
                if(1 == SyncDataController.TableExists(DatabasePath, "stickyNote_page_table"))
                       querys.Add(GetDeleteQuery("stickyNote_page_table", Where,deleteNotify));
            }
            else
            {
                var ques = new Collection<RequestQuery>();
                ques.Add(GetDeleteQuery("page_table", Where, deleteNotify));
                if(1 == SyncDataController.TableExists(DatabasePath, "stickyNote_page_table"))
                       ques.Add(GetDeleteQuery("stickyNote_page_table", Where, deleteNotify));
                AsyncDataController.PostMessage(new ModifyMessage(noteId,DatabasePath, ques));
            }
        }

        /// <summary>
        /// OldVersion adds six columns and VersionWithScaling adds three. Any other version leaves
        /// phrases empty. isUpdate is not read.
        /// </summary>
        public void UpgradeToNewVersion(bool isUpdate = false,bool isStickyNoteTable = false,PageDetail.SWSXVersion swsxVersion = PageDetail.SWSXVersion.VersionWithStickyNotes)
        {
            var phrases = new List<String>();
            if (PageDetail.SWSXVersion.OldVersion == swsxVersion)
            {
                phrases = new List<String>()
                {
                  PageDetail.NewSelector.scalefactor+" real",
                  PageDetail.NewSelector.displaypoint_x+" real",
                  PageDetail.NewSelector.displaypoint_y+" real",
                  PageDetail.NewSelector.pageType+" integer",
                  PageDetail.NewSelector.zindex+" integer",
                 PageDetail.NewSelector.parentPageId+" text",
                };
            }
            else if(PageDetail.SWSXVersion.VersionWithScaling == swsxVersion)
            {
               phrases = new List<String>()
               {
                  PageDetail.NewSelector.pageType+" integer",
                  PageDetail.NewSelector.zindex+" integer",
                  PageDetail.NewSelector.parentPageId+" text",
               };
            }

            // An SQLiteException from Alter is swallowed so that the upgrade sequence in
            // CheckSwsxVersion continues. Any other exception is thrown again.
            try
            {
                if (!isStickyNoteTable)
                    SyncDataController.Alter(DatabasePath, "page_table", phrases);
                else
                    SyncDataController.Alter(DatabasePath, "stickyNote_page_table", phrases);
            }
            catch (System.Data.SQLite.SQLiteException)
            { }
            catch (System.Exception e) { throw e; }
        }

        /// <summary>
        /// Works like the Selector overload but builds its values with ToNewDB. A null result means
        /// nothing is posted.
        /// </summary>
        public void Update(PageDetail data, PageDetail.NewSelector[] selectors, INotifiable handleImage)
        {
            var values = data.ToNewDB(selectors);
            if (values == null)
                return;
            var where = new Dictionary<string, object>()
            {
                { PageDetail.Selector.page_id.ToString(), data.PageId }
            };
            var querys = new Collection<RequestQuery>();
            if (data.PageType == 0)
                querys.Add(GetUpdateQuery("page_table", values, where, handleImage));
            else
                querys.Add(GetUpdateQuery("stickyNote_page_table", values, where, handleImage));
            AsyncDataController.PostMessage(new ModifyMessage(noteId, DatabasePath, querys));
        }

        /// <summary>
        /// Infers the page_table schema from its column count, read from the table's definition,
        /// so an empty table counts as well. Example: with N Selector names and M
        /// SelectorScalingVersion names, N columns means OldVersion and N+M means
        /// VersionWithScaling. An unrecognised count is taken as current, so no upgrade is run.
        /// </summary>
        PageDetail.SWSXVersion CheckSwsxVersion()
        {
            PageDetail.SWSXVersion version = PageDetail.SWSXVersion.VersionWithStickyNotes;
            string[] selectorNames = System.Enum.GetNames(typeof(PageDetail.Selector));
            string[] newselectorNames = System.Enum.GetNames(typeof(PageDetail.SelectorScalingVersion));
            int oldCount = selectorNames.Length;
            int newCount = oldCount + newselectorNames.Length;
            // Each call opens a connection and reads the table definition, and Insert and Select
            // call this method every time.
            using (var access = new SyncDataController(DatabasePath))
            {
                // table_info gives one row per column of the table.
                int columnCount = access.DataReader("pragma table_info(page_table)").Count();
                if (oldCount == columnCount)
                {
                    version = PageDetail.SWSXVersion.OldVersion;
                }
                else if (newCount == columnCount)
                {
                    version = PageDetail.SWSXVersion.VersionWithScaling;
                }
            }
            // Upgrade order: add the missing columns to page_table for the detected version,
            // create stickyNote_page_table, then add the six OldVersion columns to it. The result
            // is reported as current so the caller goes on without a second check.
            if (PageDetail.SWSXVersion.VersionWithStickyNotes != version)
            {
                UpgradeToNewVersion(true, false, version);
                Create(true, true);
                UpgradeToNewVersion(true, true, PageDetail.SWSXVersion.OldVersion);
                version = PageDetail.SWSXVersion.VersionWithStickyNotes;
            }
            return version;
        }
    }
}
