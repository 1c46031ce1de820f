/*
 * Checks note-title search through TextSearchDao. The file also holds StoreHelper, the shared test
 * helper that gives each caller its own temporary database folder and waits for the background
 * writer.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Sharp.RenbeTix.SHPenDataAccess;
using Xunit;

namespace ElnoVo.Tests
{
    public class TextSearchTests
    {
        [Fact]
        public void FtsSearchFindsNoteTitleThroughNgram()
        {
            string db = StoreHelper.NewDbPath();
            using (var dao = new TextSearchDao(db))
            {
                dao.Create();
                dao.Insert(new TextSearch(1, "note-1", "", "", "Meeting Minutes"));
                dao.Insert(new TextSearch(1, "note-2", "", "", "Shopping list"));
                // The search runs only after WaitWriter returns, so both queued inserts have been
                // run by then.
                StoreHelper.WaitWriter();

                // The query uses full-width letters and a different case from the stored title,
                // and only note-1 is expected back.
                var hits = dao.SearchNoteTitle("ＭＥＥＴＩＮＧ");
                Assert.Equal(new[] { "note-1" }, hits.Select(h => h.Key1).ToArray());
            }
        }
    }

    internal static class StoreHelper
    {
        public static string NewDbPath()
        {
            // Each call makes a new GUID folder, so tests share no files; callers often use only
            // the folder and put other files beside note.db.
            string dir = Path.Combine(Path.GetTempPath(), "elnovo-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, "note.db");
        }

        /// <summary>Waits until the single background writer has run every queued message.</summary>
        public static void WaitWriter()
        {
            using (var done = new ManualResetEvent(false))
            {
                // The callback is queued through AsyncDataController.Notification and sets the
                // event when it runs; WaitOne fails the test if that takes more than 10 seconds.
                AsyncDataController.Notification(() => done.Set());
                Assert.True(done.WaitOne(10000));
            }
        }
    }
}
