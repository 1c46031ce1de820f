/*
 * Keeps one current note and an open flag, and sends page, bookmark, thumbnail, save and undo
 * requests to that note, to the NoteManager and UndoManager singletons and to the clipboard
 * controller. A note must first be made current by CreateNote, an OpenNote overload or
 * MuPdfImportNote. Until CloseNote clears the flag, those calls return null instead of switching
 * notes. Page-adding paths clamp the target position to one past the last page and check
 * MaxPageCount from the basic info data before they change anything. Many public methods catch any
 * exception and rethrow it as SHPenException, so callers see one exception type.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.SHPenDataAccess;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenUtility;
using System.Threading;
using System.Xml;

namespace Sharp.RenbeTix.ElnoVo.Note
{
    /// <summary>
    /// メモ操作Controller
    /// </summary>
    public class SHPenNoteController
    {
        /// <summary>
        /// Polling period in milliseconds that WaitRequest sleeps between checks of the background
        /// data request thread.
        /// </summary>
        private const int INTERVAL = 100;

        /// <summary>
        /// カレントのメモ
        /// </summary>
        private Sharp.RenbeTix.SHPenControl.Note note;

        /// <summary>
        /// メモを開いているか
        /// </summary>
        private bool IsOpenedNote;

        /// <summary>
        /// キャンバスを生成する
        /// キャンバス操作と連携させるためにアプリケーションで一度だけ生成する必要がある
        /// </summary>
        /// <returns>キャンバス</returns>
        public SHPenCanvas CreateCanvas(double width, double height)
        {
            // 全ての条件を満たすので、インスタンス化して返却する
            return new SHPenCanvas(new Size(width, height));
        }

        /// <summary>
        /// キャンバスを生成する
        /// キャンバス操作と連携させるためにアプリケーションで一度だけ生成する必要がある
        /// </summary>
        /// <returns>キャンバス</returns>
        public SHPenCanvas CreateCanvas(Size size, int id)
        {
            // 全ての条件を満たすので、インスタンス化して返却する
            return new SHPenCanvas(size);
        }

        /// <summary>
        /// ページ追加
        /// </summary>
        /// <returns>追加したページのID</returns>
        public PageId AddPage(PageData pageData)
        {
            try
            {
                if (pageData == null)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }

                // Appends by passing the current page count plus one, so with 4 pages the new page
                // goes to position 5. The two-argument overload then does the range and limit
                // checks.
                return this.AddPage(pageData, (note.GetPageCount() + 1));
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary> 
        /// Add Bookmark
        /// </summary>
        /// <param name="BookmarkData"></param>
        public void SetBookmarkData(BookmarkData bookmarkData)
        {
            // The bookmark calls below pass straight to the current note with no argument checks
            // and no conversion to SHPenException. While no note has been set, they raise a
            // NullReferenceException.
            this.note.SetBookmarkData(bookmarkData);
        }

        /// <summary>
        /// Update Bookmark
        /// </summary>
        /// <param name="BookmarkData"></param>
        public void UpdateBookmarkData(BookmarkData bookmarkData)
        {
            this.note.UpdateBookmarkData(bookmarkData);
        }

        /// <summary>
        /// Delete Bookmark
        /// </summary>
        /// <param name="BookmarkData"></param>
        public void DeleteBookmarkData(BookmarkData bookmarkData)
        {
            this.note.DeleteBookmarkData(bookmarkData);
        }

        /// <summary>
        /// Get Bookmark Data
        /// </summary>
        /// <param name="position">Position to be get</param>
        /// <returns>Bookmark Data</returns>
        public BookmarkData GetBookmarkDataAt(int position)
        {
            // The position is passed on unchanged, and range handling is left to the note.
            return this.note.GetBookmarkDataAt(position);
        }

        /// <summary>
        /// Get All Bookmark Data
        /// </summary>
        /// <returns>Bookmark Data</returns>
        public BookmarkData[] GetBookmarkData()
        {
            return this.note.GetBookmarkData();
        }

        /// <summary>
        /// ページ挿入
        /// </summary>
        /// <returns>追加したページのID</returns>
        public PageId AddPage(PageData pageData, int position)
        {
            try
            {
                if (pageData == null)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }

                // Negative positions are rejected, but 0 is accepted here, unlike PastePage and
                // ReorderPage, which reject 0.
                if (position < 0)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }
                else if (position > (GetPageCount() + 1))
                {
                    // Positions past the end are clamped to one past the last page rather than
                    // rejected. For example, with 5 pages a request for 9 becomes 6 and the page
                    // is appended.
                    position = GetPageCount() + 1;
                }

                // The limit applies only to pages whose PageType is 0. With MaxPageCount 100 and
                // 100 pages present, a type-0 page is refused while pages of other types are still
                // added.
                if (((GetPageCount() + 1) > SHPenController.GetInstance().GetBasicInfoData().MaxPageCount)
                    && (pageData.PageType == 0))
                {
                    // 上限値より多いページ追加はエラーとする
                    throw new SHPenException(SHPenException.Errors.PageCountOver);
                }

                // The chosen position travels inside the page data; CreatePage takes it from there
                // and returns the new page's ID.
                pageData.PageIndex = position;

                return note.CreatePage(pageData);
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// ページ削除
        /// </summary>
        /// <param name="pageId">削除したページのID</param>
        public void DeletePage(PageId pageId)
        {
            try
            {
                if (pageId == null)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }

                // The note's delete takes a collection, so the single ID is wrapped in a one-item
                // list.
                Collection<PageId> ids = new Collection<PageId>();
                ids.Add(pageId);

                note.DeletePage(ids);

                // After the page is removed, the page undo stack targeting it in the current note
                // is dropped, so the undo history holds no entries for a deleted page.
                UndoManager.Page().DeleteTargetStack(this.GetNoteId(), pageId);
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// ページ削除(ページ 指定あり)
        /// </summary>
        /// <param name="pageId">削除したページのID</param>
        public void DeletePage(Collection<PageId> pageIdList)
        {
            try
            {
                // An empty list is rejected like null, so nothing is deleted and no undo stack is
                // touched.
                if (pageIdList == null || pageIdList.Count <= 0)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }

                note.DeletePage(pageIdList);

                // The undo stack of each listed page is cleared in turn, only after the whole
                // batch has been deleted from the note.
                foreach (PageId pageId in pageIdList)
                {
                    UndoManager.Page().DeleteTargetStack(this.GetNoteId(), pageId);
                }
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// ページ複製
        /// </summary>
        public void CopyPage(Collection<PageId> ids)
        {
            try
            {
                // Only null is rejected; an empty collection is still handed to the clipboard
                // controller.
                if (ids == null)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }

                // IDs are stored first and then pushed to the clipboard. PastePage later reads
                // them back through GetData and duplicates each page from its ID.
                ClipboardController.GetInstance().SetPageData(ids);
                ClipboardController.GetInstance().SetClipboard();
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// ページ貼り付け
        /// </summary>
        public Collection<PageId> PastePage()
        {
            try
            {
                // The whole paste is grouped into one page undo operation for the current note.
                // EndOperation sits in finally, so the operation is closed even when the paste
                // throws.
                UndoManager.Page().StartOperation(this.GetNoteId(), true);
                Collection<PageId> result;
                try
                {
                    // Index count+1 places the pasted pages after the last existing page.
                    result = this.PastePage(note.GetPageCount() + 1);
                }
                finally
                {
                    UndoManager.Page().EndOperation();
                }

                return result;
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// ページ貼り付け
        /// </summary>
        public Collection<PageId> PastePage(int index)
        {
            try
            {
                // Paste positions are 1-based: 0 and negative values are rejected, and an index
                // past the end is clamped to count+1.
                if (index <= 0)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }
                else if (index > (GetPageCount() + 1))
                {
                    index = GetPageCount() + 1;
                }

                Collection<PageId> results = new Collection<PageId>();
                // The clipboard may hold page IDs (from CopyPage) or page data objects, and each
                // form takes its own branch. Any other content leaves the result empty.
                object copyData = ClipboardController.GetInstance().GetData();
                if (copyData is Collection<PageId>)
                {
                    Collection<PageId> ids = copyData as Collection<PageId>;
                    if (ids != null)
                    {
                        // コピー・アンド・ペーストでページ総数が上限を超えるときには貼り付けできない
                        if ((GetPageCount() + ids.Count) > SHPenController.GetInstance().GetBasicInfoData().MaxPageCount)
                        {
                            // The check covers the whole batch before any page is added. For
                            // example, 98 pages plus 3 copied pages with MaxPageCount 100 gives
                            // 101, so the paste is refused and nothing is inserted.
                            throw new SHPenException(SHPenException.Errors.PageCountOver);
                        }

                        // The index is advanced after each page, so the copies are inserted one
                        // after another in clipboard order.
                        foreach (PageId id in ids)
                        {
                            PageId resultId = this.DuplicatePage(id, index++);
                            if (resultId != null)
                            {
                                results.Add(resultId);
                            }
                        }
                    }
                }
                else
                {
                    // The as cast yields null for any other clipboard content, which skips this
                    // branch.
                    Collection<PageDataObject> pageDataObjects = copyData as Collection<PageDataObject>;
                    if (pageDataObjects != null)
                    {
                        // コピー・アンド・ペーストでページ総数が上限を超えるときには貼り付けできない
                        if ((GetPageCount() + pageDataObjects.Count) > SHPenController.GetInstance().GetBasicInfoData().MaxPageCount)
                        {
                            throw new SHPenException(SHPenException.Errors.PageCountOver);
                        }

                        foreach (PageDataObject pageObj in pageDataObjects)
                        {
                            // Page data objects are pasted straight into the current note at the
                            // running index, without the per-page type check and source lookup
                            // that DuplicatePage does.
                            PageId resultId = note.PastePage(pageObj, index++, true);
                            if (resultId != null)
                            {
                                results.Add(resultId);
                            }
                        }
                    }
                }

                return results;
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// ページ包含チェック
        /// </summary>
        /// <param name="id">検索するページID</param>
        /// <returns>包含していればTrue</returns>
        public bool Contains(PageId id)
        {
            return note.Contains(id);
        }

        /// <summary>
        /// ページ複製
        /// </summary>
        /// <param name="id">複製するページID</param>
        /// <param name="position">挿入位置</param>
        /// <returns>複製したページのID</returns>
        public PageId DuplicatePage(PageId id, int position)
        {
            try
            {
                if (id == null)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }
                else if (position < 0)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }

                // Same limit rule as AddPage: a PageType 0 source is refused once one more page
                // would pass MaxPageCount. GetPageData looks the ID up in the current note.
                if (((GetPageCount() + 1) > SHPenController.GetInstance().GetBasicInfoData().MaxPageCount)
                    && (GetPageData(id).PageType == 0))
                {
                    // 上限値より多いページ追加はエラーとする
                    throw new SHPenException(SHPenException.Errors.PageCountOver);
                }

                // Clamping comes after the limit check. Unlike PastePage, position 0 passes the
                // check above.
                if (position > (GetPageCount() + 1))
                {
                    position = GetPageCount() + 1;
                }

                PageDataObject pageDataObj = null;
                // The page's parent note ID decides the source. Either the page is copied from
                // another note that NoteManager knows, or it is copied from the current note.
                NoteId playNoteId = id.ParentId;
                if (note.GetNoteId().Value != playNoteId.Value)
                {
                    // 親となるNoteがオープンされているか判定
                    if (NoteManager.GetInstance().Contains(playNoteId))
                    {
                        // The other note is opened, the page is opened, copied with Copy(true) and
                        // closed again, and CloseNote(false) is called on the note afterwards.
                        Sharp.RenbeTix.SHPenControl.Note playNote = NoteManager.GetInstance().GetNote(playNoteId);
                        playNote.OpenNote();

                        if (playNote.Contains(id))
                        {
                            // ページオブジェクトコピー
                            playNote.GetPage(id).OpenPage(false);
                            pageDataObj = playNote.GetPage(id).Copy(true);
                            playNote.GetPage(id).ClosePage(false);
                        }
                        // メモのクローズ
                        playNote.CloseNote(false);
                    }
                }
                else
                {
                    // A page of the current note that is already open is copied in place and left
                    // open. For PageType 0, its thumbnail is first refreshed from its drawn
                    // bitmap.
                    Sharp.RenbeTix.SHPenControl.Page page = note.GetPage(id);
                    if (page.IsOpened)
                    {
                        // ページの更新 
                        if (page.GetPageData(true).PageType == 0)
                        {
                            note.SetPageThumbnail(id, page.GetDrawBitmap());
                        }
                        // ページオブジェクトコピー
                        pageDataObj = page.Copy(true);
                    }
                    else
                    {
                        // ページ内のオブジェクトロード
                        page.OpenPage(false);
                        // ページオブジェクトコピー
                        pageDataObj = page.Copy(true);
                        // A page that was closed is opened only for the copy and closed again
                        // afterwards.
                        page.ClosePage(false);
                    }
                }

                // pageDataObj stays null when the parent note is unknown to NoteManager or does
                // not contain the page. In that case no page is added and null is returned.
                if (pageDataObj != null)
                {
                    // The paste into the current note is recorded as a single page undo operation.
                    UndoManager.Page().StartOperation(this.GetNoteId(), true);
                    PageId rID = note.PastePage(pageDataObj, position, false);
                    UndoManager.Page().EndOperation();
                    // After the paste, the source page's thumbnail is copied onto the new page ID.
                    NoteManager.GetInstance().CopyThumbnail(id, rID, null);
                    return rID;
                }

                return null;
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// 手書き入力が終了した時の状態をページのサムネイルとして保存する
        /// </summary>
        /// <param name="pageId">ページID</param>
        public void SavePageThumbnail(PageId pageId)
        {
            this.note.SavePageThumbnail(pageId);
        }
        
        /// <summary>
        /// ページ再順序付け
        /// </summary>
        /// <param name="id">再順序づけを行うページID</param>
        /// <param name="position">移動先のページ位置</param>
        public void ReorderPage(PageId id, int position)
        {
            try
            {
                if (id == null)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }
                else if (position <= 0)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }

                // Clamped to the page count rather than count+1, because moving a page does not
                // add one. For example, with 5 pages a target of 8 becomes 5.
                if (position > GetPageCount())
                {
                    position = GetPageCount();
                }

                note.ReorderingPage(id, position);
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// Closes the given page of the current note with ClosePage(true), whereas the copy paths
        /// in DuplicatePage use ClosePage(false).
        /// </summary>
        public void DeletePageCanvas(PageId id)
        {
            note.GetPage(id).ClosePage(true);
        }

        /// <summary>
        /// ページのソート順取得
        /// </summary>
        /// <param name="sortType">ソートタイプ</param>
        /// <returns>ソート済みページID</returns>
        public Collection<PageId> GetSortedPages(SortTypes sortType)
        {
            try
            {
                // Returns null while no note has been set, instead of throwing.
                if (this.note == null)
                {
                    return null;
                }

                return this.note.GetSortedPages(sortType);
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// Hands the parent ID string to the page's UpdatePageDataParentID; the string is not
        /// checked here.
        /// </summary>
        public void UpdateStickyNotePageParentID(PageId stickyNotePageId, string parentID)
        {
            this.note.GetPage(stickyNotePageId).UpdatePageDataParentID(parentID);
        }

        /// <summary>
        /// Returns null while no note is set. Other exceptions are rethrown unchanged rather than
        /// converted to SHPenException.
        /// </summary>
        public ObservableCollection<PageId> GetStickyNotePages(PageId parentPageId)
        {
            try
            {
                if (this.note == null)
                {
                    return null;
                }

                return this.note.GetStickyNotePages(parentPageId);
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// ページ数取得
        /// </summary>
        /// <returns>ページ数</returns>
        public int GetPageCount()
        {
            try
            {
                // Returns 0 while no note has been set. The clamps and limit checks in AddPage,
                // PastePage and DuplicatePage call this method.
                if (this.note == null)
                {
                    return 0;
                }

                return note.GetPageCount();
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// 付箋ページ数取得
        /// </summary>
        /// <returns>付箋ページ数</returns>
        public int GetStickyNotePageCount()
        {
            try
            {
                // Like GetPageCount, this yields 0 when no note is current.
                if (this.note == null)
                {
                    return 0;
                }

                return note.GetStickyNotePageCount();
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// ページのサムネイル画像を取得
        /// </summary>
        /// <param name="pageId">ページID</param>
        /// <param name="size">サイズ</param>
        /// <returns>サムネイル画像</returns>
        public BitmapSource GetPageThumbnail(PageId pageId, Size size = new Size())
        {
            try
            {
                if (pageId == null)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }

                // The default Size() is 0 by 0 and is passed on unchanged to the note.
                return note.GetPageThumbnail(pageId, size);
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }
        /// <summary>
        /// ドキュメントのサムネイル画像を取得
        /// </summary>
        /// <param name="size">サイズ</param>
        /// <returns>サムネイル画像</returns>
        public BitmapSource GetDocumentThumbnail(Size size = new Size())
        {
            try
            {
                // The document thumbnail is the thumbnail of the note's first page, fetched at the
                // requested size.
                return note.GetPageThumbnail(note.GetFirstPage(), size);
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// A null page ID becomes a Parameter error. bookMarkIndex is passed through unchecked.
        /// </summary>
        public BitmapSource GetBookMarkPreview(PageId pageId, int bookMarkIndex)
        {
            try
            {
                if (pageId == null)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }

                return note.GetBookMarkPreview(pageId, bookMarkIndex);
            }
            catch (Exception ex)
            {
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// Passes straight to the current note with no checks or exception conversion, as does
        /// SetBookMarkPageThumbnail below.
        /// </summary>
        public BitmapSource GetBookmarkThumbnail(BitmapSource bitmapSource, Size Size)
        {
            return note.GetBookmarkThumbnail(bitmapSource, Size);
        }

        public void SetBookMarkPageThumbnail(PageId pageId, BitmapSource preview, int bookMarkIndex)
        {
            note.SetBookMarkPageThumbnail(pageId, preview, bookMarkIndex);
        }

        /// <summary>
        /// ページ群のサムネイル画像を取得
        /// </summary>
        /// <param name="size">サイズ</param>
        /// <returns>サムネイル画像</returns>
        public Collection<BitmapSource> GetPageThumbnails(Size size = new Size())
        {
            try
            {
                Collection<BitmapSource> results = new Collection<BitmapSource>();
                // The note's thumbnails are gathered into a new Collection in the order the note
                // returns them.
                foreach (var image in note.GetPageThumbnails(size))
                {
                    results.Add(image);
                }
                return results;
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// メモ初期設定获取
        /// </summary>
        public GeneralSetting GetGeneralSetting()
        {
            return null;
        }

        /// <summary>
        /// メモ初期設定设定
        /// </summary>
        /// <param name="setting"></param>
        public void SetGeneralSetting(GeneralSetting setting)
        {
        }

        /// <summary>
        /// メモ生成
        /// </summary>
        /// <param name="noteData">メモ前提情報</param>
        /// <param name="pageData">デフォルトページ情報</param>
        /// <returns>生成したメモのID</returns>
        public NoteId CreateNote(NoteData noteData, PageData pageData, int number)
        {
            try
            {
                NoteId result = null;
                // When a note is already open, nothing is created and null is returned.
                if (!IsOpenedNote)
                {
                    // The flag is set after the arguments are checked, so invalid arguments leave
                    // the controller not marked as open.
                    if (noteData == null || pageData == null || number < 0)
                    {
                        throw new SHPenException(SHPenException.Errors.Parameter);
                    }
                    IsOpenedNote = true;
                    NoteManager noteManager = NoteManager.GetInstance();
                    // NoteManager creates the note with the given number and returns its ID. The
                    // controller then fetches that note by ID and makes it current.
                    result = noteManager.CreateNote(noteData, pageData, number);
                    this.note = noteManager.GetNote(result);

                    // メモを開く
                    this.note.OpenNote();
                }

                return result;
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// メモオープン
        /// </summary>
        /// <param name="id">オープンしたいメモのID</param>
        /// <returns>先頭ページのID（ソート順）</returns>
        public Collection<PageId> OpenNote(NoteId id)
        {
            try
            {
                Collection<PageId> results = null;
                // A null ID is rejected even when a note is already open.
                if (id == null)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }

                // When a note is already open, this returns null without switching notes. When no
                // note matches the ID, it also returns null and the flag stays cleared.
                if (!IsOpenedNote)
                {
                    NoteManager noteManager = NoteManager.GetInstance();
                    note = noteManager.GetNote(id);

                    if (note != null)
                    {
                        IsOpenedNote = true;
                        note.OpenNote();
                        // The view date is stamped as UTC ticks each time a note is opened through
                        // this path.
                        note.SetViewDate(DateTime.UtcNow.Ticks);
                        results = note.GetSortedPages(SortTypes.Ascending);
                    }
                }

                return results;
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// メモオープン
        /// </summary>
        /// <param name="filePath">対象ファイルのパス (※Barcode,RecognitionはImportNamePDFの場合は対象外)</param>
        /// <param name="fileFormat">対象ファイルタイプ</param>
        /// <param name="mode">オープン属性</param>
        /// <param name="minPageSize">最小ページサイズ(-1指定でデフォルトリサイズ実行)</param>
        /// <param name="maxPageSize">最大ページサイズ(-1指定でデフォルトリサイズ実行)</param>
        /// <param name="fitType">ページサイズ調整</param>
        /// <returns>先頭ページのID（ソート順）</returns>
        public Collection<PageId> OpenNote(string filePath, FileTypes fileFormat, OpenTypes mode, double minPageSize = -1, double maxPageSize = -1, FitTypes fitType = FitTypes.Center, PageData pageData = null)
        {
            // Each single value is used for both the width and the height of the Size passed to
            // the main overload.
            Size minPage = new Size(minPageSize, minPageSize);
            Size maxPage = new Size(maxPageSize, maxPageSize);
            return this.OpenNote(filePath, fileFormat, mode, minPage, maxPage, fitType, pageData);
        }

        /// <summary>
        /// メモオープン
        /// </summary>
        /// <param name="filePath">対象ファイルのパス (※Barcode,RecognitionはImportNamePDFの場合は対象外)</param>
        /// <param name="fileFormat">対象ファイルタイプ</param>
        /// <param name="mode">オープン属性</param>
        /// <param name="minPageSize">最小ページサイズ(-1指定でデフォルトリサイズ実行)</param>
        /// <param name="maxPageSize">最大ページサイズ(-1指定でデフォルトリサイズ実行)</param>
        /// <param name="fitType">ページサイズ調整</param>
        /// <returns>先頭ページのID（ソート順）</returns>
        public Collection<PageId> OpenNote(string filePath, FileTypes fileFormat, OpenTypes mode, Size minPageSize, Size maxPageSize, FitTypes fitType = FitTypes.Center, PageData pageData = null)
        {
            try
            {
                Collection<PageId> results = null;
                if (!IsOpenedNote)
                {
                    // The flag is set before the mode is examined, so from here on the controller
                    // counts as open.
                    IsOpenedNote = true;

                    NoteManager noteManager = NoteManager.GetInstance();
                    bool isMaxStickyNote = false;
                    switch (mode)
                    {
                        case OpenTypes.Import:
                            // ImportNote loads the file into a new note through NoteManager. A
                            // null result is reported as a NotSupported error.
                            note = noteManager.ImportNote(fileFormat, filePath, 1, minPageSize, maxPageSize, fitType);
                            if (note != null)
                            {
                                note.OpenNote();
                                note.SetViewDate(DateTime.UtcNow.Ticks);
                            }
                            else
                            {
                                throw new SHPenException(SHPenException.Errors.NotSupported);
                            }
                            break;
                        case OpenTypes.Add:
                            // Note 操作クラスの內部処理では段落ちしており、
                            // Add に対応していないため、 note をパラメータで指定する。
                            noteManager.AddNote(this.note.GetNoteId(), fileFormat, filePath, minPageSize, maxPageSize, fitType, out isMaxStickyNote);
                            break;
                        default:
                            // Any other mode returns null straight away.
                            return null;
                    }

                    if (note != null)
                    {
                        results = note.GetSortedPages(SortTypes.Ascending);
                    }
                }

                return results;
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// 開かれているメモにマージする
        /// </summary>
        /// <param name="filePath">対象ファイルのパス (※Barcode,RecognitionはImportNamePDFの場合は対象外)</param>
        /// <param name="fileFormat">対象ファイルタイプ</param>
        /// <param name="minPageSize">最小ページサイズ(-1指定でデフォルトリサイズ実行)</param>
        /// <param name="maxPageSize">最大ページサイズ(-1指定でデフォルトリサイズ実行)</param>
        /// <param name="fitType">ページサイズ調整</param>
        /// <returns>先頭ページのID（ソート順）</returns>
        public Collection<PageId> MergeNote(string filePath, FileTypes fileFormat, ref bool isMaxStickyNote, double minPageSize = -1, double maxPageSize = -1, FitTypes fitType = FitTypes.Center)
        {
            Size minPage = new Size(minPageSize, minPageSize);
            Size maxPage = new Size(maxPageSize, maxPageSize);
            // Same conversion as the OpenNote overload: one value serves as both width and height.
            return this.MergeNote(filePath, fileFormat, ref isMaxStickyNote, minPage, maxPage, fitType);
        }

        /// <summary>
        /// 開かれているメモにマージする
        /// </summary>
        /// <param name="filePath">対象ファイルのパス (※Barcode,RecognitionはImportNamePDFの場合は対象外)</param>
        /// <param name="fileFormat">対象ファイルタイプ</param>
        /// <param name="minPageSize">最小ページサイズ(-1指定でデフォルトリサイズ実行)</param>
        /// <param name="maxPageSize">最大ページサイズ(-1指定でデフォルトリサイズ実行)</param>
        /// <param name="fitType">ページサイズ調整</param>
        /// <returns>先頭ページのID（ソート順）</returns>
        public Collection<PageId> MergeNote(string filePath, FileTypes fileFormat, ref bool isMaxStickyNote, Size minPageSize, Size maxPageSize, FitTypes fitType = FitTypes.Center)
        {
            try
            {
                Collection<PageId> results = null;
                // Merging needs an open note; otherwise nothing happens and null is returned.
                if (this.IsOpenedNote)
                {
                    NoteManager noteManager = NoteManager.GetInstance();

                    // ひとまとめにして、アンドゥの対象にする。
                    UndoManager.Page().StartOperation(note.GetNoteId(), true);
                    // Grouped into one page undo operation so the merge can be undone as a unit.
                    // AddNote writes into the caller's ref flag whether the sticky-note maximum
                    // was reached.
                    noteManager.AddNote(note.GetNoteId(), fileFormat, filePath, minPageSize, maxPageSize, fitType, out isMaxStickyNote);
                    UndoManager.Page().EndOperation();

                    if (note != null)
                    {
                        results = note.GetSortedPages(SortTypes.Ascending);
                    }

                    // Blocks until the data request thread reports no executing task, so the
                    // caller does not continue while such a task is still running.
                    this.WaitRequest();
                }

                return results;
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }
        
        /// <summary>
        /// MuPDF開くを行う
        /// </summary>
        /// <param name="pdfPath">PDFファイルパス</param>
        /// <returns>先頭ページのID（ソート順）</returns>
        public Collection<PageId> MuPdfImportNote(string pdfPath,string folderPath, int openPage,int insertNotePosition, double minPageSize = -1, double maxPageSize = -1)
        {
            try
            {
                Collection<PageId> results = null;
                if (!IsOpenedNote)
                {
                    IsOpenedNote = true;
                    NoteManager noteManager = NoteManager.GetInstance();
                    note = noteManager.MuPdfImportNote(pdfPath, folderPath, openPage,insertNotePosition,minPageSize, maxPageSize);
                    if (note != null)
                    {
                        note.OpenNote();
                        note.SetViewDate(DateTime.UtcNow.Ticks);
                        results = note.GetSortedPages(SortTypes.Ascending);

                        // The data of the first sorted page, copied with Copy(false), is stored as
                        // the note's default page data. If the import yields no pages, results[0]
                        // throws and the error is reported as SHPenException.
                        PageData pageData = note.GetPage(results[0]).Copy(false).PageData;
                        // メモの初期値設定
                        this.SetDefaultPageData(note.GetNoteId(), pageData);
                    }
                }

                return results;
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// メモクローズ
        /// </summary>
        public void CloseNote()
        {
            try
            {
                if (this.IsOpenedNote)
                {
                    // The note is looked up again through NoteManager by ID and closed with false.
                    // The note field keeps its reference and only the flag is cleared, so
                    // GetNoteId still reaches that note afterwards.
                    NoteId noteId = GetNoteId();
                    NoteManager noteManager = NoteManager.GetInstance();
                    noteManager.GetNote(noteId).CloseNote(false);
                    IsOpenedNote = false;
                }
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// デフォルトページ情報の取得
        /// </summary>
        /// <param name="id">対象メモのID</param>
        /// <returns>デフォルトページ情報</returns>
        public PageData GetDefaultPageData(NoteId id)
        {
            try
            {
                PageData result = null;

                // Works on any note that NoteManager knows, not only the current one; an unknown
                // ID gives null.
                NoteManager noteManager = NoteManager.GetInstance();
                Sharp.RenbeTix.SHPenControl.Note playNote = noteManager.GetNote(id);

                if (playNote != null)
                {
                    result = playNote.GetDefaultPageData();
                }

                return result;
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// デフォルトページ情報の設定
        /// </summary>
        /// <param name="id">対象メモのID</param>
        /// <param name="pageData">ページ情報</param>
        public void SetDefaultPageData(NoteId id, PageData pageData)
        {
            try
            {
                if (pageData == null || id == null)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }
                NoteManager noteManager = NoteManager.GetInstance();
                Sharp.RenbeTix.SHPenControl.Note playNote = noteManager.GetNote(id);

                // An unknown note ID is ignored without an error.
                if (playNote != null)
                {
                    playNote.SetDefaultPageData(pageData);
                }
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// ファイル保存
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fileFormat"></param>
        /// <param name="pageIds"></param>
        /// <exception cref="SHPenException">
        /// System.ArgumentException commit時引数がおかしい時
        /// </exception>
        public void SaveNote(string filePath, Sharp.RenbeTix.SHPenData.Types.FileTypes fileFormat, Collection<PageId> pageIds, bool idEditClear = true)
        {
            try
            {
                // A null ID list, an empty path or an Unknown format is rejected before anything
                // is written. An empty ID collection is passed on.
                if (pageIds == null || string.IsNullOrEmpty(filePath) || fileFormat == FileTypes.Unknown)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }
                // No background image is passed; SaveTransparentBoardNote is the variant that
                // supplies one.
                NoteManager.GetInstance().SaveNote(note, fileFormat, filePath, pageIds, null, idEditClear);
            }
            catch (Exception ex)
            {
                // A path that is too long reaches callers as a Parameter error rather than as a
                // converted path error.
                if (ex is PathTooLongException)
                {
                    SHPenException.Get(ex);
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }

                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// ファイル保存(外部画像付き)
        /// </summary>
        /// <param name="filePath">保存先のファイル名</param>
        /// <param name="fileFormat">ファイルフォーマット</param>
        /// <param name="pageIds"></param>
        /// <param name="transparentBoardBackgroundImage">透明ボードの時に背景に表示する画像</param>
        /// <exception cref="SHPenException">
        /// System.ArgumentException commit時引数がおかしい時
        /// </exception>
        public void SaveTransparentBoardNote(string filePath, Sharp.RenbeTix.SHPenData.Types.FileTypes fileFormat, Collection<PageId> pageIds, BitmapSource transparentBoardBackgroundImage = null, bool idEditClear = true)
        {
            try
            {
                if (pageIds == null || string.IsNullOrEmpty(filePath) || fileFormat == FileTypes.Unknown)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }

                // The optional background image, null by default, goes to the same NoteManager
                // save that SaveNote uses.
                NoteManager.GetInstance().SaveNote(note, fileFormat, filePath, pageIds, transparentBoardBackgroundImage, idEditClear);
            }
            catch (Exception ex)
            {
                if (ex is PathTooLongException)
                {
                    SHPenException.Get(ex);
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }

                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// 編集状態判定を行う
        /// </summary>
        /// <returns>誌れば編集された状態(True)</returns>
        /// <exception cref="SHPenException">
        /// System.ApplicationException note=null
        /// </exception>
        public bool IsEdited()
        {
            // Throws a System error while no note is set, whereas GetPageCount and GetSortedPages
            // return 0 or null in that state.
            if (this.note == null)
            {
                throw new SHPenException(SHPenException.Errors.System);
            }

            return this.note.IsEdited;
        }

        /// <summary>
        /// 編集状態クリアを行う
        /// </summary>
        /// <exception cref="SHPenException">
        /// System.ApplicationException note=null
        /// </exception> 
        public void ClearEditedStatus()
        {
            if (this.note == null)
            {
                throw new SHPenException(SHPenException.Errors.System);
            }

            this.note.ClearEdited();
        }

        /// <summary>
        /// オープンしているメモのID取得
        /// </summary>
        /// <returns>オープンしているメモのID</returns>
        public NoteId GetNoteId()
        {
            // Undo, Redo and the undo queries start here, so all of them fail with a System error
            // while no note is set.
            if (this.note == null)
            {
                throw new SHPenException(SHPenException.Errors.System);
            }

            return this.note.GetNoteId();
        }

        /// <summary>
        /// ノートの背景タイプを取得する
        /// </summary>
        /// <returns>ノート背景タイプ</returns>
        public BackgroundTypes GetNoteBackgroundType()
        {
            return note.GetNoteType();
        }

        /// <summary>
        /// Reads the page data from the current note with GetPageData(true); DuplicatePage uses it
        /// for the PageType limit check.
        /// </summary>
        public PageData GetPageData(PageId id)
        {
            return note.GetPage(id).GetPageData(true);
        }

        /// <summary>
        /// Applies one undo entry of the current note inside a page undo operation and returns the
        /// IDs that the note reports back.
        /// </summary>
        public Collection<ID> Undo()
        {
            try
            {
                UndoManager um = UndoManager.Page();
                NoteId currentNoteId = this.GetNoteId();
                // results starts empty, so callers get an empty collection rather than null when
                // nothing is undone.
                Collection<ID> results = new Collection<ID>();
                um.StartOperation(currentNoteId, true);
                if (!um.IsEmpty(currentNoteId))
                {
                    if (um.IsUndoable(currentNoteId))
                    {
                        UndoCollection uas = um.PopUndo(currentNoteId);
                        if (uas != null)
                        {
                            // The popped UndoCollection is applied to the current note; a null pop
                            // leaves results empty.
                            results = note.Undo(uas);
                        }
                    }
                }
                um.EndOperation();

                // Checked after the operation is closed: once no undo entry remains, the note's
                // UndoEdited is called.
                if (!um.IsUndoable(currentNoteId))
                {
                    note.UndoEdited();
                }
                return results;
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// Redoes one entry like Undo does, but closes the operation in finally and checks memory
        /// before applying the entry.
        /// </summary>
        public Collection<ID> Redo()
        {
            try
            {
                UndoManager um = UndoManager.Page();
                NoteId currentNoteId = this.GetNoteId();
                Collection<ID> results = new Collection<ID>();
                um.StartOperation(currentNoteId, true);
                try
                {
                    if (!um.IsEmpty(currentNoteId))
                    {
                        if (um.IsRedoable(currentNoteId))
                        {
                            UndoCollection uas = um.PopRedo(currentNoteId);
                            if (uas != null)
                            {
                                // Undo 操作でメモリを確保する必要があるため、上限に達しているかを判定する。
                                if (MonitorManager.IsLimitedMemory(uas.GetMByte()))
                                {
                                    // The popped entry is put back, so it can be redone later.
                                    um.PopUndo(currentNoteId);
                                    throw new SHPenException(SHPenException.Errors.OutOfMemory);
                                }
                                // Applied only after the memory check, which uses the megabyte
                                // size that GetMByte reports for the entry.
                                results = note.Redo(uas);
                            }
                        }
                    }
                }
                finally
                {
                    um.EndOperation();
                }
                return results;
            }
            catch (Exception ex)
            {
                // Controllerが出すExceptionはSHPenExceptionにするのでここで統一する
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// This query, IsRedoable and ClearUndoHistory all work on the page undo history keyed by
        /// the current note ID.
        /// </summary>
        public bool IsUndoarable()
        {
            return UndoManager.Page().IsUndoable(this.GetNoteId());
        }

        public bool IsRedoable()
        {
            return UndoManager.Page().IsRedoable(this.GetNoteId());
        }

        public void ClearUndoHistory()
        {
            UndoManager.Page().Clear(this.GetNoteId());
        }

        /// <summary>
        /// Passes straight to the current note for the list of end status data, as SaveEndStatus
        /// does below.
        /// </summary>
        public Collection<EndStatusData> LoadEndStatus()
        {
            return this.note.LoadEndStatus();
        }

        public void SaveEndStatus(Collection<EndStatusData> statusDatas)
        {
            this.note.SaveEndStatus(statusDatas);
        }

        /// <summary>
        /// SearchResultDataリストの並び順を作成する
        /// 全データ抽出＞分類指定 で検索されたpage順に並び替えを行います
        /// </summary>
        /// <param name="data">SearchResultDataリスト</param>
        /// <returns></returns>
        public Collection<SearchResultData> GetSortedSearchResultData(Collection<SearchResultData> data)
        {
            return note.GetSortedSearchResultData(data);
        }

        /// <summary>
        /// 空ページ判定
        /// </summary>
        /// <param name="id">ページID</param>
        /// <returns>空ページであればTrue</returns>
        public bool IsEmptyPage(PageId id)
        {
            return note.IsEmptyPage(id);
        }

        /// <summary>
        /// Sets the page's background grid with 0 and an empty list of values.
        /// </summary>
        public void SetStickyNotePageBackgroundGrid(PageId pageId)
        {
            note.GetPage(pageId).SetBackgroundGrid(0, new System.Collections.Generic.List<double>());
        }

        /// <summary>
        /// Polls every INTERVAL milliseconds on the calling thread with no timeout. It returns only
        /// once the data request thread reports that no task is executing.
        /// </summary>
        public void WaitRequest()
        {
            while (DataRequestThread.GetInstance().IsExecutingTask())
            {
                Thread.Sleep(INTERVAL);
            }
        }

        /// <summary>
        /// 付箋ページの画像プレビューを更新、生成する
        /// (ノート保存はしない)
        /// </summary>
        /// <param name="pageId"></param>
        public void UpdateStickynoteImagePreview(PageId pageId)
        {
            try
            {
                if (pageId == null)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }

                Sharp.RenbeTix.SHPenControl.Page page = this.note.GetPage(pageId);
                // A null page from the note is skipped without an error.
                if (page != null)
                {
                    page.UpdateStickynoteImagePreview();
                }
            }
            catch (Exception ex)
            {
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// pdf -> jpgに変換
        /// </summary>
        /// <param name="pdfPath"></param>
        /// <returns></returns>
        public string[] makeImageFromPDF(string pdfPath )
        {
            // Converts a PDF into image files through PdfFileAccess and returns their paths, or
            // null when Import fails.
            PdfFileAccess mPdfFileAccess = new PdfFileAccess();
            string[] retFiles = null;

            try
            {
                // 解像度情報を返す
                string filePath = @"C:\ProgramData\SHARP\PenSoftware\DPI_Info.xml";
                // The resolution comes from an optional settings file. When the file is missing or
                // cannot be read, the PdfFileAccess default stays in effect.
                if (File.Exists(filePath))
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    // With XmlResolver set to null, the document loads without resolving external
                    // resources such as DTDs or external entities.
                    xmlDocument.XmlResolver = null;
                    xmlDocument.Load(filePath);
                    // SelectNodes on the document matches a root element named importdata, and the
                    // break means only the first match is used.
                    foreach (XmlNode item in xmlDocument.SelectNodes("importdata"))
                    {
                        string resolution = item.SelectSingleNode("PDF_DPI").InnerText;
                        // int.Parse throws on non-numeric text, and a missing PDF_DPI node causes
                        // a NullReferenceException. The empty catch swallows both, leaving the
                        // default resolution.
                        int value = int.Parse(resolution);
                        mPdfFileAccess.Resolution = value;
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }

            // Import runs whether or not the settings file was read.
            if (mPdfFileAccess.Import(pdfPath))
            {
                retFiles = mPdfFileAccess.GetImportFileList();
            }

            return retFiles;
        }

    }
}
