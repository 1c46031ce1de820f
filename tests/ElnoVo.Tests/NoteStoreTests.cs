/*
 * Exercises the note, page and bookmark DAOs, each test on its own new SQLite file, along with the
 * version record kept by SyncDataController. Inserts, updates and deletes go through an
 * asynchronous writer, so each test calls StoreHelper.WaitWriter before it reads back. Page and
 * bookmark tests build their tables with CreatePageAndBookmarkTables, while the other tests call
 * Create on the DAO directly. Updates take selectors that name the columns to write, and the tests
 * check that columns left unselected keep their stored values.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenDataAccess;
using Xunit;

namespace ElnoVo.Tests
{
    public class NoteStoreTests
    {
        [Fact]
        public void NoteWrittenByAsyncWriterReadsBackAndUpdatesSelectedColumn()
        {
            string db = StoreHelper.NewDbPath();
            // The NoteId's Value string is the key used for the insert, both selects and the
            // update.
            var id = new NoteId();
            using (var dao = new NoteDetailDao(db))
            {
                dao.Create();
                dao.Insert(new NoteDetail(id.Value.ToString(), "Lecture", 3, "0.1", (int)FileTypes.Swsx, "lecture.swsx",
                    0, 0, 10, 20, 30, (int)BackgroundTypes.White, 800, 600, 0, "", "#FFFFFFFF", 0, ""));
                // Without this wait, Select could run before the queued insert reaches the file.
                StoreHelper.WaitWriter();

                var read = dao.Select(id.Value.ToString());
                Assert.Equal("Lecture", read.NoteName);
                Assert.Equal(3, read.NoteIndex);
                Assert.Equal((int)FileTypes.Swsx, read.OriginalType);

                // NoteIndex is changed in memory as well, from 3 to 9, and the check below shows
                // that the stored 3 survives.
                read.NoteName = "Renamed";
                read.NoteIndex = 9;
                dao.Update(read, NoteDetail.Selector.note_name);
                StoreHelper.WaitWriter();

                var updated = dao.Select(id.Value.ToString());
                Assert.Equal("Renamed", updated.NoteName);
                // only the selected column is written
                Assert.Equal(3, updated.NoteIndex);
            }
        }

        [Fact]
        public void PageRowRoundTripsAndDeleteWithoutNotifyRemovesIt()
        {
            string db = StoreHelper.NewDbPath();
            var noteId = new NoteId();
            // The page id is derived from the note id.
            var pageId = new PageId(noteId).Value.ToString();
            CreatePageAndBookmarkTables(noteId, db);
            using (var dao = new PageDetailDao(noteId.Value.ToString(), db))
            {
                dao.Insert(new PageDetail { PageId = pageId, PageIndex = 2, PageWidth = 800, PageHeight = 600, BackgroundColor = "#FFFFFFFF" });
                StoreHelper.WaitWriter();

                var page = dao.Select(pageId);
                Assert.Equal(2, page.PageIndex);
                Assert.Equal(800, page.PageWidth);
                Assert.Equal("#FFFFFFFF", page.BackgroundColor);

                // The named argument selects a delete of one page, after which Select must return
                // null.
                dao.Delete(pageId: pageId);
                StoreHelper.WaitWriter();
                Assert.Null(dao.Select(pageId));
            }
        }

        [Fact]
        public void EmptyOldSchemaPageTableIsUpgradedOnInsert()
        {
            string db = StoreHelper.NewDbPath();
            using (var dao = new PageDetailDao(new NoteId().Value.ToString(), db))
            {
                // Create is called with default arguments and no UpgradeToNewVersion call, and the
                // insert must still succeed on that table.
                dao.Create();
                dao.Insert(new PageDetail { PageId = "p1", PageWidth = 800, PageHeight = 600, BackgroundColor = "#FFFFFFFF" });
                StoreHelper.WaitWriter();
                // Single also proves that the table holds no other row.
                Assert.Equal("p1", dao.Select().Single().PageId);
            }
        }

        [Fact]
        public void DeleteAllPagesAlsoRemovesStickyNotePages()
        {
            string db = StoreHelper.NewDbPath();
            var noteId = new NoteId();
            CreatePageAndBookmarkTables(noteId, db);
            using (var dao = new PageDetailDao(noteId.Value.ToString(), db))
            {
                // PageType 1 marks the sticky-note page, which the argument-less Delete must also
                // remove.
                dao.Insert(new PageDetail { PageId = "sticky", PageWidth = 80, PageHeight = 60, BackgroundColor = "#FFFFFFFF", PageType = 1 });
                StoreHelper.WaitWriter();
                dao.Delete();
                StoreHelper.WaitWriter();
                Assert.Empty(dao.Select());
            }
        }
    

        [Fact]
        public void BookmarkUpdatedBySelectorsAndDeletedByIndex()
        {
            string db = StoreHelper.NewDbPath();
            var noteId = new NoteId();
            CreatePageAndBookmarkTables(noteId, db);
            using (var dao = new BookmarkDetailDao(noteId.Value.ToString(), db))
            {
                // These two rows carry bookmark indexes 0 and 1.
                dao.Insert(new BookmarkDetail(new BookmarkData(0, "p1", 10, 20, 1.5)));
                dao.Insert(new BookmarkDetail(new BookmarkData(1, "p2", 0, 0, 1)));
                StoreHelper.WaitWriter();

                // Only page_id and page_x are selected, so the row becomes p3 and 30, while PageY
                // stays 20 instead of 40.
                dao.Update(new BookmarkDetail(new BookmarkData(0, "p3", 30, 40, 2)),
                    BookmarkDetail.Selector.page_id, BookmarkDetail.Selector.page_x);
                // Removing index 1 leaves index 0 as the only row.
                dao.Delete(pageId: null, bookmarkIndex: 1, pageIndex: null);
                StoreHelper.WaitWriter();

                var left = dao.Select().Single().GetData();
                Assert.Equal("p3", left.PageID);
                Assert.Equal(30, left.PageX);
                Assert.Equal(20, left.PageY);
            }
        }
    

        [Fact]
        public void CommitRefusedByALockedDatabaseThrows()
        {
            string db = StoreHelper.NewDbPath();
            // Version 1 is written first so the final check can show that the refused write
            // changed nothing.
            SyncDataController.SetVersion(db, 1);
            using (var other = new SQLiteConnection("Data Source=" + db + ";Version=3"))
            {
                other.Open();
                // Another connection's open read transaction holds a shared lock: the commit is refused.
                using (var tx = other.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    // This read makes the transaction hold its lock while SetVersion runs on a
                    // separate connection.
                    new SQLiteCommand("select count(*) from sqlite_master", other, tx).ExecuteScalar();
                    Assert.Throws<SQLiteException>(() => SyncDataController.SetVersion(db, 2));
                }
            }
            // With the other connection disposed, the version still reads back as 1.
            Assert.Equal(1L, SyncDataController.GetVersion(db));
        }

        /// <summary>
        /// The page and bookmark steps of DataUtility.CreateNoteDatabase (its object table step
        /// needs WPF ink types, which Mono lacks).
        /// </summary>
        private static void CreatePageAndBookmarkTables(NoteId noteId, string db)
        {
            using (var pages = new PageDetailDao(noteId.Value.ToString(), db))
            {
                // The two create/upgrade pairs differ only in the second flag, and each upgrade
                // runs after the create that has the same flags.
                pages.Create(false, false);
                pages.UpgradeToNewVersion(false, false, PageDetail.SWSXVersion.OldVersion);
                pages.Create(false, true);
                pages.UpgradeToNewVersion(false, true, PageDetail.SWSXVersion.OldVersion);
            }
            using (var bookmarks = new BookmarkDetailDao(noteId.Value.ToString(), db))
            {
                // The bookmark table is created last, once both page steps have run.
                bookmarks.Create();
            }
        }
    }
}
