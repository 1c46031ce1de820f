/*
 * Keeps one note's pages in memory and manages their lifetime, order and thumbnails, passing
 * storage work to a NoteProperties object. OpenNote and CloseNote keep a reference count. An open
 * while released loads every stored page into the pages dictionary. The last close writes the
 * manifest and then, on two data request threads, waits on properties before dropping the pages if
 * no open or close has arrived since. Creating, pasting, deleting and reordering pages shift page
 * indexes here and send the ascending order back to properties through Reorder. Thumbnails come
 * from saved previews or from drawing a page on the WPF dispatcher.
 */
using System.Linq;

namespace Sharp.RenbeTix.SHPenControl
{
    internal class Note
    {
        #region data

        /// <summary>
        /// Shared with every Page created here, and the source of NoteFolderPath used when stored
        /// page data is read.
        /// </summary>
        private DataConnection connection;
        /// <summary>
        /// Receives every storage call: page lists, previews, manifest, bookmarks, edit state, and
        /// suspending or waiting on its background processing.
        /// </summary>
        private SHPenObject.NoteProperties properties;
        /// <summary>
        /// Copied in the constructor and used both as the size previews are saved at and as the
        /// smallest size GetPageThumbnailSub will scale to.
        /// </summary>
        private readonly System.Drawing.Size saveThumbnailSize;
        /// <summary>
        /// Thread that thumbnails are drawn on; GetPageThumbnail marshals to it from any other
        /// thread.
        /// </summary>
        private System.Windows.Threading.Dispatcher Dispatcher;

        /// <summary>
        /// Number of OpenNote calls not yet matched by CloseNote; IsOpened is true while it is
        /// above zero.
        /// </summary>
        private int ReferenceNote;
        /// <summary>
        /// Number of last closes whose background wait has not finished; Release is skipped while
        /// it is above zero.
        /// </summary>
        private int CloseCount;

        /// <summary>
        /// The getter reads note data on every call, so the stored flag only counts for PDF notes
        /// with a non-empty original file name. For example, a PDF note with no original name
        /// returns false even when the flag is true.
        /// </summary>
        public bool IsPDFWriteBack
        {
            get
            {
                SHPenData.NoteData noteData = this.GetData();
                if (noteData.OriginalType != SHPenData.Types.FileTypes.Pdf)
                {
                    return false;
                }
                if (string.IsNullOrEmpty(noteData.OriginalFileName))
                {
                    return false;
                }

                return isPDFWriteBack;
            }
            set
            {
                isPDFWriteBack = value;
            }
        }
        /// <summary>
        /// Starts true, but the constructor overwrites it with the value from the controller's
        /// basic info.
        /// </summary>
        private bool isPDFWriteBack = true;

        /// <summary>
        /// Keys are compared through the SHPenData.ID comparer passed here. The dictionary is empty
        /// while the note is released and is filled by Acquire through LoadPage.
        /// </summary>
        private System.Collections.Generic.Dictionary<SHPenData.PageId, Page> pages = new System.Collections.Generic.Dictionary<SHPenData.PageId, Page>(new SHPenData.ID());

        /// <summary>
        /// Starts true so that the first Acquire loads the pages.
        /// </summary>
        private bool IsReleased = true;

        /// <summary>
        /// locker guards the load and release of the pages dictionary in Acquire and Release;
        /// thumbnail_locker serializes thumbnail drawing in GetPageThumbnail.
        /// </summary>
        private object locker = new object();
        private object thumbnail_locker = new object();

        /// <summary>
        /// Only sets up state; no pages are loaded until OpenNote calls Acquire. The NoteProperties
        /// overload depends on noteData: with it, the note id and noteData are passed; without it,
        /// only pageData and the backup flag are passed and noteId is not used. A null dispatcher
        /// falls back to the application dispatcher.
        /// </summary>
        public Note(SHPenData.NoteId noteId, DataConnection dataConnection, System.Drawing.Size saveThumbnailSize, System.Windows.Threading.Dispatcher dispatcher, SHPenData.PageData pageData = null, SHPenData.NoteData noteData = null, bool isLoadBackup = false)
        {
            this.connection = dataConnection;

            if (dispatcher == null)
            {
                Dispatcher = System.Windows.Application.Current.Dispatcher;
            }
            else
            {
                Dispatcher = dispatcher;
            }

            this.saveThumbnailSize = new System.Drawing.Size(saveThumbnailSize.Width, saveThumbnailSize.Height);
            if (noteData != null)
            {
                this.properties = new Sharp.RenbeTix.SHPenObject.NoteProperties(this.connection, pageData, noteData, noteId, isLoadBackup);
            }
            else
            {
                this.properties = new Sharp.RenbeTix.SHPenObject.NoteProperties(this.connection, pageData, isLoadBackup);
            }
            // Goes through the property setter, so it only stores the flag; the getter's PDF
            // checks still apply on every read.
            this.IsPDFWriteBack = ElnoVo.SHPenController.GetInstance().GetBasicInfoData().IsPdfWriteBack;
        }

        public string NoteFolderPath
        {
            get { return this.connection.NoteFolderPath; }
        }

        public bool IsOpened
        {
            get { return ReferenceNote > 0; }
        }

        public bool IsClosing
        {
            get { return CloseCount > 0; }
        }

        public bool IsEdited
        {
            // Waits for properties to finish pending processing first, so the edited flag reflects
            // any work still queued.
            get { this.properties.WaitProcess(); return this.properties.IsEdited; }
        }


        #endregion data

        #region Note

        public SHPenData.NoteId GetNoteId()
        {
            return this.properties.ID;
        }

        public int GetPageCount()
        {
            // Counts only Normal pages; sticky notes and any other page type are left out.
            return this.pages.Where<System.Collections.Generic.KeyValuePair<SHPenData.PageId, Page>>(x => x.Value.GetPageData().PageType == SHPenData.Types.PageTypes.Normal).ToList<System.Collections.Generic.KeyValuePair<SHPenData.PageId, Page>>().Count;
        }

        /// <summary>
        /// Returns the first page found with index 0 in dictionary enumeration order, or null when
        /// none matches, for example while the pages are released.
        /// </summary>
        public SHPenData.PageId GetFirstPage()
        {
            foreach (Page page in this.pages.Values)
            {
                if (page.GetPageIndex() == 0)
                {
                    return page.GetPageId();
                }
            }
            return null;
        }
        /// <summary>
        /// The three orders differ in what they include. None returns every key in dictionary
        /// order; Ascending leaves out sticky notes and sorts by page index; Descending keeps every
        /// page type. Any other sort type gives an empty collection.
        /// </summary>
        public System.Collections.ObjectModel.Collection<SHPenData.PageId> GetSortedPages(SHPenData.Types.SortTypes type)
        {
            switch (type)
            {
                case SHPenData.Types.SortTypes.None:
                    return new System.Collections.ObjectModel.Collection<SHPenData.PageId>(this.pages.Keys.ToList<SHPenData.PageId>());

                case SHPenData.Types.SortTypes.Ascending:
                    return new System.Collections.ObjectModel.Collection<SHPenData.PageId>(this.pages.Values.Where<Page>(x => (x.GetPageData().PageType != SHPenData.Types.PageTypes.StickyNote)).OrderBy<Page, int>(x => x.GetPageIndex()).Select<Page, SHPenData.PageId>(y => y.GetPageId()).ToList<SHPenData.PageId>());

                case SHPenData.Types.SortTypes.Descending:
                    return new System.Collections.ObjectModel.Collection<SHPenData.PageId>(this.pages.Values.OrderByDescending<Page, int>(x => x.GetPageIndex()).Select<Page, SHPenData.PageId>(y => y.GetPageId()).ToList<SHPenData.PageId>());
            }
            return new System.Collections.ObjectModel.Collection<SHPenData.PageId>();
        }

        public int GetStickyNotePageCount()
        {
            return this.pages.Values.Where<Page>(x => x.GetPageData().PageType == SHPenData.Types.PageTypes.StickyNote).ToList<Page>().Count;
        }

        public System.Collections.ObjectModel.ObservableCollection<SHPenData.PageId> GetStickyNotePages(SHPenData.PageId parentPageId)
        {
            // A sticky note belongs to a parent when its ParentPageID string equals the parent
            // id's Value converted to text; matches are ordered by ZIndex, lowest first.
            return new System.Collections.ObjectModel.ObservableCollection<SHPenData.PageId>(this.pages.Where<System.Collections.Generic.KeyValuePair<SHPenData.PageId, Page>>(x => x.Value.GetPageData().ParentPageID.Equals(parentPageId.Value.ToString())).OrderBy<System.Collections.Generic.KeyValuePair<SHPenData.PageId, Page>, int>(x => x.Value.GetPageData().ZIndex).Select<System.Collections.Generic.KeyValuePair<SHPenData.PageId, Page>, SHPenData.PageId>(y => y.Value.GetPageId()).ToList<SHPenData.PageId>());
        }

        public bool Contains(SHPenData.PageId id)
        {
            return this.pages.ContainsKey(id);
        }

        /// <summary>
        /// Throws the Parameter error for unknown ids, which includes every id after Release has
        /// cleared the dictionary.
        /// </summary>
        public Page GetPage(SHPenData.PageId id)
        {

            if (!this.pages.ContainsKey(id))
            {
                throw new ElnoVo.SHPenException(ElnoVo.SHPenException.Errors.Parameter);
            }

            return this.pages[id];
        }
        #endregion Note
        #region ノート情報

        public SHPenData.NoteData GetData()
        {
            return this.properties.GetData();
        }
        /// <summary>
        /// The bookmark methods pass straight through to properties; the pages dictionary plays no
        /// part in them.
        /// </summary>
        public void SetBookmarkData(SHPenData.BookmarkData bookmarkData)
        {
            this.properties.SetBookmarkData(bookmarkData);
        }

        public void UpdateBookmarkData(SHPenData.BookmarkData bookmarkData)
        {
            this.properties.UpdateBookmarkData(bookmarkData);
        }

        public void DeleteBookmarkData(SHPenData.BookmarkData bookmarkData)
        {
            this.properties.DeleteBookmarkData(bookmarkData);
        }

        public SHPenData.BookmarkData GetBookmarkDataAt(int position)
        {
            return this.properties.GetBookmarkDataAt(position);
        }

        public SHPenData.BookmarkData[] GetBookmarkData()
        {
            return this.properties.GetBookmarkData();
        }

        public void SetViewDate(long date)
        {
            this.properties.ViewDate = date;
        }

        #endregion ノート情報
        #region ノート開閉

        /// <summary>
        /// The count is raised before Acquire, and Acquire loads only when released, so nested
        /// opens share the pages already loaded.
        /// </summary>
        public void OpenNote()
        {
            ReferenceNote++;
            Acquire();
        }

        /// <summary>
        /// Does nothing when the note is not open; only the close that brings the count to zero
        /// writes the manifest and schedules the release.
        /// </summary>
        public void CloseNote(bool createThumbnail = false)
        {
            if (IsOpened)
            {
                ReferenceNote--;
                if (!IsOpened)
                {
                    // CloseCount is raised before any work so a release queued by an earlier close
                    // sees this one pending and leaves the pages in place. The manifest uses the
                    // ascending order, so sticky notes are not listed, and with the existence
                    // check on it redraws previews for opened pages and for pages whose preview
                    // file is missing.
                    CloseCount++;
                    CreateManifest(GetSortedPages(SHPenData.Types.SortTypes.Ascending), createThumbnail, true);
                    // The release runs in two hops: properties.WaitRequest on the thread from
                    // GetTask, then properties.WaitEnd on the thread from WaitTask, and only then
                    // the count check.
                    SHPenDataAccess.DataRequestThread thread = SHPenDataAccess.DataRequestThread.GetTask();
                    SHPenDataAccess.DataRequestThread getBitmap = SHPenDataAccess.DataRequestThread.WaitTask();
                    thread.SendMessage(() =>
                    {
                        try
                        {
                            properties.WaitRequest();
                            getBitmap.SendMessage(() =>
                            {
                                try
                                {
                                    properties.WaitEnd();
                                    CloseCount--;
                                    // Rechecked after the waits because the note may have been
                                    // reopened or closed again meanwhile. Example: open, close
                                    // (CloseCount 1), open, close (CloseCount 2); the first
                                    // callback drops the count to 1 and skips, and the second
                                    // drops it to 0 and releases.
                                    if (!IsOpened && !IsClosing)
                                    {
                                        Release();
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    // Errors on these background threads go to the NoteManager
                                    // error dispatcher because no caller is waiting on them.
                                    NoteManager.GetInstance().ErrorDispatcher(ex);
                                }
                            });
                        }
                        catch (System.Exception ex)
                        {
                            NoteManager.GetInstance().ErrorDispatcher(ex);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Loads each stored page's data from the note folder, then calls Proofreading so
        /// properties hold the same ascending order as the page indexes.
        /// </summary>
        private void Acquire()
        {
            lock (locker)
            {
                if (IsReleased)
                {
                    IsReleased = false;
                    foreach (System.Collections.Generic.KeyValuePair<SHPenData.PageId, SHPenDataAccess.PageDetail> pair in this.properties.GetPages())
                    {
                        // LoadPage throws on a duplicate id, which cannot happen here because the
                        // dictionary was cleared when IsReleased was set.
                        this.LoadPage(pair.Key, pair.Value.GetData(this.NoteFolderPath));
                    }
                    this.Proofreading();
                }

            }
        }

        /// <summary>
        /// IsOpened is checked again under the lock because an OpenNote may have run after the
        /// close callback's own check.
        /// </summary>
        private void Release()
        {
            lock (locker)
            {
                if (!IsReleased && !IsOpened)
                {
                    // Page operators are removed for the current keys before Clear, since after
                    // Clear the ids are gone.
                    SHPenObject.NoteProperties.RemovePageOperator(pages.Keys);
                    pages.Clear();
                    IsReleased = true;
                    // Forces a collection right after the page objects are dropped.
                    System.GC.Collect();
                }
            }
        }

        /// <summary>
        /// Sends the ascending order, without sticky notes, to properties so its stored order
        /// follows the page indexes.
        /// </summary>
        private void Proofreading()
        {
            System.Collections.ObjectModel.Collection<SHPenData.PageId> sorted = this.GetSortedPages(SHPenData.Types.SortTypes.Ascending);
            this.properties.Reorder(sorted);
        }
        #endregion ノート開閉
        #region ノート更新

        /// <summary>
        /// Must be paired with EndSave, which resumes processing; SetNoteName shows the pattern
        /// around CreateManifest.
        /// </summary>
        public void PrepareSave()
        {
            properties.SuspendProcess();
        }

        /// <summary>
        /// Resumes properties processing first; isEditClear then also resets the edited flag so the
        /// saved state counts as unchanged.
        /// </summary>
        public void EndSave(bool isEditClear)
        {
            properties.ResumeProcess();
            if (isEditClear)
            {
                properties.ClearEdited();
            }
        }

        public void RegistSearchText()
        {
            properties.RegistSearchText();
        }

        public void UndoEdited()
        {
            properties.UndoEdited();
        }

        public void ClearEdited()
        {
            properties.ClearEdited();
        }

        /// <summary>
        /// Only the pages dictionary is renumbered; properties are not reordered here. When index
        /// equals position, the else filter matches nothing and the page keeps its index. Pages of
        /// every type between the two indexes are shifted.
        /// </summary>
        public void ReorderingPage(SHPenData.PageId id, int position)
        {
            if (!this.pages.ContainsKey(id))
            {
                throw new ElnoVo.SHPenException(ElnoVo.SHPenException.Errors.Parameter);
            }

            int index = this.pages[id].GetPageIndex();

            //ページの並び替えによって並び変わさるものからページインデックスを１つ減らす／増やす

            if (index < position)
            {
                //  |   |   |   | i |   |   |   | p |   |
                //i  = 4, p  =  8 の時
                //正の方向に並び替え  ---------->
                //   |   |   |   | *1| *1| *1| *1|   |   |
                //     0   1   2   3   4   5   6   7   8   9

                foreach (Page page in this.pages.Values.Where<Page>(x => x.GetPageIndex() <= position && x.GetPageIndex() > index))
                {
                    page.SetPageIndex(page.GetPageIndex() - 1);
                }
            }
            else
            {
                //  |   |   |   | p |   |   |   | i |   |
                //p  = 4, i  =  8 の時
                //負の方向に並び変え  -------->
                //   |   |   |   |   | *1| *1| *1| *1|   |
                //     0   1   2   3   4   5   6   7   8   9

                foreach (Page page in this.pages.Values.Where<Page>(x => x.GetPageIndex() >= position && x.GetPageIndex() < index))
                {
                    page.SetPageIndex(page.GetPageIndex() + 1);
                }
            }
            this.pages[id].SetPageIndex(position);
        }
        #endregion ノート更新
        #region ページ更新

        /// <summary>
        /// The new page gets a fresh id built from the note id. A Normal page whose PageIndex is at
        /// most the number of Normal pages pushes every page at or after that index up by one.
        /// Example: pages 0, 1, 2 and a new page at 1 move the old 1 and 2 to 2 and 3.
        /// </summary>
        public SHPenData.PageId CreatePage(SHPenData.PageData data)
        {
            Page newPage = new Page(this, this.connection, data, new SHPenData.PageId(GetNoteId()), false);
            if (data.PageType == SHPenData.Types.PageTypes.Normal)
            {
                if (data.PageIndex <= this.pages.Where<System.Collections.Generic.KeyValuePair<SHPenData.PageId, Page>>(x => x.Value.GetPageData().PageType == SHPenData.Types.PageTypes.Normal).ToList<System.Collections.Generic.KeyValuePair<SHPenData.PageId, Page>>().Count)
                {
                    // ToList takes the matches before any index changes, so raising an index
                    // cannot change which pages the filter picks.
                    foreach (Page page in this.pages.Values.Where<Page>(x => x.GetPageIndex() >= data.PageIndex).ToList())
                    {
                        page.SetPageIndex(page.GetPageIndex() + 1);
                    }
                }
            }
            this.pages.Add(newPage.GetPageId(), newPage);
            // Only Normal pages are drawn once to save a preview; sticky notes and other types are
            // added without one.
            if (data.PageType == SHPenData.Types.PageTypes.Normal)
            {
                newPage.OpenPage(true);
                this.SetPageThumbnail(newPage.GetPageId(), newPage.GetDrawBitmap());
                newPage.ClosePage(false);
            }
            return newPage.GetPageId();
        }

        /// <summary>
        /// Used for pages read from storage, so the caller's id is kept. Adding an id that is
        /// already present throws the Parameter error.
        /// </summary>
        public void LoadPage(SHPenData.PageId pageId, SHPenData.PageData data)
        {
            if (!this.pages.ContainsKey(pageId))
            {
                Page newPage = new Page(this, this.connection, data, pageId, true);
                this.pages.Add(pageId, newPage);
            }
            else
            {
                throw new ElnoVo.SHPenException(ElnoVo.SHPenException.Errors.Parameter);
            }
        }

        /// <summary>
        /// Negative positions throw. The position is written into the pasted page data and all
        /// changes run inside an UpdateBlock on properties.
        /// </summary>
        public SHPenData.PageId PastePage(PageDataObject dataObject, int position, bool isAttached = true)
        {
            if (position < 0)
            {
                throw new ElnoVo.SHPenException(ElnoVo.SHPenException.Errors.Parameter);
            }

            dataObject.PageData.PageIndex = position;
            Page page = null;

            using (new SHPenObject.UpdateBlock(this.properties))
            {
                page = new Page(this, this.connection, dataObject.PageData, new SHPenData.PageId(GetNoteId()), false);

                // pages.Count counts every page type. The sorted list is built before the page is
                // added to the dictionary, so the new page does not appear twice in the list given
                // to Reorder.
                if ((pages.Count >= position) && (dataObject.PageData.PageType == SHPenData.Types.PageTypes.Normal))
                {
                    System.Collections.ObjectModel.Collection<SHPenData.PageId> sorted = this.GetSortedPages(SHPenData.Types.SortTypes.Ascending);
                    // This assumes position is 1-based. The insert index is kept within the sorted
                    // list, so a position of 0 inserts first and a position past the list appends.
                    sorted.Insert(System.Math.Min(System.Math.Max(position - 1, 0), sorted.Count), page.GetPageId());

                    this.properties.Reorder(sorted);
                }

                pages.Add(page.GetPageId(), page);

                // The page is opened only for pasting its objects and is closed again at once;
                // isAttached is passed to all three calls.
                page.OpenPage(isAttached);
                page.PasteObjects(dataObject.Objects, isAttached);
                page.ClosePage(isAttached);
            }

            // Only attached pastes flush pending WPF rendering at Loaded priority.
            if (isAttached)
            {
                SHPenUtility.ThreadUtility.FlushWindowsRendering(System.Windows.Threading.DispatcherPriority.Loaded);
            }
            return page.GetPageId();
        }

        /// <summary>
        /// An empty collection throws. Ids not in the dictionary are skipped here but are still
        /// passed to properties.Remove. Remaining pages keep their indexes in the dictionary; only
        /// their ascending order is sent to Reorder.
        /// </summary>
        public void DeletePage(System.Collections.ObjectModel.Collection<SHPenData.PageId> ids)
        {
            if (ids.Count <= 0)
            {
                throw new ElnoVo.SHPenException(ElnoVo.SHPenException.Errors.Parameter);
            }

            using (new SHPenObject.UpdateBlock(this.properties))
            {
                foreach (SHPenData.PageId id in ids)
                {
                    if (this.pages.Keys.Contains(id))
                    {
                        Page page = pages[id];
                        // Each page is opened only so that its attachments can be removed before
                        // it leaves the dictionary.
                        page.OpenPage(false);
                        page.RemovePageAttachments();
                        page.ClosePage(false);

                        pages.Remove(id);
                    }
                }

                this.properties.Remove(ids);

                System.Collections.ObjectModel.Collection<SHPenData.PageId> sorted = this.GetSortedPages(SHPenData.Types.SortTypes.Ascending);
                this.properties.Reorder(sorted);
            }
        }

        #endregion ページ更新
        #region ページ情報
        public System.Windows.Media.Imaging.BitmapImage GetNotePreview()
        {
            return this.properties.LoadPreviewFirst();
        }

        public string GetThumbnailPath(SHPenData.PageId pageId)
        {
            return this.properties.GetThumbnailPath(pageId);
        }

        /// <summary>
        /// Unknown ids throw. Unopened pages start from their saved preview; opened pages get none,
        /// so their current drawing is used. On the dispatcher thread the result is built under the
        /// lock; other threads get null when the page was removed before the dispatcher ran.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource GetPageThumbnail(SHPenData.PageId pageId, System.Windows.Size size = default(System.Windows.Size))
        {
            System.Windows.Media.Imaging.BitmapSource bitmapSource = null;
            System.Windows.Media.Imaging.BitmapSource thumbnail = null;
            Page page = null;

            lock (this.thumbnail_locker)
            {
                if (!this.pages.ContainsKey(pageId))
                {
                    throw new ElnoVo.SHPenException(ElnoVo.SHPenException.Errors.Parameter);
                }
                page = this.pages[pageId];

                if (!page.IsOpened)
                {
                    bitmapSource = this.properties.LoadPreview(pageId);
                }
                if (Dispatcher.CheckAccess())
                {
                    thumbnail = GetPageThumbnailSub(bitmapSource, page, size);
                    return thumbnail;
                }
            }

            // Other threads leave the lock before Invoke, so the dispatcher thread can take it.
            Dispatcher.Invoke(new System.Action(() =>
            {
                lock (this.thumbnail_locker)
                {
                    if (this.pages.ContainsKey(pageId))
                    {
                        thumbnail = GetPageThumbnailSub(bitmapSource, page, size);
                    }
                }
            }));

            return thumbnail;
        }

        public System.Windows.Media.Imaging.BitmapSource GetBookMarkPreview(SHPenData.PageId pageId, int bookMarkIndex)
        {
            if (!this.pages.ContainsKey(pageId))
            {
                throw new ElnoVo.SHPenException(ElnoVo.SHPenException.Errors.Parameter);
            }

            return this.properties.LoadBookMarkPreview(pageId, bookMarkIndex);
        }

        /// <summary>
        /// Without a saved preview the page is drawn, and it is opened and closed around the
        /// drawing when it was not open; a failed drawing returns null. A requested size, or a
        /// fresh drawing with a non-zero save size, takes the scaling branch; otherwise the saved
        /// preview is returned as it is.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapSource GetPageThumbnailSub(System.Windows.Media.Imaging.BitmapSource bitmapSource, Page page, System.Windows.Size size)
        {
            System.Windows.Media.Imaging.BitmapSource thumbnail = null;

            if (bitmapSource == null)
            {
                if (page.IsOpened)
                {
                    thumbnail = page.GetDrawBitmap();
                }
                else
                {
                    page.OpenPage(true);
                    thumbnail = page.GetDrawBitmap();
                    page.ClosePage(false);
                }


                if (thumbnail == null)
                {
                    return null;
                }

            }
            // The && pairs bind before ||. Example: the default size (0, 0) with a saved preview
            // takes the else branch and returns that preview unscaled.
            if (!size.Width.Equals(0) && !size.Height.Equals(0) || (bitmapSource == null && !saveThumbnailSize.Width.Equals(0) && !saveThumbnailSize.Height.Equals(0)))
            {
                if (thumbnail == null)
                {
                    thumbnail = bitmapSource;
                }
                // The target is raised to at least the save size. Example: a request of 200 by 150
                // with a save size of 320 by 240 scales toward 320 by 240.
                if (size.Width < saveThumbnailSize.Width)
                {
                    size.Width = saveThumbnailSize.Width;
                }
                if (size.Height < saveThumbnailSize.Height)
                {
                    size.Height = saveThumbnailSize.Height;
                }

                double scale = SHPenUtility.ImageUtility.AdjstMaxScale(thumbnail.Width, thumbnail.Height, size);
                // Only scales below 1 are applied, so a thumbnail is shrunk to fit but never
                // enlarged.
                if (scale < 1)
                {
                    System.Windows.Media.ScaleTransform trans = new System.Windows.Media.ScaleTransform(scale, scale, 0, 0);
                    thumbnail = SHPenUtility.ImageUtility.ConvertFromBitmapSource(new System.Windows.Media.Imaging.TransformedBitmap(thumbnail, trans), null);
                }
            }
            else
            {
                thumbnail = bitmapSource;
            }

            return thumbnail;
        }

        /// <summary>
        /// Uses the same shrink-only scaling as page thumbnails, but with no lower bound from the
        /// save size.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource GetBookmarkThumbnail(System.Windows.Media.Imaging.BitmapSource bitmapSource, System.Windows.Size size)
        {
            double scale = SHPenUtility.ImageUtility.AdjstMaxScale(bitmapSource.Width, bitmapSource.Height, size);
            if (scale < 1)
            {
                System.Windows.Media.ScaleTransform trans = new System.Windows.Media.ScaleTransform(scale, scale, 0, 0);
                bitmapSource = SHPenUtility.ImageUtility.ConvertFromBitmapSource(new System.Windows.Media.Imaging.TransformedBitmap(bitmapSource, trans), null);
            }
            return bitmapSource;
        }

        /// <summary>
        /// Sticky notes are left out and pages come in ascending index order; an entry can be null
        /// when a page's thumbnail could not be made.
        /// </summary>
        public System.Collections.ObjectModel.Collection<System.Windows.Media.Imaging.BitmapSource> GetPageThumbnails(System.Windows.Size size = default(System.Windows.Size))
        {
            System.Collections.ObjectModel.Collection<System.Windows.Media.Imaging.BitmapSource> col = new System.Collections.ObjectModel.Collection<System.Windows.Media.Imaging.BitmapSource>();
            foreach (Page page in this.pages.Values.Where<Page>(y => !(SHPenData.Types.PageTypes.StickyNote == y.GetPageData().PageType)).OrderBy<Page, int>(x => x.GetPageIndex()).ToList<Page>())
            {
                col.Add(this.GetPageThumbnail(page.GetPageId(), size));
            }
            return col;
        }

        /// <summary>
        /// Unknown ids are ignored without error; the preview is stored at the save size.
        /// </summary>
        public void SetPageThumbnail(SHPenData.PageId pageId, System.Windows.Media.Imaging.BitmapSource preview)
        {
            if (!this.pages.Keys.Contains(pageId))
            {
                return;
            }

            this.properties.SavePreview(pageId, preview, this.saveThumbnailSize);
        }

        public void SetBookMarkPageThumbnail(SHPenData.PageId pageId, System.Windows.Media.Imaging.BitmapSource preview, int bookMarkIndex)
        {
            if (!this.pages.ContainsKey(pageId))
            {
                return;
            }

            this.properties.SaveBookMarkPreview(pageId, preview, this.saveThumbnailSize, bookMarkIndex);

        }
        /// <summary>
        /// Unlike SetPageThumbnail, an unknown id throws here from the dictionary indexer.
        /// </summary>
        public void SavePageThumbnail(SHPenData.PageId pageId)
        {
            SetPageThumbnail(pageId, this.pages[pageId].GetDrawBitmap());
        }
        #endregion ページ情報
        #region ファイル操作

        public void WritePenSetting(SHPenData.PenSetting pen)
        {
        }

        public SHPenData.PenSetting ReadPenSetting()
        {
            return new SHPenData.PenSetting();
        }

        public System.Collections.ObjectModel.Collection<SHPenData.EndStatusData> LoadEndStatus()
        {
            return this.properties.LoadEndStatus();
        }

        public void SaveEndStatus(System.Collections.ObjectModel.Collection<SHPenData.EndStatusData> statusDatas)
        {
            this.properties.SaveEndStatus(statusDatas);
        }

        public void ClearEndStatus()
        {
            this.properties.ClearEndStatus();
        }

        /// <summary>
        /// Without createThumbnail only the manifest is saved. Without the existence check every
        /// preview is cleared and redrawn. With the check, opened pages are always redrawn and
        /// unopened pages only when their preview file is missing. Every id must be in the
        /// dictionary, or the indexer throws.
        /// </summary>
        public void CreateManifest(System.Collections.ObjectModel.Collection<SHPenData.PageId> ids, bool createThumbnail = true, bool checkThumbnailFileExist = false)
        {
            if (createThumbnail)
            {
                if (!checkThumbnailFileExist)
                {
                    this.properties.ClearPreview();
                }
                foreach (SHPenData.PageId id in ids)
                {
                    string path = this.properties.GetThumbnailPath(id);
                    if (!(!this.pages[id].IsOpened & checkThumbnailFileExist) || !System.IO.File.Exists(path))
                    {
                        this.properties.SavePreview(id, this.GetPageThumbnail(id), this.saveThumbnailSize);
                        // Pending rendering is flushed after each page, so each thumbnail is
                        // finished before the next one is drawn.
                        SHPenUtility.ThreadUtility.FlushWindowsRendering(System.Windows.Threading.DispatcherPriority.Loaded);
                    }
                }
            }
            this.properties.SaveManifest(ids);
        }

        #endregion ファイル操作
        #region ページの既定値

        /// <summary>
        /// The name is always stored. For an open note the manifest is also rewritten at once,
        /// without thumbnails, in dictionary order including sticky notes, and the edited flag is
        /// then cleared.
        /// </summary>
        public void SetNoteName(string name)
        {
            this.properties.NoteName = name;
            if (this.IsOpened)
            {
                this.PrepareSave();
                this.CreateManifest(this.GetSortedPages(SHPenData.Types.SortTypes.None), false, false);
                this.EndSave(true);
            }
        }

        public void SetNoteIndex(int index)
        {
            this.properties.NoteIndex = index;
        }

        /// <summary>
        /// A null argument changes nothing, and the page size is always copied. A White background
        /// also resets the grid and stores color, fit type and image; the image is stored only when
        /// the fit type is not Decimation. A Transparent background stores only the type.
        /// </summary>
        public void SetDefaultPageData(SHPenData.PageData pageData)
        {
            if (pageData == null)
            {
                return;
            }
            properties.PageDefaultHeight = pageData.PageSize.Height;
            properties.PageDefaultWidth = pageData.PageSize.Width;
            if (pageData.Background.BackgroundType == SHPenData.Types.BackgroundTypes.White)
            {
                SHPenData.BackgroundSettingWhite backSetting = pageData.Background as SHPenData.BackgroundSettingWhite;
                if (backSetting != null)
                {
                    properties.PageDefaultBgType = backSetting.BackgroundType;
                    properties.PageDefaultGridInterval = 0.0;
                    properties.PageDefaultGridDash = null;
                    properties.PageDefaultBgColor = backSetting.GetColor();
                    properties.PageDefaultBgFitType = backSetting.BgFitType;
                    if (backSetting.BgImage != null && backSetting.BgFitType != SHPenData.Types.BackgroundFitTypes.Decimation)
                    {
                        properties.PageDefaultBgImage = backSetting.BgImage;
                        return;
                    }
                    properties.PageDefaultBgImage = null;
                    return;
                }
            }
            else
            {
                SHPenData.BackgroundSettingTransparent backSetting2 = pageData.Background as SHPenData.BackgroundSettingTransparent;
                if (backSetting2 != null)
                {
                    properties.PageDefaultBgType = backSetting2.BackgroundType;
                }
            }
        }

        /// <summary>
        /// Builds Normal page data from the stored defaults; the background image is left out when
        /// the fit type is Decimation, matching SetDefaultPageData.
        /// </summary>
        public SHPenData.PageData GetDefaultPageData()
        {
            SHPenData.BitmapData bgImage = null;
            SHPenData.BackgroundSetting background = null;
            if (properties.PageDefaultBgType == SHPenData.Types.BackgroundTypes.White)
            {
                if (properties.PageDefaultBgFitType != SHPenData.Types.BackgroundFitTypes.Decimation)
                {
                    bgImage = properties.PageDefaultBgImage;
                }
                background = new SHPenData.BackgroundSettingWhite(properties.PageDefaultBgColor.Color, properties.PageDefaultBgFitType, bgImage);
            }
            else
            {
                background = new SHPenData.BackgroundSettingTransparent();
            }
            return new SHPenData.PageData(SHPenData.Types.PageTypes.Normal, new System.Windows.Size(properties.PageDefaultWidth, properties.PageDefaultHeight), background, 0L);
        }

        #endregion ページの既定値
        #region ページの情報

        public SHPenData.Types.BackgroundTypes GetNoteType()
        {
            // Takes the first key in dictionary order, not the page with the lowest index; on an
            // empty note First throws InvalidOperationException.
            SHPenData.PageId pageId = this.GetSortedPages(SHPenData.Types.SortTypes.None).First<SHPenData.PageId>();
            return this.GetPage(pageId).GetBackGround().BackgroundType;
        }

        /// <summary>
        /// Orders results by page index and drops sticky-note pages; GetPage throws for a result
        /// whose page is unknown. The caller's collection is emptied, and the results come back in
        /// a new collection.
        /// </summary>
        public System.Collections.ObjectModel.Collection<ElnoVo.Note.SearchResultData> GetSortedSearchResultData(System.Collections.ObjectModel.Collection<ElnoVo.Note.SearchResultData> data)
        {
            System.Collections.ObjectModel.Collection<ElnoVo.Note.SearchResultData> resCollection = new System.Collections.ObjectModel.Collection<ElnoVo.Note.SearchResultData>();
            foreach (ElnoVo.Note.SearchResultData x in data.OrderBy<ElnoVo.Note.SearchResultData, int>(x => GetPage(x.PageId).GetPageIndex()).Where<ElnoVo.Note.SearchResultData>(x => GetPage(x.PageId).GetPageData().PageType != SHPenData.Types.PageTypes.StickyNote))
            {
                resCollection.Add(x);
            }
            data.Clear();
            data = resCollection;

            return data;
        }

        /// <summary>
        /// Ids not in the dictionary count as empty.
        /// </summary>
        public bool IsEmptyPage(SHPenData.PageId id)
        {
            bool isEmpty = true;
            if (this.pages != null && this.pages.Keys.Contains(id))
            {
                isEmpty = this.pages[id].IsEmpty();
            }
            return isEmpty;
        }

        public System.Collections.Generic.Dictionary<SHPenData.PageId, Sharp.RenbeTix.SHPenDataAccess.PageDetail> GetPages()
        {
            return this.properties.GetPages();
        }

        /// <summary>
        /// Flags every loaded page to rebuild its eraser image.
        /// </summary>
        public void UpdateEraserPreview()
        {
            foreach (Page page in this.pages.Values)
            {
                page.IsUpdateEraserImage = true;
            }
        }

        public void SetOriginalFileName(string name)
        {
            this.properties.OriginalFileName = name;
        }

        #endregion ページの情報
        #region 操作

        /// <summary>
        /// Records are replayed from the last to the first. Note-level records are skipped. Each
        /// page is opened once, before its first record, and after all records it gets a canvas and
        /// preview refresh and is closed. The returned ids are the distinct targets in the order
        /// they were handled.
        /// </summary>
        public System.Collections.ObjectModel.Collection<SHPenData.ID> Undo(SHPenData.UndoCollection uc)
        {
            System.Collections.ObjectModel.Collection<SHPenData.ID> olds = new System.Collections.ObjectModel.Collection<SHPenData.ID>();
            System.Collections.ObjectModel.Collection<SHPenData.ID> bitmaps = new System.Collections.ObjectModel.Collection<SHPenData.ID>();

            for (int i = uc.Count; i > 0; i--)
            {
                SHPenData.UndoData data = uc[i - 1];
                if (!(data.Target is SHPenData.NoteId))
                {
                    SHPenData.PageId id = null;
                    if (data.Target is SHPenData.PageId)
                    {
                        id = data.Target as SHPenData.PageId;
                    }
                    else if (data.Target is SHPenData.ObjectId)
                    {
                        // An object record is mapped to its parent page, so all records for one
                        // page share a single open and close.
                        id = (data.Target as SHPenData.ObjectId).ParentId;
                    }
                    if (!olds.Contains(data.Target))
                    {
                        olds.Add(data.Target);
                    }
                    if (!bitmaps.Contains(id))
                    {
                        bitmaps.Add(id);
                        GetPage(id).OpenPage(true);
                    }
                    GetPage(id).Undo(data);
                }
            }

            foreach (SHPenData.ID target in bitmaps)
            {
                if (target is SHPenData.PageId)
                {
                    SHPenData.PageId id = target as SHPenData.PageId;
                    Page page = GetPage(id);
                    page.UpdateCanvas();
                    page.UpdatePreview();
                    page.ClosePage(true);
                }
            }
            return olds;
        }

        /// <summary>
        /// Same page grouping as Undo, but records are replayed from first to last.
        /// </summary>
        public System.Collections.ObjectModel.Collection<SHPenData.ID> Redo(SHPenData.UndoCollection uc)
        {
            System.Collections.ObjectModel.Collection<SHPenData.ID> olds = new System.Collections.ObjectModel.Collection<SHPenData.ID>();
            System.Collections.ObjectModel.Collection<SHPenData.ID> bitmaps = new System.Collections.ObjectModel.Collection<SHPenData.ID>();

            foreach (SHPenData.UndoData data in uc)
            {
                if (!(data.Target is SHPenData.NoteId))
                {
                    SHPenData.PageId id = null;
                    if (data.Target is SHPenData.PageId)
                    {
                        id = data.Target as SHPenData.PageId;
                    }
                    else if (data.Target is SHPenData.ObjectId)
                    {
                        id = (data.Target as SHPenData.ObjectId).ParentId;
                    }
                    if (!olds.Contains(data.Target))
                    {
                        olds.Add(data.Target);
                    }
                    if (!bitmaps.Contains(id))
                    {
                        bitmaps.Add(id);
                        GetPage(id).OpenPage(true);
                    }
                    GetPage(id).Redo(data);
                }
            }

            foreach (SHPenData.ID target in bitmaps)
            {
                if (target is SHPenData.PageId)
                {
                    SHPenData.PageId id = target as SHPenData.PageId;
                    Page page = GetPage(id);
                    page.UpdateCanvas();
                    page.UpdatePreview();
                    page.ClosePage(true);
                }
            }
            return olds;
        }

        /// <summary>
        /// Builds an UndoData with the note id in both id arguments and pushes it onto the page
        /// undo manager.
        /// </summary>
        private void PushUndo(SHPenData.Types.OperationTypes.Operation type, object oldParam, object newParam, int RequiredByte)
        {
            SHPenData.UndoData undoData = new SHPenData.UndoData(GetNoteId(), GetNoteId(), type, oldParam, newParam, RequiredByte);
            SHPenControl.UndoManager.Page().PushOperation(undoData);
        }

        #endregion 操作
    }
}
