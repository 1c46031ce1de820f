/*
 * Lists the contents of a folder as OnlineFileBase entries and delivers them through a callback as
 * ResultParam objects flagged with FirstItem and Finished. Request picks one of three paths by the
 * clicked target path. The computer root lists logical drives and a normal folder is read through
 * the shell; both answer synchronously with one callback. The network root goes through a single,
 * lazily created ListThread. That thread answers from a static per-path cache when it can;
 * otherwise it queues the request for a background worker, which sends entries one by one as it
 * finds them. The queue lock guards the queue and the worker-thread handle, and the cache lock
 * guards the cache and the end-of-work hand-off. Finish clears both and stops any fetch in
 * progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.IO;
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using Sharp.DaldaDor.Data;

namespace Sharp.DaldaDor
{
    /// <summary>
    /// 一覧情報を管理するクラス。
    /// </summary>
    public static class ListManager
    {
        /// <summary>ログタグ。</summary>
        private const string LOG_TAG = "ListManager";

        /// <summary>
        /// 結果パラメータ構造体。List&lt;FileObject&gt;型のリストとそのステータスを保持する。
        /// </summary>
        public class ResultParam
        {
            /// <summary>リスト。</summary>
            public IList<OnlineFileBase> list;
            
            /// <summary>ステータス。</summary>
            public FileListEventArgs.Status status;

            /// <summary>
            /// コンストラクタ。
            /// </summary>
            /// <param name="list">リスト。</param>
            /// <param name="status">ステータス。</param>
            private ResultParam(IList<OnlineFileBase> list, FileListEventArgs.Status status)
            {
                // ToList copies the list, so later changes to the caller's list do not reach this
                // ResultParam; a null list would throw here, which is why the public overload
                // replaces null first.
                this.list = list.ToList();
                this.status = status;
            }

            /// <summary>
            /// リストを作成する。リストは空になる。
            /// </summary>
            /// <param name="status">ステータス。</param>
            /// <returns>ResultParamのインスタンス。</returns>
            public static ResultParam CreateParam(FileListEventArgs.Status status)
            {
                // An empty list is used for status-only notices, such as the closing Finished
                // callback.
                ResultParam param = new ResultParam(new List<OnlineFileBase>(), status);
                return param;
            }

            /// <summary>
            /// 指定したパスのファイルを元にリストを作成する。リストには1要素が含まれる。
            /// </summary>
            /// <param name="path">パス。</param>
            /// <param name="status">ステータス。</param>
            /// <returns>ResultParamのインスタンス。</returns>
            public static ResultParam CreateParam(string path, FileListEventArgs.Status status)
            {
                // The result stays null if the path cannot be read, GetFileInfo returns null or
                // anything throws, so callers must check for null before use.
                ResultParam param = null;
                try
                {
                    FileObject file = new FileObject(path);
                    OnlineFileBase info = file.GetFileInfo();
                    if (info != null)
                    {
                        param = new ResultParam(new List<OnlineFileBase>(){info}, status);
                    }
                }
                catch (Exception)
                {
                }
                return param;
            }

            /// <summary>
            /// リストとステータスを指定して作成する。
            /// </summary>
            /// <param name="list">リスト。</param>
            /// <param name="status">ステータス。</param>
            /// <returns>ResultParamのインスタンス。</returns>
            public static ResultParam CreateParam(IList<OnlineFileBase> list, FileListEventArgs.Status status)
            {
                // GetFolderList can return null, so null becomes an empty list rather than failing
                // in the constructor.
                if (list == null)
                {
                    list = new List<OnlineFileBase>();
                }
                ResultParam param = new ResultParam(list, status);
                return param;
            }
            /// <summary>パラメータをデバッグログに出力する。</summary>
            [Conditional("DEBUG")]
            private static void DebugLog(ResultParam obj)
            {
            }
        }

        /// <summary>
        /// 一覧取得デリゲート
        /// </summary>
        public delegate void ResultCallback(string path, ResultParam param);

        /// <summary>マイネットワークの一覧取得スレッド。</summary>
        private static ListThread listThread = null;

        /// <summary>一覧取得。</summary>
        public static void Request(FileObject folder, ResultCallback resultCallback)
        {
            // A null callback or folder throws before any listing starts.
            if (resultCallback == null)
            {
                throw new Exception();
            }
            if (folder == null)
            {
                throw new Exception();
            }
            // The callback gets RequestPath as its key, while the choice of listing path is made
            // on the clicked target path.
            string key = folder.RequestPath;
            string clickedFileTargetPath = folder.GetClickedFileTargetPath();
            try
            {
                // This path returns at once; the callback may run now from cache or later on the
                // worker thread.
                if (FileObject.IsMyNetwork(clickedFileTargetPath))
                {
                    GetMyNetworkList(folder, resultCallback);
                }
                else {
                    IList<OnlineFileBase> fileList = null;
                    if (FileObject.IsMyComputer(clickedFileTargetPath))
                    {
                        fileList = GetMyComputerList();
                    }
                    else
                    {
                        fileList = GetFolderList(folder);
                    }
                    // The whole list arrives in one callback flagged FirstItem|Finished, which is
                    // an empty list when GetFolderList returned null.
                    ListManager.ResultParam param = ListManager.ResultParam.CreateParam(fileList, FileListEventArgs.Status.FirstItem | FileListEventArgs.Status.Finished);
                    resultCallback(key, param);
                }
            }
            catch (Exception)
            {
                // Listing errors are rethrown unchanged to the caller of Request.
                throw;
            }
        }

        /// <summary>
        /// 一覧取得機能を終了する。
        /// </summary>
        public static void Finish()
        {
            // Dropping the reference means the next network request builds a fresh ListThread.
            if (listThread != null)
            {
                listThread.Finish();
                listThread = null;
            }
        }

        /// <summary>
        /// マイコンピュータ直下の情報のリストを取得して返す。
        /// </summary>
        /// <returns>情報のリスト。</returns>
        private static IList<OnlineFileBase> GetMyComputerList()
        {
            IList<OnlineFileBase> list = new List<OnlineFileBase>();
            // Each entry is a drive root string such as "C:\".
            IEnumerable<string> drives = Directory.GetLogicalDrives();
            foreach (string drive in drives)
            {
                try
                {
                    DriveInfo driveInfo = new DriveInfo(drive);
                    // Only removable, fixed and network drives are listed; CD-ROM, RAM, unknown
                    // and no-root drives are skipped. Errors on one drive are swallowed so that
                    // the other drives are still listed.
                    switch (driveInfo.DriveType)
                    {
                        case DriveType.Removable:
                        case DriveType.Fixed:
                        case DriveType.Network:
                            #region Add
                            try
                            {
                                FileObject file = new FileObject(drive);
                                OnlineFileBase fileInfo = file.GetFileInfo();
                                if (fileInfo != null)
                                {
                                    list.Add(fileInfo);
                                }
                            }
                            catch
                            {
                            }
                            #endregion
                            break;
                        case DriveType.Unknown:
                            break;
                        case DriveType.NoRootDirectory:
                            break;
                        case DriveType.CDRom:
                            break;
                        case DriveType.Ram:
                            break;

                    }
                }
                catch
                {
                }
            }
            return list;
        }

        /// <summary>
        /// マイネットワークの一覧を取得する。キャッシュがなければスレッドに依頼する。
        /// </summary>
        /// <param name="folder">フォルダ。</param>
        /// <param name="resultCallback">コールバック。</param>
        private static void GetMyNetworkList(FileObject folder, ResultCallback resultCallback)
        {
            bool isHit = false;
            ListThread.Request request = new ListThread.Request(folder, resultCallback);
            if (listThread != null)
            {
                // On a cache hit, RequestCache calls the callback synchronously before returning.
                isHit = listThread.RequestCache(request);
            }
            // The cache is consulted only when a thread object already exists. On a miss, the
            // request is queued and a worker is started if none is running.
            if (!isHit)
            {
                if (listThread == null)
                {
                    listThread = new ListThread();
                }
                listThread.SendMessage(request);
            }
        }

        /// <summary>
        /// フォルダ直下の情報のリストを取得して返す。
        /// </summary>
        /// <param name="folder">フォルダ。</param>
        /// <returns>情報のリスト。</returns>
        private static IList<OnlineFileBase> GetFolderList(FileObject folder)
        {
            IList<OnlineFileBase> list = null;
            // The early returns give null, not an empty list, when there is no folder, it is not
            // IsMoveFolder, or it has no target path.
            if (folder == null || !folder.IsMoveFolder)
            {
                return list;
            }
            string path = folder.GetClickedFileTargetPath();
            if (string.IsNullOrEmpty(path))
            {
                return list;
            }

            List<FileObject> children = new List<FileObject>();
            // A path that is not a shell container yields no children, so the method returns an
            // empty, non-null list.
            using (ShellObject shellFolder = ShellObject.FromParsingName(path))
            {
                ShellContainer container = shellFolder as ShellContainer;
                if (container != null)
                {
                    foreach (ShellObject item in container)
                    {
                        try
                        {
                            // Items that fail to wrap are skipped, so one bad entry does not end
                            // the listing.
                            children.Add(new FileObject(item));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            list = new List<OnlineFileBase>();
            foreach (FileObject child in children)
            {
                try
                {
                    // 隠しファイルは表示設定の場合のみ追加する
                    if (child.IsHidden && !Sharp.CustomDialog.GallaVanUtility.Utility.IsVisibleHiddenFile())
                    {
                        continue;
                    }
                    OnlineFileBase info = child.GetFileInfo();
                    if (info != null)
                    {
                        list.Add(info);
                    }
                }
                catch (Exception)
                {
                }
            }
            return list;
        }

        /// <summary>
        /// マイネットワークの一覧取得スレッド。
        /// </summary>
        private class ListThread
        {
            /// <summary>スレッドへのリクエスト。</summary>
            public class Request
            {
                /// <summary>ファイル。</summary>
                public FileObject File;
                
                /// <summary>コールバック。</summary>
                public ResultCallback Callback;
                
                /// <summary>取得中止中かどうか。</summary>
                public bool IsCanceled = false;

                /// <summary>
                /// コンストラクタ。
                /// </summary>
                /// <param name="file">ファイルオブジェクト。</param>
                /// <param name="callback">コールバック</param>
                public Request(FileObject file, ResultCallback callback)
                {
                    File = file;
                    Callback = callback;
                }

                /// <summary>
                /// リクエストの情報のファイルがマイネットワークかどうかを判定して返す。
                /// </summary>
                /// <returns>マイネットワークならtrue。</returns>
                public bool IsMyNetwork()
                {
                    // Decided on the clicked target path, the same test Request uses for routing.
                    bool isMyNetwork = false;
                    string path = File.GetClickedFileTargetPath();
                    if (FileObject.IsMyNetwork(path))
                    {
                        isMyNetwork = true;
                    }
                    return isMyNetwork;
                }

                /// <summary>リクエストをデバッグログに出力する。</summary>
                [Conditional("DEBUG")]
                public static void DebugLog(Request obj)
                {
                }
            }

            /// <summary>スレッド名。</summary>
            private string Name = "CFD_List";
            
            /// <summary>ワークスレッド。</summary>
            private Thread workThread = null;
            
            /// <summary>ワークキューのリスト。</summary>
            private Queue<Request> Queue = new Queue<Request>();

            /// <summary>処理中のリクエスト。</summary>
            private Request busyRequest = null;
            
            /// <summary>終了したかどうか。</summary>
            private bool isFinished = false;

            /// <summary>ファイルリストキャッシュ。</summary>
            private static IDictionary<string, IList<OnlineFileBase>> cacheFileList = new Dictionary<string, IList<OnlineFileBase>>();

            /// <summary>
            /// コンストラクタ。
            /// </summary>
            public ListThread()
            {
            }

            /// <summary>
            /// ワーカースレッドにメッセージを送る。
            /// </summary>
            /// <param name="request">リクエスト。</param>
            public void SendMessage(Request request)
            {
                // After Finish, requests are dropped silently and no callback is ever made.
                if (!isFinished)
                {
                    // Starting the thread under the same lock that DoWork holds when it quits
                    // means either the worker sees the new item or this code sees workThread as
                    // null and starts a new one.
                    lock (Queue)
                    {
                        // キューに積む
                        Queue.Enqueue(request);
                        if (workThread == null)
                        {
                            // スレッドを開始
                            workThread = new Thread(new ThreadStart(this.DoWork));
                            // スレッド名を設定
                            workThread.Name = this.Name;

                            // As a background thread, the worker does not keep the process alive
                            // at exit.
                            workThread.IsBackground = true;
                            // スレッド開始
                            workThread.Start();
                        }
                    }
                }
            }

            /// <summary>
            /// 指定したファイルを取得中かどうかを判定して返す。
            /// </summary>
            /// <param name="file">ファイル。</param>
            /// <returns>busyならtrue。</returns>
            public bool IsBusy(FileObject file)
            {
                bool isBusy = false;
                // busyRequest is copied to a local because the worker can set it to null at any
                // moment.
                Request current = busyRequest;
                if (current != null && file != null)
                {
                    // The match is on RequestPath, while the cache is keyed by the clicked target
                    // path.
                    if (current.File.RequestPath == file.RequestPath)
                    {
                        isBusy = true;
                    }
                }
                return isBusy;
            }

            /// <summary>
            /// 終了する。終了後はメソッドを呼び出してもなにもできない。
            /// </summary>
            public void Finish()
            {
                // 終了
                isFinished = true;
                // Queued requests are discarded, and the running one is flagged so that
                // GetMyNetwork stops at its next item.
                lock (Queue)
                {
                    // キューをクリア
                    Queue.Clear();
                    if (busyRequest != null)
                    {
                        // 取得中止
                        busyRequest.IsCanceled = true;
                    }
                }
                // The cache is static, so this clears cached lists for every ListThread instance.
                lock (cacheFileList)
                {
                    // キャッシュをクリア
                    cacheFileList.Clear();
                }

                // スレッドのハンドル取得
                Thread thread = this.workThread;
                // スレッドの中止
                if (thread != null)
                {
                    // The thread is aborted only while a request is running; an idle worker exits
                    // on its own when it finds the just-cleared queue empty. Setting thread to
                    // null affects only the local, and workThread is reset by DoWork's finally.
                    if (busyRequest != null)
                    {
                        thread.Abort();
                    }
                    thread = null;
                }
            }

            /// <summary>
            /// キャッシュがあればその内容でコールバックを呼び出す。
            /// </summary>
            /// <param name="request">リクエスト。</param>
            /// <returns>キャッシュがあればtrue。</returns>
            public bool RequestCache(Request request)
            {
                FileObject file = request.File;
                ResultCallback resultCallBack = request.Callback;
                string key = file.RequestPath;
                string path = file.GetClickedFileTargetPath();

                bool isHit = false;
                lock (cacheFileList)
                {
                    // Cache entries are keyed by the clicked target path, the same key addCache
                    // uses.
                    if (cacheFileList.Keys.Contains(path))
                    {
                        // キャッシュヒット
                        isHit = true;
                        IList<OnlineFileBase> fileList = cacheFileList[path];
                        var list = fileList.ToArray();
                        // The callbacks run while cacheFileList is locked, so the worker's
                        // addCache waits until they return; the callback gets a snapshot array,
                        // not the cached list.
                        resultCallBack(key, ListManager.ResultParam.CreateParam(list, FileListEventArgs.Status.FirstItem));
                        // Finished is sent only if the worker is not still fetching this folder;
                        // otherwise the worker's own Finished callback ends the listing later.
                        if (!ListManager.listThread.IsBusy(file))
                        {
                            resultCallBack(key, ListManager.ResultParam.CreateParam(FileListEventArgs.Status.Finished));
                        }
                    }
                }

                return isHit;
            }

            /// <summary>
            /// キャッシュにリストを追加する。
            /// </summary>
            /// <param name="file">ディレクトリを表すファイル。</param>
            /// <param name="fileList">ファイルリストのリスト。</param>
            private void addCache(FileObject file, IList<OnlineFileBase> fileList)
            {
                string path = file.GetClickedFileTargetPath();
                lock (cacheFileList)
                {
                    // The first list stored for a path is a copy of the caller's list, and later
                    // batches are appended into that copy.
                    if (cacheFileList.Keys.Contains(path))
                    {
                        // 既にある場合は追加する。
                        IList<OnlineFileBase> tmpList = cacheFileList[path];
                        // Each streamed entry is appended to the list already stored for this
                        // path.
                        foreach (OnlineFileBase tmpFileObject in fileList)
                        {
                            tmpList.Add(tmpFileObject);
                        }
                    }
                    else
                    {
                        // なければ普通に入れる。
                        cacheFileList.Add(path, new List<OnlineFileBase>(fileList));
                    }
                }
            }

            /// <summary>
            /// ワーカースレッド
            /// </summary>
            private void DoWork()
            {
                try
                {
                    // スレッドキューがそこをつくまで繰り返す。
                    while (true)
                    {
                        lock (Queue)
                        {
                            // The worker clears its own handle under the queue lock before
                            // leaving, so the next SendMessage starts a new thread.
                            if (Queue.Count == 0)
                            {
                                busyRequest = null;
                                workThread = null;
                                break;
                            }
                            // キューからリクエストを取り出す
                            busyRequest = Queue.Dequeue();
                        }
                        // キューには入っているのにTaskがnullのケースがあるので、busyRequestがnullの場合は戻す。
                        if (busyRequest == null)continue;

                        // Requests flagged by Finish are skipped without any callback.
                        if (busyRequest.IsCanceled)continue;

                        if (busyRequest.File == null) continue;
                        {
                            // A request whose path is not the network root is dequeued without any
                            // callback.
                            if (busyRequest.IsMyNetwork())
                            {
                                // マイネットワークの処理
                                GetMyNetwork(busyRequest);
                            }

                        }
                    }
                }
                catch (ThreadAbortException)
                {
                    // ResetAbort stops the abort from being raised again, so the thread ends
                    // normally after the finally block.
                    Thread.ResetAbort();
                }
                catch (Exception)
                {
                }
                finally
                {
                    lock (Queue)
                    {
                        // The state is cleared only if this thread is still the recorded worker,
                        // so a worker started after the exit at 916 keeps its handle.
                        if (workThread == Thread.CurrentThread)
                        {
                            busyRequest = null;
                            workThread = null;
                        }
                    }
                }
            }

            /// <summary>
            /// マイネットワークのアイテムを取得。
            /// </summary>
            private void GetMyNetwork(Request request)
            {
                ResultCallback resultCallBack = request.Callback;
                string key = request.File.RequestPath;
                string targetPath = request.File.GetClickedFileTargetPath();
                // The first entry delivered is flagged FirstItem and later ones 0. For items a, b
                // and c the callbacks are FirstItem[a], 0[b], 0[c], then an empty Finished.
                FileListEventArgs.Status status = FileListEventArgs.Status.FirstItem;
                try
                {
                    using (ShellObject shellFolder = ShellObject.FromParsingName(targetPath))
                    {
                        if (shellFolder is ShellContainer)
                        {
                            ShellContainer folder = shellFolder as ShellContainer;
                            foreach (var item in folder)
                            {
                                try
                                {
                                    // 中止中?
                                    if (request.IsCanceled)
                                    {
                                        // Cancelling stops the loop, but the closing Finished
                                        // callback below is still sent.
                                        break;
                                    }
                                    string path = item.ParsingName;
                                    if (string.IsNullOrEmpty(path))continue;

                                    // Each entry travels as its own one-element list.
                                    ResultParam param = ResultParam.CreateParam(path, status);
                                    if (param == null)continue;

                                    // The cache is filled before the callback, so a RequestCache
                                    // made during a fetch sees the entries so far and leaves
                                    // Finished to the worker.
                                    addCache(request.File, param.list);

                                    if (status == FileListEventArgs.Status.FirstItem)
                                    {
                                        status = 0;
                                    }
                                    if (resultCallBack != null)
                                    {
                                        resultCallBack(key, param);
                                    }
                                }
                                catch (ThreadAbortException ex)
                                {
                                    // Aborts are passed outward so that the loop stops and
                                    // DoWork's handler resets them.
                                    throw ex;
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }
                catch (ThreadAbortException ex)
                {
                    throw ex;
                }
                catch (Exception)
                {
                }
                // busyRequest is cleared under the cache lock, the same lock RequestCache holds
                // while checking IsBusy, so a cache hit either sees the worker busy or gets its
                // own Finished.
                lock (cacheFileList)
                {
                    busyRequest = null;
                }
                if (resultCallBack != null)
                {
                    // If no entry was delivered, status is still FirstItem and the closing
                    // callback carries FirstItem|Finished.
                    ResultParam param = ResultParam.CreateParam(status | FileListEventArgs.Status.Finished);
                    resultCallBack(key, param);
                }
            }
            /// <summary>キューとキャッシュの内容をデバッグログに出力する。</summary>
            [Conditional("DEBUG")]
            private static void DebugLog(ListThread obj)
            {
                // Debug-only and removed from non-DEBUG builds; the loops only walk the queue and
                // the cache under their locks.
                lock (obj.Queue)
                {
                    foreach (Request item in obj.Queue)
                    {
                    }
                }
                lock (cacheFileList)
                {
                    foreach (KeyValuePair<string, IList<OnlineFileBase>> dir in cacheFileList)
                    {
                        IList<OnlineFileBase> files = dir.Value;
                        foreach (OnlineFileBase file in files)
                        {
                        }
                    }
                }
            }
        }
    }
}
