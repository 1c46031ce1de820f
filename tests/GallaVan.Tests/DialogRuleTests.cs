/*
 * Checks dialog rules that need no server: file-name character rules and error messages for local
 * and DCO storage, and case- and width-insensitive duplicate-name checks. It also covers DCO path
 * joining, the favorite folder list kept in application settings, and the ordering and clearing of
 * the shared RequestThread queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GallaVan;
using Sharp.CustomDialog.ZenriZa;
using Sharp.DaldaDor;
using Xunit;

namespace GallaVan.Tests
{
    public class DialogRuleTests
    {
        [Fact]
        public void LocalNamesRejectLeadingPeriodBeforeIllegalCharacters()
        {
            var storage = new LocalStorage();
            // A leading period gets the period error even though '*' is also illegal, so the
            // period check comes first; for local names, periods elsewhere, even at the end, pass.
            Assert.Equal(ErrorCode.Error_IllegalChara_Period, storage.CheckIllegalCharactor(".a*"));
            Assert.Equal(ErrorCode.Error_IllegalChara, storage.CheckIllegalCharactor("a?b"));
            Assert.Equal(ErrorCode.Error_None, storage.CheckIllegalCharactor("a.b."));
        }

        [Fact]
        public void DcoNamesRejectFullWidthCharactersAndTrailingPeriod()
        {
            var storage = new DcoStorage(new DcoLoginInfo("t", "u", "p"), "thumbs");
            // For DCO a full-width asterisk and '%' are both refused, and a trailing period gets
            // the period error.
            Assert.Equal(ErrorCode.Error_IllegalChara, storage.CheckIllegalCharactor("a＊b"));
            Assert.Equal(ErrorCode.Error_IllegalChara, storage.CheckIllegalCharactor("50%"));
            Assert.Equal(ErrorCode.Error_IllegalChara_Period, storage.CheckIllegalCharactor("name."));
            // DCO names its own character list in the message.
            Assert.Equal(GallaVan.Properties.Resources.DialogMessageCannotUseCharactersDCO, storage.GetErrorMessage(ErrorCode.Error_IllegalChara));
            Assert.NotEqual(new LocalStorage().GetErrorMessage(ErrorCode.Error_IllegalChara), storage.GetErrorMessage(ErrorCode.Error_IllegalChara));
        }

        [Fact]
        public void SameFileIgnoresCase()
        {
            Assert.True(new LocalStorage().CheckSameFile("Report.PDF", new List<string> { "x", "report.pdf" }));
            // Matching is on the whole name, so a name with an extra suffix is not the same file.
            Assert.False(new LocalStorage().CheckSameFile("Report.PDF", new List<string> { "report.pdf.bak" }));
        }

        [Fact]
        public void DcoSameFileIgnoresWidthToo()
        {
            var storage = new DcoStorage(new DcoLoginInfo("t", "u", "p"), "thumbs");
            // In DCO's check, full-width uppercase letters match their plain lowercase form.
            Assert.True(storage.CheckSameFile("ＲＥＰＯＲＴ", new List<string> { "report" }));
        }

        [Fact]
        public void DcoCombinePathDropsOneTrailingSlash()
        {
            var storage = new DcoStorage(new DcoLoginInfo("t", "u", "p"), "thumbs");
            // Joining gives the same result whether or not the folder ends in a slash.
            Assert.Equal("/docs/a.pdf", storage.CombinePath("/docs/", "a.pdf"));
            Assert.Equal("/docs/a.pdf", storage.CombinePath("/docs", "a.pdf"));
        }

        [Fact]
        public void FavoriteListKeepsOrderThroughAddEditDelete()
        {
            var operate = new FavoriteListOperate();
            // FavoriteList lives in the process-wide Settings.Default, and it is set to null so
            // the list starts empty.
            GallaVan.Properties.Settings.Default.FavoriteList = null;
            operate.SaveFavoriteList(new FavoriteListData("one", "/a"), FavoriteOparate.Add);
            operate.SaveFavoriteList(new FavoriteListData("two", "/b"), FavoriteOparate.Add);
            // Edit replaces the entry with Id 0 in place. Ids follow list position, so after the
            // first entry is deleted, the remaining one goes from 1 to 0.
            operate.SaveFavoriteList(new FavoriteListData("uno", "/a2", 0), FavoriteOparate.Edit);
            Assert.Equal(new[] { "uno|/a2|0", "two|/b|1" }, operate.GetFavoriteList().Select(x => x.FolderDispName + "|" + x.FolderPath + "|" + x.Id));
            operate.SaveFavoriteList(new FavoriteListData("uno", "/a2", 0), FavoriteOparate.Delete);
            Assert.Equal(new[] { "two|/b|0" }, operate.GetFavoriteList().Select(x => x.FolderDispName + "|" + x.FolderPath + "|" + x.Id));
        }

        [Fact]
        public void RequestThreadRunsTasksInOrderAndClearDropsPending()
        {
            var thread = RequestThread.GetInstance();
            var ran = new List<int>();
            var gate = new ManualResetEventSlim();
            var done = new ManualResetEventSlim();
            // The first message blocks the worker on gate, so messages 1 to 3 are still queued
            // when Clear runs and are dropped. Messages 4 and 5 are queued after Clear and must
            // run in order before done is set.
            thread.SendMessage(() => gate.Wait());
            for (int i = 1; i <= 3; i++)
            {
                int n = i;
                thread.SendMessage(() => ran.Add(n));
            }
            thread.Clear();
            thread.SendMessage(() => ran.Add(4));
            thread.SendMessage(() => ran.Add(5));
            thread.SendMessage(() => done.Set());
            gate.Set();
            // done is set by the last message, so 4 and 5 have run once it is set; the 5-second
            // limit fails the test instead of hanging.
            Assert.True(done.Wait(5000));
            Assert.Equal(new[] { 4, 5 }, ran);
        }
    }
}
