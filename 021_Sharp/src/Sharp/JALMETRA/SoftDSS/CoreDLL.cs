/*
 * Wraps the native SoftDssApp engine in one shared CoreDLL instance, obtained through GetInstance,
 * that holds the job settings the native calls read. It sets up a job queue, worker threads,
 * timers and native critical sections that worker code shares. It also keeps each job's preview
 * images and P#### page folders in page order. When a page is inserted, removed, moved or copied,
 * the files and folders after it are renamed up or down by one number, and a "_tmp" name holds the
 * moving item meanwhile. Most helpers return 0 on success or a numeric error code, and a nonzero
 * code from writing the worker log takes the place of the helper's own code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace Sharp.JALMETRA.SoftDSS
{

    internal partial class CoreDLL : IDisposable
    {
        /// <summary>
        /// Folder that CopyTempFolder copies a job's temp directory into. The copy happens only
        /// when TempRemove is false, this string is not empty and the folder exists; the
        /// constructor's empty string turns the copy off.
        /// </summary>
        public string m_strTempFolderBackupPath;

        public OnJobProgress onJobProgress = null;

        /// <summary>
        /// Filled once in the constructor from SoftDssApp_GetProcessMaxPage and read back through
        /// the ProcessMaxPage property.
        /// </summary>
        public int m_ProcessMaxPage;

        /// <summary>
        /// Directory of the executing assembly, kept as it was found.
        /// </summary>
        private string m_strCurrentDir;
        /// <summary>
        /// Same directory with "SoftDssBase" appended when the path holds a backslash;
        /// SupportedLanguage passes it to the native language query.
        /// </summary>
        private string m_strBaseDir;
        /// <summary>
        /// True by default; when false, CopyTempFolder keeps a copy of each job's temp directory.
        /// </summary>
        private bool m_fTempRemove;
        /// <summary>
        /// runWorkerCompleted restarts the request worker after an exception only while this is
        /// true, so clearing it lets the worker stop for good.
        /// </summary>
        private volatile bool m_fWorkerAlive;
        /// <summary>
        /// Native critical section that CreateTempDir enters; it must point to an initialized
        /// section before CreateTempDir is first called.
        /// </summary>
        private unsafe _RTL_CRITICAL_SECTION* m_pcsCreateTempDir;
        private BackgroundWorker m_requestWorker;
        private ManualResetEvent m_requestEvent;
        /// <summary>
        /// Signalled by runWorkerCompleted when the request worker ends by cancellation, so code
        /// waiting for shutdown can go on.
        /// </summary>
        private ManualResetEvent m_exitEvent;
        private unsafe _RTL_CRITICAL_SECTION* m_pcsRequestQueue;
        /// <summary>
        /// Native job pointers waiting for the request worker; m_maxRequestQueue is its capacity
        /// setting.
        /// </summary>
        private unsafe requestJob*[] m_requestQueue;
        /// <summary>
        /// Queue capacity, 10 by default, read and written as unsigned through MaxJobQueue.
        /// </summary>
        private int m_maxRequestQueue;
        private unsafe _RTL_CRITICAL_SECTION* m_pcsRequest;
        private unsafe _RTL_CRITICAL_SECTION* m_pcsFreeSpace;
        private unsafe _ULARGE_INTEGER* m_pUseSpace;
        /// <summary>
        /// Starts at -1; volatile so every thread reads the latest value.
        /// </summary>
        private volatile int m_idCancel;
        /// <summary>
        /// Milliseconds to wait after a cancel request, set through CancelTimeout; 0 until a caller
        /// sets it.
        /// </summary>
        private int m_nCancelTimeout;
        /// <summary>
        /// Created disarmed; the cancel callbacks disarm it again before running
        /// onCancelTimeoutLoop.
        /// </summary>
        private Timer m_timerCancel;
        private TimerCallback m_timerCancelDelegate;
        private int m_nFinalizeTimeout;
        private Timer m_timerFinalize;
        private TimerCallback m_timerFinalizeDelegate;
        /// <summary>
        /// Progress report interval in milliseconds; the ProgresseIntervalTime setter raises small
        /// nonzero values to 100.
        /// </summary>
        private int m_nProgressIntervalTime;
        /// <summary>
        /// Lets onProgressTimeoutWrap swallow the progress timer's first tick, which the
        /// constructor schedules 1 ms after creation.
        /// </summary>
        private bool m_ProgressInitializeDone;
        private Timer m_timerProgress;
        private TimerCallback m_timerProgresseDelegate;
        private unsafe _RTL_CRITICAL_SECTION* m_pcsProgress;
        /// <summary>
        /// Job whose progress is reported, null at start; m_pcsProgress is the native lock kept
        /// next to it.
        /// </summary>
        private unsafe _JobParam* m_pProgressJobParam;
        /// <summary>
        /// Once true, the UseManyProcess setter ignores new values.
        /// </summary>
        private bool m_subProcWorkerInitialized;
        private BackgroundWorker[] m_subProcWorker;
        private ManualResetEvent[] m_subProcEvent;
        private ManualResetEvent[] m_subProcExitEvent;
        private DssConfig[] m_DssConfig;
        private unsafe _RTL_CRITICAL_SECTION* m_pcssubProc;
        private List<short> m_subProcReady;
        /// <summary>
        /// Sub-worker indices that have reported ready or finished; initializeSubProcWorker waits
        /// until the ready list holds one entry per worker.
        /// </summary>
        private List<short> m_subProcEnd;
        /// <summary>
        /// Number of sub-process workers; initializeSubProcWorker sets it to the count it actually
        /// started.
        /// </summary>
        private uint m_useManyProcess;
        private volatile uint m_nowActiveProcess;
        private volatile uint m_nowOutgenProcess;
        private ManualResetEvent m_subProcReadyEvent;
        /// <summary>
        /// Page counter that the ProcessingJobs getter sets back to 0 whenever no job is pending or
        /// queued.
        /// </summary>
        private volatile uint m_ProcessingPages;
        /// <summary>
        /// Native 8-byte block of two ints. The first int holds the value returned by
        /// CreatePendingJobHead, and ProcessingJobs reads the int at byte offset 4 as the pending
        /// job count.
        /// </summary>
        private unsafe pendingJob* m_pendingJob;
        /// <summary>
        /// Input file handling in InHandlerMoveInputFile: 0 leaves the input alone, 1 copies it
        /// into the job's page folder, 2 moves it there; other values do nothing.
        /// </summary>
        private int m_nInputFileMode;
        private int m_nKeepInputFile;
        private byte m_ucModeMkThumbnailImage;
        private ushort m_usThumbnailImageResolutionX;
        private ushort m_usThumbnailImageResolutionY;
        private ushort m_usThumbnailImageMaxWidth;
        private ushort m_usThumbnailImageMaxHeight;
        /// <summary>
        /// Main log; most file and worker helpers write to m_workerlogFile instead and use its
        /// OutputLog return value as an error code.
        /// </summary>
        private LogFile m_logFile;
        private LogFile m_workerlogFile;

        /// <summary>
        /// Sets every field to a known default, creates the three timers and the native progress
        /// lock and pending-job block, and calls initializeWorker last, after all fields are set.
        /// </summary>
        public unsafe CoreDLL()
        {
            m_logFile = new LogFile("SoftDss_");
            m_workerlogFile = new LogFile("SoftDssWorker_");

            m_fTempRemove = true;

            m_maxRequestQueue = 10;    // 処理ジョブのキュー最大数 10で初期化

            // The base paths come from where the assembly lies on disk, not from the process
            // working directory.
            string baseDir
                = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            m_strCurrentDir = baseDir;
            m_strBaseDir = baseDir;
            // A SoftDssBase subfolder is used only when the path contains a backslash; for an
            // assembly in C:\App the base becomes C:\App\SoftDssBase, otherwise it stays equal to
            // the current directory.
            if (baseDir.LastIndexOf('\\') > -1)
            {
                m_strBaseDir = Path.Combine(m_strBaseDir, "SoftDssBase");
                m_logFile.OutputLog(
                    String.Format("\tBaseDir [{0}]\r\n", m_strBaseDir));
            }

            m_nCancelTimeout = 0;
            m_idCancel = -1;
            m_timerCancelDelegate = new TimerCallback(onCancelTimeoutWrap);
            // Due time and period are both Infinite, so this timer never fires until code arms it
            // with Change.
            m_timerCancel = new Timer(m_timerCancelDelegate,
                                              this, Timeout.Infinite, Timeout.Infinite);

            m_nFinalizeTimeout = 0;
            m_timerFinalizeDelegate = new TimerCallback(onFinalizeTimeoutWrap);
            // Due time is Infinite, so the 50 ms period has no effect until Change gives the timer
            // a due time.
            m_timerFinalize = new Timer(m_timerFinalizeDelegate,
                                                 this, Timeout.Infinite, 50);


            m_nProgressIntervalTime = 0;
            m_timerProgresseDelegate = new TimerCallback(onProgressTimeoutWrap);
            m_ProgressInitializeDone = false;
            // Fires once after 1 ms and never repeats; onProgressTimeoutWrap only sets
            // m_ProgressInitializeDone on this first tick.
            m_timerProgress = new Timer(m_timerProgresseDelegate,
                                                 this, 1, Timeout.Infinite);

            unsafe
            {
                // The critical section lives in native memory from the native allocator, sized by
                // marshalling its struct, and must be initialized before any Enter or Leave call.
                _RTL_CRITICAL_SECTION* pcs
                    = (_RTL_CRITICAL_SECTION*)SoftDssApp_Main.SoftDssApp_Main_NativeMethods.@new(
                        (uint)Marshal.SizeOf(typeof(_RTL_CRITICAL_SECTION)));
                m_pcsProgress = pcs;
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.InitializeCriticalSection(pcs);
                m_pProgressJobParam = null;
            }

            m_subProcWorkerInitialized = false;

            m_useManyProcess = 0;
            m_nowActiveProcess = 0;
            m_nowOutgenProcess = 0;
            m_ProcessingPages = 0;

            // The native engine supplies the page limit; m_ProcessMaxPage holds only what it
            // returned at construction.
            m_ProcessMaxPage = SoftDssApp_Main.SoftDssApp_Main_NativeMethods.
                SoftDssApp_GetProcessMaxPage();

            // pendingJob の生成
            {
                // Allocates two ints (8 bytes), zeroes both, then stores the head handle from
                // CreatePendingJobHead in the first. If that call throws, the block is freed and
                // the exception rethrown, so the constructor fails without keeping the block.
                var pj = SoftDssApp_Main.SoftDssApp_Main_NativeMethods.@new((uint)1 * 8);
                if (pj != null)
                {
                    try
                    {
                        *((int*)pj + 0) = 0;
                        *((int*)pj + 1) = 0;
                        *(int*)pj = SoftDssApp_Main.SoftDssApp_Main_NativeMethods.CreatePendingJobHead((void*)pj);
                        m_pendingJob = (pendingJob*)pj;
                    }
                    catch
                    {
                        SoftDssApp_Main.SoftDssApp_Main_NativeMethods.delete((void*)pj);
                        throw;
                    }
                }
                else
                {
                    // A null allocation result is stored as is.
                    m_pendingJob = (pendingJob*)pj;
                }
            }

            m_nInputFileMode = 0;
            m_nKeepInputFile = 0;

            m_strTempFolderBackupPath = "";

            m_ucModeMkThumbnailImage = 0;
            m_usThumbnailImageResolutionX = 0;
            m_usThumbnailImageResolutionY = 0;
            // Thumbnails default to 128 x 128 as a maximum size, with both resolution values at 0.
            m_usThumbnailImageMaxWidth = 128;
            m_usThumbnailImageMaxHeight = 128;

            // Runs only after every field above is set, since the workers it starts may read them.
            initializeWorker();
        }
        private void ReleaseManagedResources()
        {
        }

        ///** シングルトンの実装 */
        static CoreDLL m_instance = null;  //!< コアレイヤのインスタンス
        /// <summary>
        /// Creates the single instance on the first call and returns the same object afterwards;
        /// the null check and the creation take no lock.
        /// </summary>
        public static CoreDLL GetInstance()
        {
            if (m_instance == null)
                m_instance = new CoreDLL();
            return m_instance;
        }

        // 処理キュー最大数
        public uint MaxJobQueue
        {
            get { return (uint)m_maxRequestQueue; }
            set { m_maxRequestQueue = (int)value; }
        }

        // 同時実行プロセス数
        public uint UseManyProcess
        {
            get { return m_useManyProcess; }
            set {
                // Once sub-process workers exist, the count can't change; initializeSubProcWorker
                // writes the field directly with the number it started.
                if (!m_subProcWorkerInitialized)
                {
                    m_useManyProcess = value;
                }
            }
        }

        // 処理中ジョブ総数
        public unsafe uint ProcessingJobs
        {
            get
            {
                // Adds the pending count at byte offset 4 of the pending-job block to the size of
                // every request queue; for example 2 pending and 3 queued give 5. Reading this
                // property also sets ProcessingPages back to 0 when the total is 0.
                uint jobs =
                    (uint)((*(int*)((byte*)m_pendingJob + 4))) +
                     getAllRequestQueueSize();
                if (jobs == 0)
                {
                    m_ProcessingPages = 0;
                }
                return jobs;
            }
        }

        // 処理中ページ総数
        public uint ProcessingPages
        {
            get { return m_ProcessingPages; }
        }

        // Cancel処理がかかった時Cancel完了までの待ち時間
        public uint CancelTimeout
        {
            // Stored as int, so a value above int.MaxValue comes back unchanged through the getter
            // but is negative inside the class.
            get { return (uint)m_nCancelTimeout; }
            set { m_nCancelTimeout = (int)value; }
        }

        // Finalize処理がかかった時Finalize完了までの待ち時間
        public uint FinalizeTimeout
        {
            get { return (uint)m_nFinalizeTimeout; }
            set { m_nFinalizeTimeout = (int)value; }
        }

        // モード切り替え
        public uint InputFileMode
        {
            get { return (uint)m_nInputFileMode; }
            set { m_nInputFileMode = (int)value; }
        }

        // 進捗状況の通知間隔
        public uint ProgresseIntervalTime
        {
            get { return (uint)m_nProgressIntervalTime; }
            set { 
                // Any nonzero value up to 100 is raised to 100, while 0 and values above 100 are
                // kept: 50 becomes 100, 0 stays 0, 250 stays 250.
                if (0 != value && value <= 100)
                {
                    m_nProgressIntervalTime = 100;
                }
                else
                {
                    m_nProgressIntervalTime = (int)value;
                }
            }
        }

        // 入力ファイル残り
        public uint KeepInputFile
        {
            get { return (uint)m_nKeepInputFile; }
            set { m_nKeepInputFile = (int)value; }
        }

        // サムネイル画像作成
        public byte ucModeMkThumbnailImage
        {
            get { return m_ucModeMkThumbnailImage; }
            set { m_ucModeMkThumbnailImage = value; }
        }

        public ushort usThumbnailImageResolutionX
        {
            get { return m_usThumbnailImageResolutionX; }
            set { m_usThumbnailImageResolutionX = value; }
        }

        public ushort usThumbnailImageResolutionY
        {
            get { return m_usThumbnailImageResolutionY; }
            set { m_usThumbnailImageResolutionY = value; }
        }

        public ushort usThumbnailImageMaxWidth
        {
            get { return m_usThumbnailImageMaxWidth; }
            set { m_usThumbnailImageMaxWidth = value; }
        }

        public ushort usThumbnailImageMaxHeight
        {
            get { return m_usThumbnailImageMaxHeight; }
            set { m_usThumbnailImageMaxHeight = value; }
        }

        public int ProcessMaxPage
        {
            get { return m_ProcessMaxPage; }
        }

        // テンポラリフォルダ削除
        public bool TempRemove
        {
            // Marshals the flag as a single byte so native callers see a one-byte bool.
            [return:
                MarshalAs(UnmanagedType.U1)]
            get { return m_fTempRemove; }
            [param:
                MarshalAs(UnmanagedType.U1)]
            set { m_fTempRemove = value; }
        }

        // ログ書き出しオブジェクト取得
        public LogFile Log
        {
            get { return m_logFile; }
        }

        // Worker側のログ書き出しオブジェクト取得
        public LogFile WorkerLog
        {
            get { return m_workerlogFile; }
        }

        /// <summary>
        /// Copies the null-terminated UTF-16 string that the native call points to into a managed
        /// string. A thrown exception is logged to the main log and the method returns null.
        /// </summary>
        public unsafe string InHandlerVersion()
        {
            string sRes = null;
            string bufInHandlerVersion = null;
            try
            {
                bufInHandlerVersion = new string(
                            (char*)SoftDssApp_Main.SoftDssApp_Main_NativeMethods.
                                SoftDssApp_InHandlerGetVersion());
            }
            catch (Exception ex)
            {
                String sErrMsg = String.Format(
                               @"!!!!!error!!!!!" + "\r\n" +
                                @"Inside API Exception!!" + "\r\n" +
                                "\t[SoftDssApp_InHandlerGetVersion]" + "\r\n" +
                                "\t{0}" + "\r\n",
                                ex.Message);
                m_logFile.OutputLog(sErrMsg);
            }

            sRes = bufInHandlerVersion;

            return sRes;
        }

        /// <summary>
        /// Same pattern as InHandlerVersion for the main engine version: null and a main-log entry
        /// on exception.
        /// </summary>
        public unsafe string MainVersion()
        {
            string sRes = null;
            string bufVersion = null;
            try
            {
                bufVersion = new string(
                            (char*)SoftDssApp_Main.SoftDssApp_Main_NativeMethods.
                                SoftDssApp_GetVersion());
            }
            catch (Exception ex)
            {
                String sErrMsg = String.Format(
                               @"!!!!!error!!!!!" + "\r\n" +
                                @"Inside API Exception!!" + "\r\n" +
                                "\t[SoftDssApp_GetVersion]" + "\r\n" +
                                "\t{0}" + "\r\n",
                                ex.Message);
                m_logFile.OutputLog(sErrMsg);
            }

            sRes = bufVersion;

            return sRes;
        }

        /// <summary>
        /// Same pattern as InHandlerVersion for the output generator version.
        /// </summary>
        public unsafe string OutGenVersion()
        {
            string sRes = null;
            string bufVersion = null;
            try
            {
                bufVersion = new string(
                            (char*)SoftDssApp_Main.SoftDssApp_Main_NativeMethods.
                                SoftDssApp_OutGenGetVersion());
            }
            catch (Exception ex)
            {
                String sErrMsg = String.Format(
                               @"!!!!!error!!!!!" + "\r\n" +
                                @"Inside API Exception!!" + "\r\n" +
                                "\t[SoftDssApp_OutGenGetVersion]" + "\r\n" +
                                "\t{0}" + "\r\n",
                                ex.Message);
                m_logFile.OutputLog(sErrMsg);
            }

            sRes = bufVersion;

            return sRes;
        }

        /// <summary>
        /// The base directory is copied into unmanaged UTF-16 memory for the native call, and the
        /// finally block frees it whether the call returns or throws; on exception the result is
        /// null.
        /// </summary>
        public unsafe string SupportedLanguage()
        {
            string sRes = null;
            string bufLang = null;
            IntPtr ptrBaseDir = Marshal.StringToHGlobalUni(m_strBaseDir);
            try
            {
                bufLang =
                    new string(
                        (char*)SoftDssApp_Main.SoftDssApp_Main_NativeMethods.SoftDssApp_GetSupportedLangs(
                            (char*)ptrBaseDir.ToPointer()));
            }
            catch (Exception ex)
            {
                String sErrMsg = String.Format(
                               @"!!!!!error!!!!!" + "\r\n" +
                                @"Inside API Exception!!" + "\r\n" +
                                "\t[SoftDssApp_GetSupportedLangs]" + "\r\n" +
                                "\t{0}" + "\r\n",
                                ex.Message);
                m_logFile.OutputLog(sErrMsg);
            }
            finally
            {
                Marshal.FreeHGlobal(ptrBaseDir);
            }

            sRes = bufLang;

            return sRes;
        }


        /// <summary>
        /// Turns the job's native output file and temp folder strings into managed strings and
        /// checks them with the job's requested size through the string overload.
        /// </summary>
        public unsafe int checkSoftDssFreeSpace(_JobParam* pJobParam)
        {
            return checkSoftDssFreeSpace(
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.ToManagedString(&pJobParam->outputFile),
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.ToManagedString(&pJobParam->tempFolder),
                pJobParam->requestSize);
        }

        /// <summary>
        /// Returns 0 when space is sufficient, 10 when checkFreeSpace reports 0 and 11 when it
        /// reports -1. The temp folder is checked first and decides the result on failure.
        /// </summary>
        public
            int checkSoftDssFreeSpace(
                string outputFile,
                string tempFolder,
                _ULARGE_INTEGER requestSize)
        {

            int resCheckFreeSpace = checkFreeSpace(tempFolder, requestSize);
            if (resCheckFreeSpace == -1)
            {
                return 11;
            }
            else if (resCheckFreeSpace == 0)
            {
                return 10;
            }

            // 出力先フォルダとテンポラリーフォルダのドライブが異なる場合
            if (0 != String.Compare(
                    Path.GetPathRoot(tempFolder),
                    Path.GetPathRoot(outputFile),
                    true /* ignoreCase */))
            {
                resCheckFreeSpace = checkFreeSpace(outputFile, requestSize);
                if (resCheckFreeSpace == -1)
                {
                    return 11;
                }
                else if (resCheckFreeSpace == 0)
                {
                    return 10;
                }
            }

            return 0;
        }

        // コールバック関数
        public static void onCancelTimeoutWrap(Object source)
        {
            CoreDLL coreDll = source as CoreDLL;
            coreDll.m_timerCancel.Change(Timeout.Infinite, Timeout.Infinite);
            coreDll.onCancelTimeoutLoop();
        }
        /// <summary>
        /// Runs the same disarm-then-loop sequence as the timer callback, for direct calls.
        /// </summary>
        public void onCancelTimeout()
        {
            m_timerCancel.Change(Timeout.Infinite, Timeout.Infinite);
            onCancelTimeoutLoop();
        }
        public static void onFinalizeTimeoutWrap(Object source)
        {
            CoreDLL coreDll = source as CoreDLL;
            coreDll.onFinalizeTimeout();
        }

        /// <summary>
        /// The first tick only marks the timer as initialized; every later tick reports progress
        /// through onProgressTimeout.
        /// </summary>
        public static void onProgressTimeoutWrap(Object source)
        {
            CoreDLL coreDll = source as CoreDLL;
            if (!(coreDll.m_ProgressInitializeDone))
            {
                coreDll.m_ProgressInitializeDone = true;
            }
            else
            {
                coreDll.onProgressTimeout();
            }
        }

        /// <summary>
        /// Closes the gap left after a preview file is removed. It renames each later file down by
        /// one number, from renStartPageNum to outPageEnd + 1, and returns the log's code or 100 on
        /// the first failed move.
        /// </summary>
        public unsafe int renamePrevFile(int renStartPageNum, _JobParam* pJobParam)
        {
                string sourceFilePath = "";
                string[] getNowFiles = null;
                string sErrMsg = null;
                int errBak = 0;

                int resFunc = 0;
                string PreFilePath = getPreviewImageDir(pJobParam);
                // The listing is taken once, before any rename, so its indices point at the names
                // as they were when the loop began; the code expects the listing in page order.
                getNowFiles = getPreviewFiles(PreFilePath);
                for (int i = renStartPageNum; i <= pJobParam->outPageEnd + 1; i++)
                {
                    // Each file i is taken from list index i - 2, which is the index the removed
                    // file's successors moved into. For i = 2 both branches pick index 0.
                    if (i - 1 == 1)
                    {
                        sourceFilePath = getNowFiles[0];
                    }
                    else
                    {
                        sourceFilePath = getNowFiles[i - 2];
                    }
                    // Example: with 0001, 0002, 0004, 0005 listed after page 3 was removed and
                    // start 4, i = 4 renames list[2] (0004) to PreviewImage0003, and i = 5 renames
                    // list[3] (0005) to PreviewImage0004, assuming outPageEnd + 1 = 5. The source
                    // file's extension is kept.
                    string recoveryFileName = String.Format("{0:D4}", i - 1);
                    string recoveryTempPath = Path.Combine(PreFilePath, "PreviewImage" + recoveryFileName);
                    recoveryTempPath = recoveryTempPath + Path.GetExtension(sourceFilePath);
                    try
                    {
                        System.IO.File.Move(sourceFilePath, recoveryTempPath);
                    }
                    catch (Exception ex)
                    {
                        sErrMsg = String.Format(
                                        @"!!!!!error!!!!!" + "\r\n" +
                                        @"PreviewImage RenamePrev Exception!!" + "\r\n" +
                                        "\t{0}" + "\r\n",
                                        ex.Message);
                        errBak = m_workerlogFile.OutputLog(sErrMsg);
                        if (errBak != 0)
                        {
                            return errBak;
                        }
                        else {
                            return 100;
                        }
                    }
                }

            return resFunc;
        }

        /// <summary>
        /// Moves page folder P{source} to a later position in the same job. The source goes to a
        /// _tmp name, the folders after it are shifted down one number, and the temp folder is
        /// renamed into the last slot freed.
        /// </summary>
        public
            unsafe
            int renamePrevDirectory_SameJob(
            int sourcePageNum,
            int destinationPageNum,
            _JobParam* pJobParam)
        {
            int resFunc;
            // Page folders live directly under the job's preImgList path, named P plus a
            // four-digit page number.
            string PreFilePath = SoftDssApp_Main.SoftDssApp_Main_NativeMethods.ToManagedString(&pJobParam->preImgList);
            // フォルダ名の取得
            string sourceFolderPath = String.Format(@"P{0:D4}", sourcePageNum);
            sourceFolderPath = Path.Combine(PreFilePath, sourceFolderPath);
            // The _tmp name keeps the moving folder out of the way while the folders after it take
            // its old number.
            string sourceTmpFolderPath
            = sourceFolderPath + "_tmp";
            string destinationFolderPath;
            try
            {
                System.IO.Directory.Move(sourceFolderPath, sourceTmpFolderPath);
            }
            catch (Exception ex)
            {
                String sErrMsg = String.Format(
                    @"!!!!!error!!!!!" + "\r\n" +
                    @"Folder RenamePrev Exception!!" + "\r\n" +
                    "\t{0}" + "\r\n",
                    ex.Message);
                int errBak = m_workerlogFile.OutputLog(sErrMsg);
                if (errBak != 0)
                {
                    return errBak;
                }
                return SoftDSS_E_FOLDER;
            }

            int sourcePage;
            // The final slot is destinationPageNum, or one less when outPageEnd equals
            // destinationPageNum - 1. Example: source 2, destination 5, outPageEnd 7 renames P0003
            // to P0002, P0004 to P0003, P0005 to P0004, then the temp folder to P0005.
            if (pJobParam->outPageEnd != destinationPageNum - 1)
            {
                sourcePage = destinationPageNum;
            }
            else
            {
                sourcePage = destinationPageNum - 1;
            }

            // Ascending order matters: each move targets the number the previous step just freed,
            // beginning with the source's own number.
            for (int page = sourcePageNum + 1; page <= sourcePage; page += 1)
            {
                // フォルダ名の取得
                sourceFolderPath = String.Format(@"P{0:D4}", page);
                sourceFolderPath = Path.Combine(PreFilePath, sourceFolderPath);

                destinationFolderPath = String.Format(@"P{0:D4}", (page - 1));
                destinationFolderPath = Path.Combine(PreFilePath, destinationFolderPath);

                try
                {
                    System.IO.Directory.Move(sourceFolderPath, destinationFolderPath);
                }
                catch (Exception ex)
                {
                    String sErrMsg = String.Format(
                        @"!!!!!error!!!!!" + "\r\n" +
                        @"Folder RenamePrev Exception!!" + "\r\n" +
                        "\t{0}" + "\r\n",
                        ex.Message);
                    int errBak = m_workerlogFile.OutputLog(sErrMsg);
                    if (errBak != 0)
                    {
                        return errBak;
                    }
                    return SoftDSS_E_FOLDER;
                }
            }

            // フォルダ名の取得
            destinationFolderPath = String.Format(@"P{0:D4}", sourcePage);
            destinationFolderPath = Path.Combine(PreFilePath, destinationFolderPath);

            try
            {
                System.IO.Directory.Move(sourceTmpFolderPath, destinationFolderPath);
            }
            catch (Exception ex)
            {
                String sErrMsg = String.Format(
                    @"!!!!!error!!!!!" + "\r\n" +
                    @"Folder RenameBack Exception!!" + "\r\n" +
                    "\t{0}" + "\r\n",
                    ex.Message);
                int errBak = m_workerlogFile.OutputLog(sErrMsg);
                if (errBak != 0)
                {
                    return errBak;
                }
                return SoftDSS_E_FOLDER;
            }

            resFunc = 0;
            return resFunc;
        }

        /// <summary>
        /// Does for preview image files what renamePrevDirectory_SameJob does for folders. Failures
        /// return the log's code or 100.
        /// </summary>
        public unsafe int renamePrevFile_SameJob(
            int sourcePageNum,
            int destinationPageNum,
            _JobParam* pJobParam)
        {
            int resFunc;
            string[] getNowFiles = null;
            string PreFilePath =  getPreviewImageDir(pJobParam);
            string sourceFilePath = "";
            string destinationFilePath = "";
            // The listing is taken once; later moves use these original names, so each file takes
            // its predecessor's original name after that name has been freed.
            getNowFiles
                 = getPreviewFiles(PreFilePath);

            sourceFilePath = getNowFiles[sourcePageNum - 1];
            destinationFilePath = sourceFilePath;
            string extension
                = Path.GetExtension(getNowFiles[sourcePageNum - 1]);
            // The temp name is the source's name without extension plus "_tmp", with the extension
            // put back, in the preview directory.
            sourceFilePath =
                Path.GetFileNameWithoutExtension(sourceFilePath) + "_tmp";

            sourceFilePath = Path.Combine(PreFilePath, sourceFilePath);
            sourceFilePath = sourceFilePath + extension;
            string tmpFilePath = sourceFilePath;
            try
            {
                System.IO.File.Move(destinationFilePath, sourceFilePath);
            }
            catch (Exception ex)
            {
                String sErrMsg = String.Format(
                    @"!!!!!error!!!!!" + "\r\n" +
                    @"PreviewImage tmp File of Same Job RenamePrev Exception!!" + "\r\n" +
                    "\t{0}" + "\r\n",
                    ex.Message);
                int errBak = m_workerlogFile.OutputLog(sErrMsg);
                if (errBak != 0)
                {
                    return errBak;
                }
                return 100;
            }

            int sourcePage;
            if (pJobParam->outPageEnd != destinationPageNum - 1)
            {
                sourcePage = destinationPageNum;
            }
            else
            {
                sourcePage = destinationPageNum - 1;
            }

            for (int page = sourcePageNum + 1; page <= sourcePage; page += 1)
            {
                // File at page p gets the original name of page p - 1; the first iteration fills
                // the name freed by moving the source to its temp name.
                destinationFilePath = getNowFiles[page - 1];
                sourceFilePath = getNowFiles[page - 2];
                try
                {
                    System.IO.File.Move(destinationFilePath, sourceFilePath);
                }
                catch (Exception ex)
                {
                    String sErrMsg = String.Format(
                        @"!!!!!error!!!!!" + "\r\n" +
                        @"PreviewImage File of Same Job RenamePrev Exception!!" + "\r\n" +
                        "\t{0}" + "\r\n",
                        ex.Message);
                    int errBak = m_workerlogFile.OutputLog(sErrMsg);
                    if (errBak != 0)
                    {
                        return errBak;
                    }
                    return 100;
                }
            }

            // The moved file's final name is rebuilt as PreviewImage plus the four-digit final
            // page plus the source's extension, and not taken from the listing.
            string PreviewImage_fname = String.Format(@"{0:D4}", sourcePage);
            PreviewImage_fname = @"PreviewImage" + PreviewImage_fname;
            PreviewImage_fname = PreviewImage_fname + extension;

            destinationFilePath = Path.Combine(PreFilePath, PreviewImage_fname);
            try
            {
                System.IO.File.Move(tmpFilePath, destinationFilePath);
            }
            catch (Exception ex)
            {
                String sErrMsg = String.Format(
                    @"!!!!!error!!!!!" + "\r\n" +
                    @"PreviewImage File of RenameBack Exception!!" + "\r\n" +
                    "\t{0}" + "\r\n",
                    ex.Message);
                int errBak = m_workerlogFile.OutputLog(sErrMsg);
                if (errBak != 0)
                {
                    return errBak;
                }
                return 100;
            }

            resFunc = 0;
            return resFunc;
        }

        /// <summary>
        /// Opens a free name at destinationPageNum by renaming preview files from outPageEnd - 1
        /// down to destinationPageNum each up one number, keeping their extensions.
        /// </summary>
        public unsafe int renameBackFile(int destinationPageNum, _JobParam* pJobParam)
        {
            int resFunc;
            string[] getNowFiles = null;
            string PreFilePath = getPreviewImageDir(pJobParam);
            resFunc = 0;
            getNowFiles = getPreviewFiles(PreFilePath);
            // Descending order keeps every target name free. Example: with outPageEnd 5 and
            // destination 2, list[3] becomes 0005, then list[2] 0004, then list[1] 0003, leaving
            // 0002 unused.
            for (int i = pJobParam->outPageEnd - 1; i >= destinationPageNum; i--)
            {
                string sourceFilePath = getNowFiles[i - 1];
                string recFileNameExtension = sourceFilePath;
                string destinationFileName_extension = Path.GetExtension(sourceFilePath);
                string destinationFileName = String.Format("{0:D4}", i + 1);
                string destinationFilePath = Path.Combine(PreFilePath, "PreviewImage" + destinationFileName);
                destinationFilePath = destinationFilePath + destinationFileName_extension;
                try
                {
                    System.IO.File.Move(recFileNameExtension, destinationFilePath);
                }
                catch (Exception ex)
                {
                    String sErrMsg = String.Format(
                        @"!!!!!error!!!!!" + "\r\n" +
                        @"PreviewImage File RenameBack Exception!!" + "\r\n" +
                        "\t{0}" + "\r\n",
                        ex.Message);
                    int errBak = m_workerlogFile.OutputLog(sErrMsg);
                    if (errBak != 0)
                    {
                        return errBak;
                    }
                    return 100;
                }
            }

            return resFunc;
        }

        /// <summary>
        /// Inserts a folder at destinationPageNum from P{source} in the same job. With job true the
        /// source folder is moved there; with job false its contents are copied there and the
        /// original stays. In both cases the result goes through a _tmp folder named after the
        /// source.
        /// </summary>
        public
            unsafe
            int renameBackDirectory_SameJob(
            int sourcePageNum,
            int destinationPageNum,
            _JobParam* pJobParam,
            [param:
                MarshalAs(UnmanagedType.U1)]
            bool job)
        {
            int resFunc;
            resFunc = 0;

            bool job_bool = true;
            string PreFilePath = SoftDssApp_Main.SoftDssApp_Main_NativeMethods.ToManagedString(&pJobParam->preImgList);
            string sourceFolderPath = String.Format(@"P{0:D4}", sourcePageNum);
            sourceFolderPath = Path.Combine(PreFilePath, sourceFolderPath);
            string destinationTempFolderPath = sourceFolderPath + "_tmp";
            string destinationFolderPath;

            // Move case: the source goes to the temp name, then P{source - 1} down to
            // P{destination} each move up one. Example: source 5, destination 2 moves P0004 to
            // P0005, P0003 to P0004, P0002 to P0003, and the temp folder finally becomes P0002.
            if (job == job_bool)
            {
                try
                {
                    System.IO.Directory.Move(sourceFolderPath, destinationTempFolderPath);
                }
                catch (Exception ex)
                {
                    String sErrMsg = String.Format(
                        @"!!!!!error!!!!!" + "\r\n" +
                        @"Folder of Same Move Job RenameBack Exception!!" + "\r\n" +
                        "\t{0}" + "\r\n",
                        ex.Message);
                    int errBak = m_workerlogFile.OutputLog(sErrMsg);
                    if (errBak != 0)
                    {
                        return errBak;
                    }
                    return SoftDSS_E_FOLDER;
                }

                for (int page = sourcePageNum - 1; page >= destinationPageNum; page -= 1)
                {
                    try
                    {
                        sourceFolderPath = String.Format(@"P{0:D4}", page);
                        string sourceFolderPathAbs = Path.Combine(PreFilePath, sourceFolderPath);
                        destinationFolderPath = String.Format(@"P{0:D4}", page + 1);
                        string destinationFolderPathAbs = Path.Combine(PreFilePath, destinationFolderPath);
                        System.IO.Directory.Move(sourceFolderPathAbs, destinationFolderPathAbs);
                    }
                    catch (Exception ex)
                    {
                        String sErrMsg = String.Format(
                            @"!!!!!error!!!!!" + "\r\n" +
                            @"Folder of Same Move Job RenameBack Exception!!" + "\r\n" +
                            "\t{0}" + "\r\n",
                            ex.Message);
                        int errBak = m_workerlogFile.OutputLog(sErrMsg);
                        if (errBak != 0)
                        {
                            return errBak;
                        }
                        return SoftDSS_E_FOLDER;
                    }
                }
            }
            else
            {
                // Copy case: singlePageCopy fills the temp folder with the source's files and
                // subfolders and leaves the source in place; its nonzero code is returned at once.
                resFunc = singlePageCopy(destinationTempFolderPath, sourceFolderPath);
                if (resFunc != 0)
                {
                    return resFunc;
                }

                // Every folder from outPageEnd down to the destination moves up one number,
                // highest first, so each target name is free when it is used.
                for (int page = pJobParam->outPageEnd; page >= destinationPageNum; page -= 1)
                {

                    try
                    {
                        destinationFolderPath = String.Format(@"P{0:D4}", page);
                        string destinationFolderPathAbs = Path.Combine(PreFilePath, destinationFolderPath);

                        sourceFolderPath = String.Format(@"P{0:D4}", page + 1);
                        string sourceFolderPathAbs = Path.Combine(PreFilePath, sourceFolderPath);

                        System.IO.Directory.Move(destinationFolderPathAbs, sourceFolderPathAbs);
                    }
                    catch (Exception ex)
                    {
                        String sErrMsg = String.Format(
                            @"!!!!!error!!!!!" + "\r\n" +
                            @"Folder of Same Copy Job RenameBack Exception!!" + "\r\n" +
                            "\t{0}" + "\r\n",
                            ex.Message);
                        int errBak = m_workerlogFile.OutputLog(sErrMsg);
                        if (errBak != 0)
                        {
                            return errBak;
                        }
                        return SoftDSS_E_FOLDER;
                    }
                }


            }

            // Last step for both cases: the temp folder takes the destination number emptied by
            // the shift.
            destinationFolderPath = String.Format(@"P{0:D4}", destinationPageNum);
            destinationFolderPath = Path.Combine(PreFilePath, destinationFolderPath);

            try
            {
                System.IO.Directory.Move(destinationTempFolderPath, destinationFolderPath);
            }
            catch (Exception ex)
            {
                String sErrMsg = String.Format(
                    @"!!!!!error!!!!!" + "\r\n" +
                    @"Folder of Same Job RenameBack Exception!!" + "\r\n" +
                    "\t{0}" + "\r\n",
                    ex.Message);
                int errBak = m_workerlogFile.OutputLog(sErrMsg);
                if (errBak != 0)
                {
                    return errBak;
                }
                return SoftDSS_E_FOLDER;
            }

            return resFunc;
        }

        /// <summary>
        /// File version of renameBackDirectory_SameJob. With job true the source file moves to an
        /// earlier page; with job false a copy is inserted there. Each goes through a "_tmp" copy
        /// of the source name, and failures return the log's code or 100.
        /// </summary>
        public
            unsafe
            int renameBackFile_SameJob(
            int sourcePageNum,
            int destinationPageNum,
            _JobParam* pJobParam,
            [param:
                MarshalAs(UnmanagedType.U1)]
            bool job)
        {
            int resFunc;
            string[] getNowFiles = null;
            string PreFilePath = null;
            string sourceFilePath = null;
            resFunc = 0;

            bool job_bool = true;

            PreFilePath = getPreviewImageDir(pJobParam);
            // The listing is taken before any rename, and the loops below index into these
            // original names.
            getNowFiles = getPreviewFiles(PreFilePath);

            sourceFilePath =
                getNowFiles[sourcePageNum - 1];

            string sourceFilePath_src = sourceFilePath;

            string extension
                = Path.GetExtension(
                    getNowFiles[sourcePageNum - 1]);

            sourceFilePath =
                Path.GetFileNameWithoutExtension(
                    sourceFilePath) + "_tmp";

            sourceFilePath = Path.Combine(PreFilePath, sourceFilePath);
            sourceFilePath = sourceFilePath + extension;
            string tmpFilePath = sourceFilePath;

            string destinationFilePath = getNowFiles[sourcePageNum - 1];
            // Move case: the source becomes the temp file, then each file from source - 1 down to
            // destination takes the original name of the page after it.
            if (job == job_bool)
            {
                try
                {
                    System.IO.File.Move(sourceFilePath_src, sourceFilePath);
                }
                catch (Exception ex)
                {
                    String sErrMsg = String.Format(
                        @"!!!!!error!!!!!" + "\r\n" +
                        @"PreviewImage tmp File of Same Job RenameBack Exception!!" + "\r\n" +
                        "\t{0}" + "\r\n",
                        ex.Message);
                    int errBak = m_workerlogFile.OutputLog(sErrMsg);
                    if (errBak != 0)
                    {
                        return errBak;
                    }
                    return 100;
                }

                for (int page = sourcePageNum - 1; page >= destinationPageNum; page -= 1)
                {
                    try
                    {
                        sourceFilePath = getNowFiles[page - 1];
                        destinationFilePath = getNowFiles[page];
                        System.IO.File.Move(sourceFilePath, destinationFilePath);
                    }
                    catch (Exception ex)
                    {
                        String sErrMsg = String.Format(
                            @"!!!!!error!!!!!" + "\r\n" +
                            @"PreviewImage File of Same Move Job RenameBack Exception!!" + "\r\n" +
                            "\t{0}" + "\r\n",
                            ex.Message);
                        int errBak = m_workerlogFile.OutputLog(sErrMsg);
                        if (errBak != 0)
                        {
                            return errBak;
                        }
                        return 100;
                    }
                }
            }
            else
            {
                // Copy case: the source is copied to the temp name and stays where it is; any copy
                // failure returns 100 whatever code singleFileCopy gave.
                resFunc = singleFileCopy(sourceFilePath, sourceFilePath_src);
                if (resFunc != 0)
                {
                    return 100;
                }

                for (int page = pJobParam->outPageEnd - 1; page >= destinationPageNum; page -= 1)
                {
                    try
                    {
                        sourceFilePath = getNowFiles[page - 1];
                        // The last file has no existing name one number higher, so its new name is
                        // built as PreviewImage plus page + 1 plus the source's extension; the
                        // others reuse the listed name of the next page.
                        if (page == pJobParam->outPageEnd - 1)
                        {
                            String destinationFileName_last = String.Format(@"{0:D4}", page + 1);
                            destinationFileName_last =
                                @"PreviewImage" + destinationFileName_last;
                            destinationFileName_last =
                                destinationFileName_last + extension;
                            destinationFilePath =
                                Path.Combine(PreFilePath, destinationFileName_last);
                        }
                        else
                        {
                            destinationFilePath =
                                getNowFiles[page];
                        }
                        System.IO.File.Move(sourceFilePath, destinationFilePath);
                    }
                    catch (Exception ex)
                    {
                        String sErrMsg = String.Format(
                            @"!!!!!error!!!!!" + "\r\n" +
                            @"PreviewImage tmp File of Same Copy Job RenameBack Exception!!" + "\r\n" +
                            "\t{0}" + "\r\n",
                            ex.Message);
                        int errBak = m_workerlogFile.OutputLog(sErrMsg);
                        if (errBak != 0)
                        {
                            return errBak;
                        }
                        return 100;
                    }
                }
            }

            // The temp file ends up at PreviewImage plus the four-digit destination plus the
            // source's extension, the name the shift just emptied.
            string destinationFile_first
                = String.Format(@"{0:D4}", destinationPageNum);
            destinationFile_first = @"PreviewImage" + destinationFile_first;
            destinationFile_first = destinationFile_first + extension;
            destinationFilePath
                = Path.Combine(PreFilePath, destinationFile_first);
            try
            {
                System.IO.File.Move(tmpFilePath, destinationFilePath);
            }
            catch (Exception ex)
            {
                String sErrMsg = String.Format(
                    @"!!!!!error!!!!!" + "\r\n" +
                    @"PreviewImage File of RenameBack Exception!!" + "\r\n" +
                    "\t{0}" + "\r\n",
                    ex.Message);
                int errBak = m_workerlogFile.OutputLog(sErrMsg);
                if (errBak != 0)
                {
                    return errBak;
                }
                return 100;
            }

            return resFunc;
        }

        /// <summary>
        /// Deletes a folder with all its contents, then checks that it is really gone. Returns 0 on
        /// success, SoftDSS_E_FOLDER or the log's code on failure.
        /// </summary>
        public int singlePageDirRemove(string remDirPath)
        {
            int resFunc;
            resFunc = 0;
            string sErrMsg = null;

            try
            {
                System.IO.Directory.Delete(remDirPath, true);
            }
            catch (Exception ex)
            {
                sErrMsg = String.Format(
                        @"!!!!!error!!!!!" + "\r\n" +
                        @"Single Page Directory Remove Exception!!" + "\r\n" +
                        "\t{0}" + "\r\n",
                        ex.Message);
                    int errBak = m_workerlogFile.OutputLog(sErrMsg);
                    if (errBak != 0)
                    {
                        return errBak;
                    }
                    else
                    {
                        return SoftDSS_E_FOLDER;
                    }
            }
            // A folder that still exists after Delete returned counts as a failure as well.
            if (System.IO.Directory.Exists(remDirPath))
            {
                sErrMsg = String.Format(@"Folder is Exists. Folder Remove Failed!!");
                int errBak = m_workerlogFile.OutputLog(sErrMsg);
                if (errBak == 0)
                {
                    return SoftDSS_E_FOLDER;
                }
                else {
                    return errBak;
                }
            }

            return resFunc;
        }

        // 指定ファイルの削除処理
        public int singlePageFileRemove(string remFilePath)
        {
            System.IO.File.Delete(remFilePath);

            int resFunc = 0;
            string sErrMsg = null;

            if (System.IO.File.Exists(remFilePath))
            {
                sErrMsg = String.Format(@"File is Exists. File Remove Failed!!");
                int errBak = m_workerlogFile.OutputLog(sErrMsg);
                if (errBak == 0)
                {
                    return SoftDSS_E_FOLDER;
                }
                else
                {
                    return errBak;
                }
            }

            return resFunc;
        }

        /// <summary>
        /// Copies a folder tree, creating the destination when needed and overwriting files of the
        /// same name. A failed file copy at this level returns the log's code or SoftDSS_E_FOLDER;
        /// the codes of the recursive calls for subfolders are not checked.
        /// </summary>
        public int singlePageCopy(string destinationCopyPageDirPath, string sourceCopyPageDirPath)
        {
            int resFunc = 0;
            string[] findJobs = null;

            // フォルダが無ければ作る
            if (!System.IO.Directory.Exists(destinationCopyPageDirPath))
            {
                System.IO.Directory.CreateDirectory(destinationCopyPageDirPath);
            }

            // 対象のファイル群を取得し、ディレクトリに保存する
            string[] logTempDirList =
                Directory.GetFiles(sourceCopyPageDirPath);
            for (int i = 0; i < logTempDirList.Length; i++)
            {
                string destinationFilePath =
                    Path.Combine(
                    destinationCopyPageDirPath,
                    Path.GetFileName(logTempDirList[i])
                    );
                // ファイルをコピー
                try
                {
                    System.IO.File.Copy(logTempDirList[i], destinationFilePath, true);
                }
                catch (Exception ex)
                {
                    String sErrMsg = String.Format(
                        @"!!!!!error!!!!!" + "\r\n" +
                        @"Single Page Copy Exception!!" + "\r\n" +
                        "\t{0}" + "\r\n",
                        ex.Message);
                    int errBak = m_workerlogFile.OutputLog(sErrMsg);
                    if (errBak != 0)
                    {
                        return errBak;
                    }
                    return SoftDSS_E_FOLDER;
                }
            }

            findJobs =
               Directory.GetDirectories(sourceCopyPageDirPath);
            for (int i = 0; i < findJobs.Length; i++)
            {
                string folderName =
                    Path.GetFileName(findJobs[i]);
                string destinationNowDirPath =
                    Path.Combine(
                    destinationCopyPageDirPath,
                    folderName
                    );
                singlePageCopy(destinationNowDirPath, findJobs[i]);
            }

            return resFunc;
        }

        /// <summary>
        /// Argument order is destination first, source second, the reverse of File.Copy; an
        /// existing destination is overwritten. Returns the log's code or SoftDSS_E_FOLDER on
        /// failure.
        /// </summary>
        public int singleFileCopy(string destinationCopyFileDirPath, string sourceCopyFilePath)
        {
            int resFunc = 0;

            // ファイルをコピー
            try
            {
                System.IO.File.Copy(sourceCopyFilePath, destinationCopyFileDirPath, true);
            }
            catch (Exception ex)
            {
                String sErrMsg = String.Format(
                        @"!!!!!error!!!!!" + "\r\n" +
                        @"Single File Copy Exception!!" + "\r\n" +
                        "\t{0}" + "\r\n",
                        ex.Message);
                int errBak = m_workerlogFile.OutputLog(sErrMsg);
                if (errBak != 0)
                {
                    return errBak;
                }
                return SoftDSS_E_FOLDER;
            }


            return resFunc;
        }

        /// <summary>
        /// Creates a uniquely named subfolder of tempFolder and returns its path. The name is the
        /// current time as 12 digits, month down to hundredths of a second, and the native lock
        /// makes the check and the creation one step for concurrent callers.
        /// </summary>
        public unsafe string CreateTempDir(string tempFolder)
        {
            string tempDir;
            bool chg = true;

            // 仮のテンポラリディレクトリを作る際に、重ならないようにするためだけ
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(this.m_pcsCreateTempDir);
            try
            {
                // 仮のテンポラリディレクトリ
                tempDir =
                Path.Combine(
                    tempFolder,
                    System.DateTime.Now.ToString("MMddHHmmssff"));
                DateTime dt;
                // A clash means another folder was made within the same hundredth of a second; the
                // loop reads the clock again until the name is free, usually within one hundredth.
                if (Directory.Exists(tempDir) == chg)
                {
                    do
                    {
                        dt = System.DateTime.Now;
                        tempDir =
                        Path.Combine(
                            tempFolder,
                            dt.ToString("MMddHHmmssff"));
                    } while (Directory.Exists(tempDir) == chg);
                }

                Directory.CreateDirectory(tempDir);
            }
            finally
            {
                // Leaving in finally releases the lock even when CreateDirectory throws.
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(this.m_pcsCreateTempDir);
            }

            return tempDir;
        }

        private unsafe
            int Main(string outFilename, string outResFilename,
            string inFilename, string tempDir, ref SoftDssApp_InfoCtrl param,
            _JobParam* pJobParam)
        {
            // Forwards to the overload that also takes a process count, passing the current
            // m_useManyProcess.
            return Main(outFilename, outResFilename,
                        inFilename, tempDir, ref param,
                        pJobParam, m_useManyProcess);
        }

        /// <summary>
        /// Calls the native engine once, or twice when usPrimeMode is nonzero and bit 0x04 or 0x02
        /// is clear in usOpeMode. The first, stub-only pass produces page orientation and width,
        /// and the second, full pass uses them with those bits added.
        /// </summary>
        private unsafe
            int Main_Ext(char* cstrOutFilename, char* cstrOutBinFilename,
            char* cstrInFilename, char* cstrInBase, char* cstrTemp,
            SoftDssApp_InfoCtrl* ptsParm)
        {
            int resFunc;
            var bckUsOpeMode = ptsParm->usOpeMode;
            var bckPrimeMode = ptsParm->usPrimeMode;

            byte usOPEMode = 0;
            // Collects the bits among 0x04 and 0x02 that are missing; for usOpeMode 0x01 with
            // prime mode on, usOPEMode becomes 0x06.
            if (bckPrimeMode != 0)
            {
                if ((~ptsParm->usOpeMode & 0x04) != 0)
                {
                    usOPEMode |= 0x04;
                }
                if ((~ptsParm->usOpeMode & 0x02) != 0)
                {
                    usOPEMode |= 0x02;
                }
            }

            // スタブの生成
            if (usOPEMode != 0)
            {
                // The stub pass runs with the complement in the low four bits: for usOPEMode 0x06
                // this is ~0x06 & 0x0f = 0x09, with prime mode off and stub-only on.
                ptsParm->usOpeMode = ((byte)(~usOPEMode & 0x0f));

                ptsParm->usStubOnly = 1;
                ptsParm->usPrimeMode = 0;
                DateTime prevstar = DateTime.Now;
                resFunc = SoftDssApp_Main.SoftDssApp_Main_NativeMethods.
                          SoftDssApp_Main(cstrOutFilename, cstrOutBinFilename,
                    cstrInFilename, cstrInBase, cstrTemp, ptsParm);
                // After a successful stub pass, the page orientation and width it produced are
                // copied into the source fields for each bit collected.
                if (resFunc == 0)
                {
                    if ((usOPEMode & 0x04) != 0)
                    {
                        ptsParm->usSrcPageOrient = ptsParm->usPageOrient;
                    }
                    if ((usOPEMode & 0x02) != 0)
                    {
                        ptsParm->usSrcPageWidth = ptsParm->usPageWidth;
                    }
                }

                TimeSpan prevSpanstar = DateTime.Now.Subtract(prevstar);
                string tmplogout = string.Format(
                    "called SoftDssApp_Main [{0} ms] : return [{1}]\r\n" +
                    "\t{2}\r\n", 
                    m_logFile.TimeSpanToString(prevSpanstar), resFunc,
                    SoftDssApp_InfoCtrlToString(ptsParm));

                // A nonzero return from the log write takes the place of the engine's result, and
                // any nonzero result ends the method before the full pass.
                int logErrL = m_workerlogFile.OutputLog(tmplogout);
                resFunc = logErrL == 0 ? resFunc : logErrL;

                if (0 != resFunc)
                {
                    return resFunc;
                }
            }

            // The full pass restores the caller's mode with the collected bits added (0x01 | 0x06
            // = 0x07 in the example) and restores the saved prime mode.
            ptsParm->usOpeMode = ((byte)(usOPEMode | bckUsOpeMode));
            ptsParm->usStubOnly = 0;
            ptsParm->usPrimeMode = bckPrimeMode;
            resFunc = SoftDssApp_Main.SoftDssApp_Main_NativeMethods.
                      SoftDssApp_Main(cstrOutFilename, cstrOutBinFilename,
                cstrInFilename, cstrInBase, cstrTemp, ptsParm);

            return resFunc;
        }

        /// <summary>
        /// Moves a file if it exists, first replacing its attributes with Normal so a read-only
        /// file can move. A failure is logged; only if logging also fails does it throw
        /// ApplicationException with the log's code as its message, which InHandlerMoveInputFile
        /// turns back into a number.
        /// </summary>
        private void moveFile(string delFilePath, string moveDestPath)
        {
            bool tr = true;
            if (File.Exists(delFilePath) == tr)
            {
                FileInfo fi = new FileInfo(delFilePath);
                if ((fi.Attributes & FileAttributes.ReadOnly) != 0)
                {
                    fi.Attributes = FileAttributes.Normal;
                }

                try
                {
                    fi.MoveTo(moveDestPath);
                }
                catch (System.IO.IOException ex)
                {
                    var exception =
                        m_workerlogFile.OutputLog(
                        "Worker : Move File["
                        + delFilePath + "]-[" + moveDestPath + "]\r\n\t"
                        + ex.Message
                        + "\r\n");
                    if (exception != 0)
                    {
                        throw new System.ApplicationException(Convert.ToString(exception));
                    }
                }
                catch (Exception ex)
                {
                    var exception =
                        m_workerlogFile.OutputLog(
                        "Worker : Move File["
                        + delFilePath + "]-[" + moveDestPath + "]\r\n\t"
                        + ex.Message
                        + "\r\n");

                    if (exception != 0)
                    {
                        throw new System.ApplicationException(Convert.ToString(exception));
                    }
                }
            }
        }
        /// <summary>
        /// Deletes a file if it exists after replacing its attributes with Normal; failures are
        /// only logged and never thrown.
        /// </summary>
        private void deleteFile(string delFilePath)
        {
            bool tr = true;
            if (File.Exists(delFilePath) == tr)
            {
                FileInfo fi = new FileInfo(delFilePath);
                if ((fi.Attributes & FileAttributes.ReadOnly) != 0)
                {
                    fi.Attributes = FileAttributes.Normal;
                }
                try
                {
                    fi.Delete();
                }
                catch (System.IO.IOException ex)
                {
                    m_workerlogFile.OutputLog(
                        "Worker : Delete File["
                        + delFilePath + "]\r\n\t"
                        + ex.Message
                        + "\r\n");
                }
                catch (Exception ex)
                {
                    m_workerlogFile.OutputLog(
                        "Worker : Delete File["
                        + delFilePath + "]\r\n\t"
                        + ex.Message
                        + "\r\n");
                }
            }
        }

        // フォルダを再帰的に削除する
        private int deleteFileSystemEntries(string path)
        {
            bool chk = true;
            int ret = 14;
            int retryCount = 0;

            do
            {
                if (Directory.Exists(path) == chk)
                {
                    deleteRecursive(path);
                }
                else if (File.Exists(path) == chk)
                {
                    deleteFile(path);
                }
                else
                {
                    // The loop ends early as soon as nothing exists at the path, so a first-try
                    // success leaves retryCount at 1.
                    break;
                }
                retryCount++;
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.Sleep(20);
            } while (retryCount <= 50);

            if (!Directory.Exists(path))
            {
                ret = File.Exists(path) ?
                    ret :
                    0;
            }
            // Logs whenever anything was found to delete, including a success on the first try.
            if (retryCount != 0)
            {
                m_workerlogFile.OutputLog("Worker : Delete["
                    + path + "] retry[" + retryCount.ToString() + "]\n"
                    );
            }

            return ret;
        }

        /// <summary>
        /// Deletes files first, then subfolders depth-first, then the now-empty folder itself,
        /// replacing read-only attributes along the way. Failures are logged without stopping the
        /// walk, so parts of the tree can remain.
        /// </summary>
        public void deleteRecursive(string path)
        {
            bool chk = true;
            if (Directory.Exists(path) == chk)
            {
                // フォルダ以下のすべてのファイル、フォルダの属性を削除
                string[] entries = Directory.GetFiles(path);
                for (int i = 0; i < entries.Length; i++)
                {
                    string s = entries[i];
                    deleteFile(s);
                }
                string[] directories = Directory.GetDirectories(path);
                for (int i = 0; i < directories.Length; i++)
                {
                    string s = directories[i];
                    deleteRecursive(s);
                }

                // 自分自身のフォルダの属性を削除
                DirectoryInfo di = new DirectoryInfo(path);
                if ((di.Attributes & FileAttributes.ReadOnly) != 0)
                {
                    di.Attributes = FileAttributes.Normal;
                }
                try
                {
                    Directory.Delete(path);
                }
                catch (Exception ex)
                {
                    m_workerlogFile.OutputLog(
                        "Worker : Delete Folder["
                        + path + "]\r\n\t"
                        + ex.Message
                        + "\r\n");
                }
            }
        }

        /// <summary>
        /// Copies each file in temp whose name without extension is exactly "PreviewImage" into the
        /// job's preview directory as PreviewImage plus the four-digit page, overwriting. Page 7
        /// with a .png gives PreviewImage0007.png. It returns 0 and lets IO exceptions reach the
        /// caller.
        /// </summary>
        private unsafe int createPreviewFile(
            _JobParam* pJobParam, string temp, int NowPage)
        {
            int resFunc = 0;

            string destinationFilePath = getPreviewImageDir(pJobParam);
            string[] fileList;
            if (!System.IO.Directory.Exists(destinationFilePath))
            {
                System.IO.Directory.CreateDirectory(destinationFilePath);
            }

            fileList = Directory.GetFiles(temp);
            for (int i = 0; i < fileList.Length; i++)
            {
                string fileName
                    = Path.GetFileNameWithoutExtension(fileList[i]);
                string extension = Path.GetExtension(fileList[i]);
                if (fileName == "PreviewImage")
                {
                    string fileNum = String.Format(@"{0:D4}", NowPage);
                    string saveFileName = String.Concat(fileName, fileNum);
                    saveFileName = saveFileName + extension;
                    string saveFilePath
                        = Path.Combine(destinationFilePath, saveFileName);
                    System.IO.File.Copy(fileList[i], saveFilePath, true);
                }
            }

            return resFunc;
        }

        /// <summary>
        /// Deletes the preview file at list position targetPageNum - 1. Unless that was page
        /// outPageEnd + 1, it then renames the later files down one number starting at
        /// targetPageNum + 1.
        /// </summary>
        private unsafe int removePreviewFile(_JobParam* pJobParam, int targetPageNum)
        {
            int resFunc;
            string PreFilePath =  getPreviewImageDir(pJobParam);
            string[] getNowFiles =
                getPreviewFiles(PreFilePath);

            resFunc = singlePageFileRemove(getNowFiles[targetPageNum - 1]);
            if (0 != resFunc)
            {
                return 0;
            }
            if (targetPageNum != pJobParam->outPageEnd + 1)
            {
                resFunc = renamePrevFile(targetPageNum + 1, pJobParam);
                if (0 != resFunc)
                {
                    return resFunc;
                }
            }

            return resFunc;
        }

        /// <summary>
        /// Moves a preview image to another job. First a name is freed at destinationPageNum there,
        /// then the source file is copied into it and deleted, and the source job's later pages are
        /// renumbered down.
        /// </summary>
        private unsafe int movePreviewFile(
                _JobParam* pSourceJobParam, _JobParam* pDestinationJobParam,
                int sourcePageNum, int destinationPageNum)
        {
            int resFunc = 0;
            string destinationFilePath = "";
            string PreFilePath = "";
            string[] getNowFiles = null;
            string[] getNowFilesDes = null;

            PreFilePath = getPreviewImageDir(pSourceJobParam);
            string destPreFilePath = getPreviewImageDir(pDestinationJobParam);

            // 移動先をずらす
            resFunc = renameBackFile(destinationPageNum, pDestinationJobParam);
            if (0 != resFunc)
            {
                return resFunc;
            }
            // Both directories are listed only after renameBackFile, so the listings show the
            // names after the shift.
            getNowFiles = getPreviewFiles(PreFilePath);
            getNowFilesDes = getPreviewFiles(destPreFilePath);

            // 移動先のフォルダにファイルを移動
            string extension = Path.GetExtension(getNowFiles[sourcePageNum - 1]);
            string destinationFileName = String.Format("{0:D4}", destinationPageNum);
            destinationFilePath = "PreviewImage" + destinationFileName;
            destinationFilePath = Path.Combine(destPreFilePath, destinationFilePath);
            destinationFilePath = destinationFilePath + extension;
            // A failed copy returns 100 before the source is deleted, so the original is kept.
            if (0 !=
                singleFileCopy(
                    destinationFilePath,
                    getNowFiles[sourcePageNum - 1]
                    ))
            {
                return 100;
            }

            resFunc = singlePageFileRemove(getNowFiles[sourcePageNum - 1]);

            if (sourcePageNum != pSourceJobParam->outPageEnd + 1)
            {
                resFunc = renamePrevFile(sourcePageNum + 1, pSourceJobParam);
                if (0 != resFunc)
                {
                    return resFunc;
                }
            }

            return resFunc;
        }

        /// <summary>
        /// Sends a forward move (source before destination) to renamePrevFile_SameJob and a
        /// backward or same-page move to renameBackFile_SameJob in move mode.
        /// </summary>
        private unsafe int movePreviewFile_sameJobId(
                            _JobParam* pJobParam,
                            int sourcePageNum, int destinationPageNum)
        {
            int resFunc = 0;
            getPreviewImageDir(pJobParam);

            if (sourcePageNum < destinationPageNum)
            {
                resFunc = renamePrevFile_SameJob(
                                        sourcePageNum, destinationPageNum, pJobParam);
            }
            else
            {
                resFunc = renameBackFile_SameJob(
                                        sourcePageNum, destinationPageNum,
                                        pJobParam, true);
            }

            return resFunc;
        }

        /// <summary>
        /// Copies a preview image into another job at destinationPageNum after freeing that name
        /// with renameBackFile, and leaves the source job untouched; returns singleFileCopy's code.
        /// </summary>
        private unsafe int copyPreviewFile(
                            _JobParam* pSourceJobParam, _JobParam* pDestinationJobParam,
                            int sourcePageNum, int destinationPageNum)
        {
            string PreFilePath = null;
            string destPreFilePath = null;
            string[] getNowFiles = null;
            string[] getNowFilesDes = null;
            string destinationFilePath = null;

            PreFilePath = getPreviewImageDir(pSourceJobParam);
            destPreFilePath = getPreviewImageDir(pDestinationJobParam);

            // 移動先をずらす
            if (0 != renameBackFile(destinationPageNum, pDestinationJobParam))
            {
                return 0;
            }

            getNowFiles = getPreviewFiles(PreFilePath);
            getNowFilesDes = getPreviewFiles(destPreFilePath);

            // 移動先のフォルダにファイルをコピー
            string sourceFile_extension =
                Path.GetExtension(getNowFiles[sourcePageNum - 1]);
            string destinationFile_first
                = String.Format(@"{0:D4}", destinationPageNum);
            destinationFile_first = @"PreviewImage" + destinationFile_first;
            destinationFilePath
                = Path.Combine(destPreFilePath, destinationFile_first);
            destinationFilePath
                = destinationFilePath + sourceFile_extension;
            return singleFileCopy(
                        destinationFilePath,
                        getNowFiles[sourcePageNum - 1]);
        }

        private unsafe int copyPreviewFile_sameJobId(_JobParam* pJobParam,
                        int sourcePageNum, int destinationPageNum)
        {
            int resFunc = 0;

            string PreFilePath = getPreviewImageDir(pJobParam);
            // Forward copy: renameBackFile renames only pages from the destination upward, so the
            // source file, being earlier, keeps its listed name and index.
            if (sourcePageNum < destinationPageNum)
            {
                // 移動先が後ろなら、移動先をずらしてから、コピー
                if (0 != renameBackFile(destinationPageNum, pJobParam))
                {
                    return 0;
                }

                string[] getNowFiles =
                    getPreviewFiles(PreFilePath);
                string extension =
                    Path.GetExtension(getNowFiles[sourcePageNum - 1]);
                string destinationFile_first
                    = String.Format(@"{0:D4}", destinationPageNum);
                destinationFile_first = @"PreviewImage" + destinationFile_first;
                string destinationFilePath
                    = Path.Combine(PreFilePath, destinationFile_first);
                destinationFilePath = destinationFilePath + extension;
                resFunc = singleFileCopy(destinationFilePath,
                                         getNowFiles[sourcePageNum - 1]);
                if (0 == resFunc)
                {
                    return resFunc;
                }
                else
                {
                    return resFunc;
                }
            }

            // Backward copy is done by renameBackFile_SameJob in copy mode; any nonzero result
            // becomes 100.
            resFunc = renameBackFile_SameJob(
                sourcePageNum, destinationPageNum,
                pJobParam, false);
            if (0 != resFunc)
            {
                return 100;
            }

            return resFunc;
        }

        /// <summary>
        /// A set cancel flag (value 1) goes to the cancel handler first. Otherwise the error
        /// handler runs when err is nonzero or the job produced output data; with neither, nothing
        /// happens.
        /// </summary>
        private unsafe void requestWorkerErrorCancel(_JobParam* pJobParam, JOBSTATUS nowJobStatus,
                                                JOBSTATUS nextJobStatus, int err)
        {
            if (pJobParam->fIsCancel == 1)
            {
                requestWorkerCancel(pJobParam, nowJobStatus, nextJobStatus, err);
            }
            else if (0 != err || 0 != pJobParam->outputdatalen)
            {
                requestWorkerError(pJobParam, nowJobStatus, nextJobStatus, err);
            }
        }

        // リスタート
        private void runWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bool tr = true;
            if (e.Error != null)
            {
                // バックグラウンド処理中に異常発生
                // 処理を継続するか抜けるかは、フラグで管理
                if (m_fWorkerAlive == tr)
                {
                    // まだ終了しないなら、再度処理を実行
                    m_workerlogFile.OutputLog(
                    "WorkerThread : Exception[ "
                        + e.Error.Message + "]"
                        + "\r\n\t--> WorkerThread Reboot");
                    m_requestWorker.RunWorkerAsync(this);
                }
            }
            else if (e.Cancelled == tr)
            {
                // ここを抜けるときは、キャンセル処理と完了時
                m_workerlogFile.OutputLog("WorkerThread : Cancel. --> Cancel Event Set.");
                m_exitEvent.Set();
            }
        }
        /// <summary>
        /// Creates the sub-process lock, a config and two events per worker, and starts proccont
        /// BackgroundWorkers, each given its index as argument. It blocks until proccont workers
        /// are in m_subProcReady and then records proccont as the process count.
        /// </summary>
        private unsafe void initializeSubProcWorker(int proccont)
        {
            int i;
            {
                var pcssubProcTmp
                    = SoftDssApp_Main.SoftDssApp_Main_NativeMethods.@new(
                            (uint)Marshal.SizeOf(typeof(_RTL_CRITICAL_SECTION)));
                m_pcssubProc = (_RTL_CRITICAL_SECTION*)pcssubProcTmp;
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.
                    InitializeCriticalSection((_RTL_CRITICAL_SECTION*)pcssubProcTmp);
            }
            m_subProcWorker = new BackgroundWorker[proccont];
            m_DssConfig = new DssConfig[proccont];

            m_subProcEvent = new ManualResetEvent[proccont];
            m_subProcExitEvent = new ManualResetEvent[proccont];

            m_subProcReady = new List<short>();
            m_subProcEnd = new List<short>();

            m_subProcReadyEvent = new ManualResetEvent(false);

            for (i = 0; i < m_subProcWorker.Length; i++)
            {
                m_DssConfig[i] = new DssConfig();

                m_subProcEvent[i] = new ManualResetEvent(false);
                m_subProcExitEvent[i] = new ManualResetEvent(false);

                BackgroundWorker subProc = new BackgroundWorker();
                subProc.WorkerSupportsCancellation = true;
                subProc.DoWork += new DoWorkEventHandler(subProcWorker);
                subProc.RunWorkerCompleted +=
                    new RunWorkerCompletedEventHandler(runsubProcWorkerCompleted);
                subProc.RunWorkerAsync(i);
            }

            // The ready event is reset after each wake and the count checked again, so several
            // workers signalling together are still counted correctly.
            if (m_subProcReady.Count != proccont)
            {
                do
                {
                    m_subProcReadyEvent.WaitOne();
                    m_subProcReadyEvent.Reset();
                } while (m_subProcReady.Count != proccont);
            }

            m_useManyProcess = (UInt32)proccont;
        }

        private void runsubProcWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            return;
        }

        /// <summary>
        /// Copies the job's temp directory into the backup folder under the temp directory's own
        /// last path segment, only when TempRemove is false and a backup folder is set and exists.
        /// </summary>
        private unsafe void CopyTempFolder(_JobParam* pJobParam)
        {
            if (!m_fTempRemove && m_strTempFolderBackupPath.Length != 0)
            {
                if (Directory.Exists(m_strTempFolderBackupPath))
                {
                string srcDir
                    = SoftDssApp_Main.SoftDssApp_Main_NativeMethods.ToManagedString(&pJobParam->tempDir);
                string baseDir = Path.GetFileName(srcDir);
                    CopyDirectory(srcDir,
                                Path.Combine(
                                    m_strTempFolderBackupPath,
                                    baseDir),
                                true);
                }
            }
        }

        /// <summary>
        /// Keeps the input file in the job's output as P{iStaFolderNum}/orgImage plus the input's
        /// extension. Mode 1 copies, mode 2 moves, any other mode does nothing; it returns 0 or an
        /// error code.
        /// </summary>
        private
            int InHandlerMoveInputFile(string outDir, string inFilename, int iStaFolderNum)
        {
            int resFunc = 0;
            bool tr = true;

            try
            {
                if (m_nInputFileMode != 0)
                {
                    string inBackExt = "orgImage" + Path.GetExtension(inFilename);
                    string inBackPath = Path.Combine(
                        String.Format(@"P{0:D4}", iStaFolderNum),
                        inBackExt);
                    inBackPath = Path.Combine(outDir, inBackPath);
                    switch (m_nInputFileMode)
                    {
                        case 1:
                            {
                                // File.Copy without overwrite throws IOException when the target
                                // exists, which becomes code 5 below.
                                File.Copy(inFilename, inBackPath);
                                break;
                            }
                        case 2:
                            int call_count = 0;
                            // The move is repeated up to 51 times, 20 ms apart, while the input
                            // file still exists, for a file still held open by another process.
                            while (call_count <= 50 && File.Exists(inFilename) == tr)
                            {
                                moveFile(inFilename, inBackPath);
                                call_count++;
                                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.Sleep(20);
                            }
                            break;
                    }
                }
            }
            catch (Win32Exception ex)
            {
                String sErrMsg = String.Format(
                                    @"!!!!!error!!!!!" + "\r\n" +
                                    @"Inside API Exception!!" + "\r\n" +
                                    "\t[SoftDssApp_MainInHandler]" + "\r\n" +
                                    "\t{0}" + "\r\n",
                                    ex.Message);
                int errBak = m_workerlogFile.OutputLog(sErrMsg);
                // Win32 failures return their native error code, IO failures return 5, and either
                // code is replaced by the log's code when logging fails.
                resFunc = ex.NativeErrorCode;
                resFunc = errBak == 0 ? resFunc : errBak;
            }
            catch (System.IO.IOException ex)
            {
                String sErrMsg = 
                    "!!!!!error!!!!!" + "\r\n" +
                    @"Inside IO Exception!!" + "\r\n" +
                    "\t" + ex.Message + "\r\n";
                int errBak = m_workerlogFile.OutputLog(sErrMsg);

                resFunc = 5;
                resFunc = errBak == 0 ? resFunc : errBak;
            }
            catch (ApplicationException ex)
            {
                // moveFile's ApplicationException carries a log error code as text, which is
                // turned back into the return value here.
                resFunc = Convert.ToInt32(ex.Message);
            }
            return resFunc;
        } 

        #region IDisposable メンバ

        // dispose サポート
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([param: MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            if (!disposing)
            {
                this.ReleaseNativeResources();
            }
        }
        /// <summary>
        /// Calls Dispose(true) and then tells the garbage collector not to finalize this instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

    }
}
