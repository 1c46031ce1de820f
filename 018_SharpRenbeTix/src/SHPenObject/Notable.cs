/*
 * Runs page and object writes for one note's database file, note.db inside the connection's note
 * folder, with the note chosen by the subclass's noteId. Each protected method hands a delegate to
 * DataRequestThread.SendMessage. Inside it, a DAO is opened and disposed for the one write, and
 * errors go to NoteManager's ErrorDispatcher instead of back to the caller. The private *Sync
 * helpers do the deletions, also clear handwriting-search data in the same scope, and rethrow
 * errors through SHPenException.Get. After a successful write, NoteContents.NoticeUpdate is told
 * the note ID and a flag. The flag is true for object changes, false for most page changes, and
 * computed for selector-based page updates.
 */
using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenDataAccess;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Sharp.RenbeTix.SHPenObject
{
    internal abstract class Notable : Objectable
    {
        // === フィールド(static) ===
        protected const string NoteDataName = "note.db";

        // === コンストラクタ ===
        /// <summary>
        /// コンストラクタ
        /// </summary>
        protected Notable(DataConnection connection)
            : base(connection)
        {

        }

        // === プロパティ ===
        protected abstract string noteId { get; }

        /// <summary>
        /// ノートで使用するDBファイルのパス
        /// </summary>
        protected string NoteDataPath
        {
            // Every DAO below is built from this path, so all of a note's page and object rows
            // live in one file under NoteFolderPath.
            get { return Path.Combine(this.connection.NoteFolderPath, Notable.NoteDataName); }
        }

        // === メソッド ===
        protected void RemovePage(Collection<string> pageIds = null)
        {
            // The caller does not see the exception; a failure anywhere in the page or object
            // deletion reaches only ErrorDispatcher.
            DataRequestThread.GetInstance().SendMessage(delegate()
            {
                try
                {
                    RemovePageSync(pageIds);
                }
                catch (Exception ex)
                {
                    NoteManager.GetInstance().ErrorDispatcher(ex);
                }
            });
        }

        private void RemovePageSync(Collection<string> pageIds = null)
        {
            try
            {
                // A null or empty list means the whole note: all objects and all pages are
                // deleted.
                if (pageIds == null || pageIds.Count <= 0)
                {
                    // Object rows and search data are removed before the page rows. The
                    // NoticeUpdate call with true fires from inside this object step, before the
                    // pages are deleted.
                    this.RemoveObjectSync();
                    using (PageDetailDao pageDetail = new PageDetailDao(this.noteId, this.NoteDataPath))
                    {
                        pageDetail.Delete();
                    }
                }
                else
                {
                    this.RemoveObjectsSync(pageIds);
                    // Page deletions are gathered as queries, one Delete call per page ID, and
                    // then applied together in a single UpdateRequest instead of being run one at
                    // a time.
                    Collection<RequestQuery> queries = new Collection<RequestQuery>();
                    using (PageDetailDao pageDetail = new PageDetailDao(this.noteId, this.NoteDataPath))
                    {
                        foreach (string pageId in pageIds)
                        {
                            pageDetail.Delete(null, pageId, queries);
                        }
                        pageDetail.UpdateRequest(queries, this.noteId);
                    }
                }
            }
            catch (Exception ex)
            {
                throw SHPenException.Get(ex);
            }
        }

        protected void RemoveObject(string pageId = null, string objectId = null)
        {
            DataRequestThread.GetInstance().SendMessage(delegate()
            {
                try
                {
                    this.RemoveObjectSync(pageId, objectId);
                }
                catch (Exception ex)
                {
                    NoteManager.GetInstance().ErrorDispatcher(ex);
                }
            });
        }

        private void RemoveObjectSync(string pageId = null, string objectId = null)
        {
            string dirPath = Path.GetDirectoryName(this.NoteDataPath);

            try
            {
                // The scope depends on which IDs are blank. For example, pageId "  " with objectId
                // "x" still deletes every object in the note, because objectId is only read once
                // pageId is non-blank. A page ID with a blank object ID clears that page, and both
                // IDs remove one object.
                if (string.IsNullOrWhiteSpace(pageId))
                {
                    using (ObjectDetailDao objectDao = new ObjectDetailDao(this.noteId, this.NoteDataPath))
                    {
                        objectDao.Delete();
                    }
                    // 手書き文字検索用データを削除 全ページ削除の場合
                    this.RemoveSearchDirectly(this.noteId);
                }
                else if (string.IsNullOrWhiteSpace(objectId))
                {
                    using (ObjectDetailDao objectDao = new ObjectDetailDao(this.noteId, this.NoteDataPath))
                    {
                        objectDao.Delete(null, pageId);
                    }
                    // 手書き文字検索用データを削除 ページを指定して情報を削除する場合
                    this.RemoveSearchDirectly(this.noteId, pageId, null);
                }
                else
                {
                    using (ObjectDetailDao objectDao = new ObjectDetailDao(this.noteId, this.NoteDataPath))
                    {
                        objectDao.Delete(null, pageId, objectId);
                    }
                    // 手書き文字検索用データを削除 オブジェクトを指定して情報を削除する場合
                    this.RemoveSearchDirectly(this.noteId, pageId, objectId);
                }
                // Reached only if both the database delete and the search-data removal succeed;
                // any exception skips the notice.
                NoteContents.NoticeUpdate(this.noteId, true);
            }
            catch (Exception ex)
            {
                throw SHPenException.Get(ex);
            }
        }

        private void RemoveObjectsSync(Collection<string> pageIdList)
        {
            string dirPath = Path.GetDirectoryName(this.NoteDataPath);

            try
            {
                Collection<RequestQuery> queries = new Collection<RequestQuery>();
                using (ObjectDetailDao objectDao = new ObjectDetailDao(this.noteId, this.NoteDataPath))
                {
                    // pageIdList must not be null here; a null list fails in the foreach and is
                    // rethrown through SHPenException.Get. RemovePageSync only calls this with a
                    // non-empty list.
                    foreach (string pageId in pageIdList)
                    {
                        objectDao.Delete(null, pageId, null, queries);
                    }
                    // All per-page object deletions collected above are applied in one
                    // UpdateRequest, before the search data for the same pages is removed.
                    objectDao.UpdateRequest(queries, this.noteId);
                }
                // 手書き文字検索用データを削除
                this.RemoveSearchDirectly(this.noteId, pageIdList);
                NoteContents.NoticeUpdate(this.noteId, true);
            }
            catch (Exception ex)
            {
                throw SHPenException.Get(ex);
            }
        }

        protected void InsertPage(PageDetail data)
        {
            DataRequestThread.GetInstance().SendMessage(delegate()
            {
                try
                {
                    using (PageDetailDao pageDetail = new PageDetailDao(this.noteId, this.NoteDataPath))
                    {
                        pageDetail.Insert(data);
                    }
                    // Inserting a page passes false to NoticeUpdate, while object inserts, updates
                    // and deletes pass true.
                    NoteContents.NoticeUpdate(this.noteId, false);
                }
                catch (Exception ex)
                {
                    NoteManager.GetInstance().ErrorDispatcher(ex);
                }
            });
        }

        protected void InsertObject(ObjectDetail data)
        {
            DataRequestThread.GetInstance().SendMessage(delegate()
            {
                try
                {
                    using (ObjectDetailDao objectDetail = new ObjectDetailDao(this.noteId, this.NoteDataPath))
                    {
                        objectDetail.Insert(data);
                    }
                    NoteContents.NoticeUpdate(this.noteId, true);
                }
                catch (Exception ex)
                {
                    NoteManager.GetInstance().ErrorDispatcher(ex);
                }
            });
        }

        protected void UpdatePage(PageDetail data, PageDetail.Selector[] selectors = null)
        {
            DataRequestThread.GetInstance().SendMessage(delegate()
            {
                try
                {
                    INotifiable notify = null;
                    using (PageDetailDao pageDetail = new PageDetailDao(this.noteId, this.NoteDataPath))
                    {
                        pageDetail.Update(data, selectors, notify);
                    }
                    // The flag comes from the selector list instead of being fixed: see
                    // IsPageEditUndoable.
                    NoteContents.NoticeUpdate(this.noteId, this.IsPageEditUndoable(selectors));
                }
                catch (Exception ex)
                {
                    NoteManager.GetInstance().ErrorDispatcher(ex);
                }
            });
        }

        protected void UpdatePage(Collection<RequestQuery> requests)
        {
            DataRequestThread.GetInstance().SendMessage(delegate()
            {
                try
                {
                    using (PageDetailDao pageDetail = new PageDetailDao(this.noteId, this.NoteDataPath))
                    {
                        pageDetail.UpdateRequest(requests, this.noteId);
                    }
                    NoteContents.NoticeUpdate(this.noteId, false);
                }
                catch (Exception ex)
                {
                    NoteManager.GetInstance().ErrorDispatcher(ex);
                }
            });
        }

        private bool IsPageEditUndoable(PageDetail.Selector[] selectors)
        {
            // Returns true only when selectors is non-null and its length equals the number of
            // distinct size selectors present. For example, {page_height, page_width} gives 2 ==
            // 2, true. {page_height, title-like other} gives 1 != 2, false. An empty array gives 0
            // == 0, true. Null stays false.
            bool editable = false;

            if (selectors != null)
            {
                // 更新される項目があるかチェック
                int sizeCounter = 0;

                if (selectors.Contains(PageDetail.Selector.page_height))
                {
                    sizeCounter++;
                }
                if (selectors.Contains(PageDetail.Selector.page_width))
                {
                    sizeCounter++;
                }

                // 更新項目の数=ページサイズに起因する項目である場合
                if (selectors.Count() == sizeCounter)
                {
                    // Undo/Redo不可
                    editable = true;
                }
            }
            return editable;
        }

        protected void UpdateObject(ObjectDetail data, params ObjectDetail.Selector[] selectors)
        {
            DataRequestThread.GetInstance().SendMessage(delegate()
            {
                try
                {
                    using (ObjectDetailDao objectDetail = new ObjectDetailDao(this.noteId, this.NoteDataPath))
                    {
                        // Because selectors is a params array, a call with no selectors passes an
                        // empty array, not null.
                        objectDetail.Update(data, selectors);
                    }
                    NoteContents.NoticeUpdate(this.noteId, true);
                }
                catch (Exception ex)
                {
                    NoteManager.GetInstance().ErrorDispatcher(ex);
                }
            });
        }

        /// <summary>
        /// A call without selectors binds to the Selector[] overload above, since this one has no
        /// default; this overload always passes false to NoticeUpdate.
        /// </summary>
        protected void UpdatePage(PageDetail data, PageDetail.NewSelector[] selectors)
        {
            DataRequestThread.GetInstance().SendMessage(delegate()
            {
                try
                {
                    INotifiable notify = null;
                    using (PageDetailDao pageDetail = new PageDetailDao(this.noteId, this.NoteDataPath))
                    {
                        pageDetail.Update(data, selectors, notify);
                    }
                    NoteContents.NoticeUpdate(this.noteId, false);
                }
                catch (Exception ex)
                {
                    NoteManager.GetInstance().ErrorDispatcher(ex);
                }
            });
        }
    }
}
