/*
 * Acts as the single entry point through which a handwritten-note application drives the note
 * library. Callers get the shared instance from GetInstance and must call Initialize with a
 * validated BasicInfoData before the other calls. Initialize configures logging, image decoding,
 * the NoteManager singleton and character recognition in that order. Most later methods forward to
 * NoteManager or ClipboardController and rewrap any exception through SHPenException.Get. The
 * class also keeps a list of the note controllers it has handed out, and Finish shuts down the
 * back ends and drops the shared instance so the next GetInstance builds a fresh one.
 */
using System;
using System.Collections.Generic;
using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using System.Windows.Media.Imaging;
using Sharp.RenbeTix.SHPenUtility;
using System.Windows.Threading;
using System.Windows;
using Sharp.RenbeTix.ElnoVo.Note;
using System.Collections.ObjectModel;
using System.IO;

namespace Sharp.RenbeTix.ElnoVo {
    /// <summary>
    /// 手書きノートアプリ用自作ライブラリ
    /// </summary>
    public class SHPenController {
        /// <summary>
        /// Created eagerly. Finish sets it to null, and GetInstance then creates a new one with
        /// empty state.
        /// </summary>
        private static SHPenController instance = new SHPenController();
        /// <summary>
        /// Holds the BasicInfoData accepted by Initialize so GetBasicInfoData can return it later.
        /// It is assigned before NoteManager initialization, so it stays set even if that step
        /// throws.
        /// </summary>
        private BasicInfoData basicInoData = null;
        /// <summary>
        /// Guards Initialize so the back ends are set up only once per instance. It is set only
        /// after every setup step has succeeded.
        /// </summary>
        private bool IsInitialized = false;
        /// <summary>
        /// Tracks controllers created through CreateNoteController until DeleteNoteController
        /// removes them. GetNoteControllerCount reports its size.
        /// </summary>
        private Collection<SHPenNoteController> noteControllers =
            new Collection<SHPenNoteController>();

        /// <summary>
        /// 単一性を保つためインスタンスの生成を制限
        /// </summary>
        private SHPenController() {
        }

        /// <summary>
        /// インスタンスを取得
        /// </summary>
        /// <returns>インスタンス</returns>
        public static SHPenController GetInstance() {
            // Only true after Finish has cleared the field, because the field is initialized at
            // class load.
            if (instance == null) {
                instance = new SHPenController();
            }
            return instance;
        }

        /// <summary>
        /// コントローラを初期化
        /// </summary>
        /// <param name="data">初期化に必要な基本情報</param>
        public global::ElnoVo.ElnoVo.Data.InitializeResult Initialize(BasicInfoData data) {
            // A second call on an already initialized instance skips all work and falls through to
            // the else branch.
            if (!IsInitialized) {
                // The log path is set before validation so a rejected call can still be logged. A
                // working directory of only spaces passes this check, gets a log path, and is then
                // rejected below by IsNullOrWhiteSpace.
                if (data != null && !string.IsNullOrEmpty(data.WorkingDirectoryPath))
                {
                    Logger.LogFilePath = Path.Combine(data.WorkingDirectoryPath,
                        "log");
                }
                //引数チェック
                bool parameterIsNull = true;
                // parameterIsNull stays true only when every check passes. Any failed check, or a
                // null data, sets it false and leads to the throw. For example, MaxObjectCount 100
                // with MaxImageObjectCount 200 is rejected, while 200 and 100 passes. Zero counts
                // and a zero thumbnail size are allowed, but MinFontSize and MinObjectSize must be
                // strictly positive.
                if (data != null) {
                    if (string.IsNullOrWhiteSpace(data.AppDBDirectoryPath) ||
                        string.IsNullOrWhiteSpace(data.WorkingDirectoryPath) ||
                        string.IsNullOrWhiteSpace(data.NoteDBDirectoryPath) ||
                        data.MaxPageCount < 0 ||
                        data.MaxObjectCount < 0 ||
                        data.MaxImageObjectCount < 0 ||
                        data.MaxUndoCount < 0 ||
                        data.MaxObjectCount < data.MaxImageObjectCount ||
                        Double.IsNaN(data.MinFontSize) ||
                        data.MinFontSize <= 0 ||
                        data.MinObjectSize.Width <= 0 ||
                        data.MinObjectSize.Height <= 0 ||
                        data.SaveThumbnailSize.Width < 0 ||
                        data.SaveThumbnailSize.Height < 0) {
                        parameterIsNull = false;
                    }
                } else {
                    parameterIsNull = false;
                }
                if (!parameterIsNull) {//パラメーターが不正な場合は終了
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }

                // Failures from the back ends are wrapped by SHPenException.Get. IsInitialized
                // stays false in that case, so a later call retries the whole setup.
                try {
                    //イメージの最大サイズをセット
                    ImageUtility.MaxDecodeSize = data.MaxImageSize;
                    //データ退避
                    basicInoData = data;
                    // The result NoteManager returns is passed back to the caller unchanged on
                    // first initialization.
                    global::ElnoVo.ElnoVo.Data.InitializeResult ret = NoteManager.GetInstance().Initialize(data.UseBackup,
                        data.MaxUndoCount, data.UndoPenObjectByStroke, data.AppDBDirectoryPath,
                        data.WorkingDirectoryPath, data.NoteDBDirectoryPath,
                        data.Dispatcher, data.SaveThumbnailSize);

                    //文字認識
                    CharacterRecognition.Initialize(data.RecognitionCulture);
                    // Set only after both NoteManager and character recognition succeed.
                    IsInitialized = true;
                    return ret;
                } catch (Exception e) {
                    throw SHPenException.Get(e);
                }
            } else {
                //初期化済
                return new global::ElnoVo.ElnoVo.Data.InitializeResult(false);
            }
        }

        /// <summary>
        /// ライブラリの終了
        /// </summary>
        public void Finish() {
            // Shuts down NoteManager first and then character recognition. Clearing instance means
            // callers holding the old reference keep a detached object, while GetInstance returns
            // a new, uninitialized one.
            NoteManager.GetInstance().finalize();
            CharacterRecognition.finalize();
            instance = null;
        }

        /// <summary>
        /// ソートされたノート情報を取得する
        ///  ソート順：新しい順、古い順、名前順(更新日時、作成日時、名前)
        ///  デフォルトはID順（作成順）
        /// </summary>
        /// <param name="type">ソート方法</param>
        /// <returns></returns>
        public Collection<NoteId> GetSortedNotes(NoteSortTypes sortType) {
            try {
                // Ordering is decided entirely by NoteManager from sortType.
                Collection<NoteId> noteids = NoteManager.GetInstance().GetNoteIds(sortType);
                return noteids;
            } catch (Exception e) {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// 指定したノートの情報を取得する
        /// </summary>
        /// <param name="id">ノートID</param>
        /// <returns>ノートID指定時はNoteData、なければnull</returns>
        public NoteData GetNoteData(NoteId id) {
            try {
                NoteManager mgr = NoteManager.GetInstance();
                NoteData retData = null;
                // An unknown id yields null instead of an exception. GetNote is called again to
                // fetch the data.
                if (mgr.GetNote(id) != null) {
                    retData = mgr.GetNote(id).GetData();
                }
                return retData;
            } catch (Exception e) {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// ノートの名前を設定する
        /// </summary>
        /// <param name="id">ノートID</param>
        /// <param name="name">名前</param>
        public void SetNoteName(NoteId id, string name) {
            try {
                // A null or empty name, or an id that GetNote does not find, is silently ignored.
                if (!string.IsNullOrEmpty(name)) {
                    NoteManager mgr = NoteManager.GetInstance();
                    if (mgr.GetNote(id) != null) {
                        // The note is opened before renaming and closed right after, so the change
                        // goes through NoteManager's own open and close handling. The false passed
                        // to CloseNote is NoteManager's option.
                        mgr.GetNote(id).OpenNote();
                        mgr.GetNote(id).SetNoteName(name);
                        mgr.GetNote(id).CloseNote(false);
                    }
                }
            } catch (Exception e) {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// ノートの順番を変更（並び替える）
        /// </summary>
        /// <param name="id">ノートID</param>
        /// <param name="position">並び替え先の位置</param>
        public void ReorderNote(NoteId id, int position) {
            try {
                // The position is interpreted by NoteManager, and any error it raises is wrapped
                // by SHPenException.Get.
                NoteManager.GetInstance().Reordering(id, position);
            } catch (Exception e) {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// 並び替え時に、ドラッグアンドドロップで位置を変更する場合は、
        /// このメソッドを使用しないっと駄目
        /// </summary>
        /// <param name="ids">ドラッグアンドドロップで変更したので、
        /// すべてのノートIDをソートしたの配列を指定</param>
        public void UpdateReorderingNote(Collection<NoteId> ids) {
            try {
                // A null list is rejected here. The thrown SHPenException passes back through the
                // catch and SHPenException.Get.
                if (ids == null) {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }
                // The caller supplies the complete ordered list of note ids after a drag-and-drop,
                // and NoteManager takes that order as given.
                NoteManager.GetInstance().UpdateReordering(ids);
            } catch (Exception e) {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// ノートのサムネイル画像を取得する
        /// </summary>
        /// <param name="noteId">ノートID</param>
        /// <param name="dispatcher">Dispatcher</param>
        /// <returns></returns>
        public BitmapSource GetNoteThumbnail(NoteId noteId, DispatcherObject dispatcher) {
            try {
                // The thumbnail comes from NoteManager by id alone, and the dispatcher argument is
                // not used.
                return NoteManager.GetInstance().GetThumbnail(noteId);
            } catch (Exception e) {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// ノートを複製する
        /// </summary>
        /// <param name="noteId">複製するノートID</param>
        /// <param name="pos">複製したノートを置くIDの位置</param>
        /// <returns>複製したノートID</returns>
        public NoteId DuplicateNote(NoteId noteId, int position) {
            try {
                // Returns the id NoteManager assigns to the copy placed at position.
                return NoteManager.GetInstance().DuplicateNote(noteId, position);
            } catch (Exception e) {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// ノートを削除する
        /// </summary>
        /// <param name="noteId">ノートID(指定ないとき、全部削除)</param>
        public void DeleteNote(NoteId noteId = null)
        {
            try
            {
                NoteManager manager = NoteManager.GetInstance();
                // The default null argument deletes every note, so a caller that passes a null id
                // by mistake clears all notes.
                if (noteId != null)
                {
                    manager.DeleteNote(noteId);
                }
                else //ノートが指定していないときは、すべて削除する
                {
                    manager.DeleteNoteAll();
                }
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// ノートを操作するためのコントローラを生成する
        /// </summary>
        /// <returns>SHPenNoteController</returns>
        public SHPenNoteController CreateNoteController() {
            // Each call creates a new controller and records it, so the count grows until
            // DeleteNoteController is called for it.
            SHPenNoteController cont = new SHPenNoteController();
            noteControllers.Add(cont);
            return cont;
        }

        /// <summary>
        /// SHPenNoteControllerを取得する
        /// </summary>
        /// <returns>SHPenNoteController数</returns>
        public int GetNoteControllerCount() {
            return noteControllers.Count;
        }

        /// <summary>
        /// ノートを操作するためのコントローラを破棄する
        /// </summary>
        /// <param name="cont">SHPenNoteController</param>
        public void DeleteNoteController(SHPenNoteController note) {
            // Matching uses the collection's equality check, and a controller that is not in the
            // list is ignored.
            if (noteControllers.Contains(note)) {
                noteControllers.Remove(note);
            }
        }

        /// <summary>
        /// クリップボードデータの種類を取得する。
        /// （クリップボードからデータを貼り付ける処理をサービス化したため、
        /// クリップボードに格納されているデータ種類を取得する必要が発生）
        /// </summary>
        /// <returns></returns>
        public ClipboardDataTypes GetClipboardDataType() {
            // Lets a caller check what kind of data is on the clipboard before asking for text or
            // an image.
            return ClipboardController.GetInstance().GetClipboardDataType();
        }

        /// <summary>
        /// クリップボードのテキストデータを取得する。
        /// （クリップボードからデータを貼り付ける処理をサービス化したため、
        /// クリップボードに格納されているデータ種類を取得する必要が発生）
        /// </summary>
        /// <returns></returns>
        public string GetClipboardTextData() {
            // Returns null when the clipboard data is not a string.
            return ClipboardController.GetInstance().GetData() as string;
        }

        /// <summary>
        /// クリップボードの画像データを取得する
        /// </summary>
        /// <returns>クリップボードが画像の場合はBitmapSource。ない場合はnull</returns>
        public BitmapImage GetClipboardImageData() {
            // A BitmapSource on the clipboard is converted through a BMP encoder into a
            // BitmapImage.
            BitmapSource image = ClipboardController.GetInstance().GetData() as BitmapSource;
            if (image != null)
            {
                return ImageUtility.ConvertFromBitmapSource(image, new BmpBitmapEncoder());
            }
            else
            {
                // Otherwise raw image bytes in a MemoryStream are tried. The size is read first,
                // and ToArray copies the whole buffer into a new stream, so the conversion starts
                // at the beginning whatever the original stream's position.
                MemoryStream memStream = ClipboardController.GetInstance().GetData() as MemoryStream;
                if (memStream != null) {
                    Size imageSize = ImageUtility.GetImageSize(memStream);
                    return ImageUtility.ConvertFromStream(
                        new MemoryStream(memStream.ToArray()), imageSize);
                }
            }

            // Any other clipboard content gives null.
            return null;
        }

        /// <summary>
        /// 全ノートの全文検索
        /// </summary>
        /// <param name="word">検索文字列</param>
        public Collection<SearchResultData> SearchAllNotes(string word) {
            try {
                Collection<SearchResultData> retList = new Collection<SearchResultData>();

                // Hits from text objects and from note titles are merged into one list of note
                // ids. The result is an empty collection, not null, when nothing matches.
                NoteManager manager = NoteManager.GetInstance();
                //文字オブジェクトにある文字列を検索
                Collection<ObjectId> textList = manager.SearchNotes(word);
                //検索文字列があったノートID
                Collection<NoteId> findNoteId = new Collection<NoteId>();
                if (textList != null) {
                    foreach (ObjectId objId in textList) {
                        // Each hit is an object id, and its parent's parent is taken as the owning
                        // note. This loop does no duplicate check, so a note with several matching
                        // objects adds its id once per object.
                        findNoteId.Add(objId.ParentId.ParentId);
                    }
                }
                //ノートタイトルに検索文字列があったノートID
                Collection<NoteId> titleList = manager.SearchNoteTitle(word);
                if (titleList != null) {
                    // Title hits are walked from last to first and appended only if their note is
                    // not already listed. For example, with text hits [A] and title hits [A, B,
                    // C], the result is [A, C, B].
                    for(int i = titleList.Count - 1; i >= 0; i--)
                    {
                        NoteId noteId = titleList[i];
                        //findNoteIdと重複していない場合のみ追加
                        if (!findNoteId.Contains(noteId))
                        {
                            findNoteId.Add(noteId);
                        }
                    }
                }

                if (findNoteId.Count > 0) {
                    foreach (NoteId noteId in findNoteId) {
                        // One SearchResultData is built per collected note id, in the merged
                        // order.
                        retList.Add(new SearchResultData(noteId));
                    }
                }
                return retList;
            } catch (Exception e) {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// ノート内の文字検索
        /// </summary>
        /// <param name="keyword">検索ノートキーワード</param>
        /// <param name="id">ノートID</param>
        /// <returns></returns>
        public Collection<SearchResultData> SearchNote(string keyword, NoteId id) {
            try {
                NoteManager manager = NoteManager.GetInstance();
                // Returns null when the note is unknown or NoteManager returns no object list.
                // Otherwise it returns one result per matching object.
                if (manager.GetNote(id) != null) {
                    Collection<SearchResultData> retList = new Collection<SearchResultData>();

                    Collection<ObjectId> objList =
                        manager.SearchNote(keyword, manager.GetNote(id).GetNoteId());
                    if (objList != null) {
                        foreach (ObjectId objId in objList) {
                            SearchResultData data = new SearchResultData(objId);
                            retList.Add(data);
                        }
                        return retList;
                    }
                }
            } catch (Exception e) {
                throw SHPenException.Get(e);
            }
            return null;
        }

        /// <summary>
        /// ノートをタイトル名から検索する。
        /// </summary>
        /// <param name="word">検索ワード</param>
        /// <returns>Collection<NoteId></returns>
        public Collection<NoteId> SearchNoteTitle(string word) {
            try {
                // Delegates to NoteManager. SearchAllNotes uses the same call for its title hits.
                return NoteManager.GetInstance().SearchNoteTitle(word);
            } catch (Exception e) {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// テキスト検索のキャンセルをおこなう。
        /// </summary>
        public void CancelTextSearch() {
            // Delegates to NoteManager without the exception wrapping used by the search calls.
            NoteManager.GetInstance().SearchCancel();
        }

        /// <summary>
        /// 背景に常時表示するグリッド状の線を描く
        /// </summary>
        /// <param name="interval">グリッドの間隔[px]</param>
        /// <param name="dash">点線の長さのリスト[px],nullの時は実線</param>
        public void SetBackgroundGrid(int interval, List <double> dash)
        {
            // A null dash list gives a solid line, as stated for the parameter.
            NoteManager.GetInstance().SetBackgroundGrid(interval, dash);
        }

        /// <summary>
        /// カメラのスルー画像用ビットマップイメージの登録
        /// </summary>
        /// <param name="bitmap">スルー中のBitmapImage。
        /// 半透明背景を描画する画像サイズと同じであること
        ///（通常は800x600）</param>
        public void RegisterCaptureImageForOverlayModeBackGround(BitmapImage bitmap)
        {
            // The bitmap is handed to NoteManager for the translucent background, and its size
            // should match that background.
            NoteManager.GetInstance().BitmapImageForTransparecyBackGround = bitmap;
        }

        /// <summary>
        /// 写真インポート用XMLパース
        /// </summary>
        /// <param name="xmlFilePath">輪郭情報ファイルパス</param>
        /// <returns>取得した情報</returns>
        public static ImportImageXML ParseImportImageXML(string xmlFile) {
            try {
                // Static, so it can be called without initializing the controller. Returns null
                // when Parse reports failure, and wraps any thrown exception.
                ImportImageXML imgData = new ImportImageXML();
                if (!imgData.Parse(xmlFile)) {
                    imgData = null;
                }
                return imgData;
            } catch (Exception e) {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// アプリ終了時に使用する情報の取得
        /// </summary>
        /// <returns>アプリ終了時に使用する情報</returns>
        internal BasicInfoData GetBasicInfoData() {
            // Returns null until Initialize has accepted data.
            return basicInoData;
        }

        /// <summary>
        /// アプリケーションの情報を保存
        /// </summary>
        /// <param name="filePath">保存ファイル名をフルパスで指定します。</param>
        /// <returns>成功(true)、失敗(false)</returns>
        public bool BackupAllicationFiles(string filePath)
        {
            try
            {
                // A null or empty path is rejected before NoteManager is called.
                if (string.IsNullOrEmpty(filePath))
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }

                return NoteManager.GetInstance().BackupAllicationFiles(filePath);
            }
            catch (Exception e)
            {
                // A path that is too long is reported to the caller as a Parameter error, like an
                // empty path. Any other failure is wrapped by SHPenException.Get.
                if (e is System.IO.PathTooLongException)
                {
                    SHPenException.Get(e);
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }
                else
                {
                    throw SHPenException.Get(e);
                }
            }
        }

        /// <summary>
        /// アプリケーション情報（バックアップデータ）のリストア
        /// </summary>
        /// <param name="backupFile">PPMT</param>
        /// <returns>成功(実行してみたドキュメントディレクトリパス)、失敗(string.Empty)</returns>
        public string ExtractApplicationFiles(string backupPath)
        {
            try
            {
                if (string.IsNullOrEmpty(backupPath))
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }

                // On success NoteManager returns the directory the backup was extracted to, which
                // callers pass on to GetCompareNoteData and RestoreNoteData.
                return NoteManager.GetInstance().ExtractApplicationFiles(backupPath);
            }
            catch (Exception e)
            {
                // As in BackupAllicationFiles, a path that is too long becomes a Parameter error.
                if (e is System.IO.PathTooLongException)
                {
                    SHPenException.Get(e);
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }
                else
                {
                    throw SHPenException.Get(e);
                }
            }
        }

        /// <summary>
        /// バックアップデータとバックアップ元で同一のデータを探す。
        /// </summary>
        /// <param name="dataFile">実行してみたドキュメントディレクトリパス</param>
        /// <returns>取得した情報</returns>
        public BackUpNoteData GetCompareNoteData(string dstNotePath)
        {
            try
            {
                // Takes the directory returned by ExtractApplicationFiles and returns what
                // NoteManager finds for comparison.
                return NoteManager.GetInstance().GetCompareNoteData(dstNotePath);
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>
        /// バックアップデータから指定したノートをリストアする
        /// </summary>
        /// <param name="dstNotePath">実行してみたドキュメントディレクトリパス</param>
        /// <param name="noteId">選択ノートのIDリスト</param>
        /// <returns>成功(復元数が無くても成功 ※個別の戻り値も見てください。
        /// 引数エラーを除きほぼTrue)、失敗(false)</returns>
        public bool RestoreNoteData(string dstNotePath, List<string> noteIds)
        {
            try
            {
                if (dstNotePath == null || noteIds == null || noteIds.Count <= 0)
                {
                    new SHPenException(SHPenException.Errors.Parameter);
                }

                // Restores the notes whose ids are listed from the extracted directory and returns
                // NoteManager's overall result.
                return NoteManager.GetInstance().RestoreNote(dstNotePath, noteIds);
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }
    }
}
