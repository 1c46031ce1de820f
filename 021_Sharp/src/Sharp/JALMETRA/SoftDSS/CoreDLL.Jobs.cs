/*
 * Runs conversion jobs on one request worker. jobExecute claims one of RequestQueueSlots slots in
 * m_requestQueue for a native _JobParam block and queues Start and Page requests. jobAdd, jobFin
 * and jobCancel queue further Page, Fin and Cancel requests on m_requestItems, which the worker
 * drains in FIFO order, one request at a time under m_pcsJob. Page requests run the engine through
 * Main, in process or on a sub-process worker, and Fin writes the output with SoftDssApp_OutGen.
 * Completed and cancelled jobs end in reportProgress and releaseJob, which frees the slot, the
 * reserved disk space and the block, while timers watch pending cancels and finalizes and send 50%
 * ticks while a page runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Sharp.JALMETRA.SoftDSS
{
    /// <summary>
    /// The job layer: open jobs sit in m_requestQueue, their requests (start, page, finish,
    /// cancel) are handled one at a time by the request worker, which calls the engine and
    /// reports progress through onJobProgress.
    /// </summary>
    internal partial class CoreDLL
    {
        // エラーコード
        private const int SoftDSS_E_INVALID_PARAMS = 2;
        private const int SoftDSS_E_INVALID_JOBID = 3;
        private const int SoftDSS_E_QUEUEFULL = 4;
        private const int SoftDSS_E_FOLDER = 20;

        // 要求キューの枠数（MaximumJobQueue の上限）
        private const int RequestQueueSlots = 100;

        /// <summary>
        /// Kinds processRequest dispatches; for one job they arrive in the order queued: Start and
        /// the first Page from jobExecute, more Page from jobAdd, then Fin or Cancel.
        /// </summary>
        private enum RequestKind
        {
            Start,
            Page,
            Fin,
            Cancel,
        }

        /// <summary>
        /// inputFile is set only for Page requests; the other kinds carry null.
        /// </summary>
        private class RequestItem
        {
            public RequestKind kind;
            public int jobId;
            public string inputFile;
        }

        /// <summary>
        /// FIFO of pending requests, guarded by m_pcsRequest; m_requestEvent is set each time an
        /// item is added.
        /// </summary>
        private Queue<RequestItem> m_requestItems;
        /// <summary>
        /// Held by the worker for the whole of each request, so other code taking it waits until
        /// the current request is done.
        /// </summary>
        private unsafe _RTL_CRITICAL_SECTION* m_pcsJob;
        /// <summary>
        /// Incremented before use, so the first job id is 1; m_pendingJob-&gt;head relies on 0
        /// never being a job id.
        /// </summary>
        private int m_nextJobId;
        /// <summary>
        /// One InfoCtrl per sub-process worker, the exchange area for the page handed to it;
        /// created on the first jobExecute when m_useManyProcess is above 0.
        /// </summary>
        private SoftDssApp_InfoCtrl[] m_subProcInfo;
        /// <summary>
        /// Round-robin counter for choosing a sub-process worker, taken modulo the number of
        /// configs.
        /// </summary>
        private int m_nextSubProc;
        /// <summary>
        /// Id of the job whose finalize is being timed, -1 when none.
        /// </summary>
        private volatile int m_idFinalize = -1;
        /// <summary>
        /// Start of the finalize wait, compared with m_nFinalizeTimeout in onFinalizeTimeout.
        /// </summary>
        private DateTime m_finalizeStart;

        private unsafe _RTL_CRITICAL_SECTION* newCriticalSection()
        {
            // Allocated with the native allocator, so the section sits outside the GC heap at a
            // fixed address; it must be initialized before the first Enter.
            _RTL_CRITICAL_SECTION* pcs = (_RTL_CRITICAL_SECTION*)SoftDssApp_Main.SoftDssApp_Main_NativeMethods.@new(
                (uint)Marshal.SizeOf(typeof(_RTL_CRITICAL_SECTION)));
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.InitializeCriticalSection(pcs);
            return pcs;
        }

        /// <summary>
        /// Creates the queue, its locks and events, and starts the request worker.
        /// </summary>
        private unsafe void initializeWorker()
        {
            // All locks exist before the worker starts, because the worker and the public entry
            // points take them straight away.
            m_pcsCreateTempDir = newCriticalSection();
            m_pcsRequestQueue = newCriticalSection();
            m_pcsRequest = newCriticalSection();
            m_pcsFreeSpace = newCriticalSection();
            m_pcsJob = newCriticalSection();
            m_pUseSpace = (_ULARGE_INTEGER*)SoftDssApp_Main.SoftDssApp_Main_NativeMethods.@new((uint)sizeof(_ULARGE_INTEGER));

            // A fixed array of 100 slots in which null means free; m_maxRequestQueue can set a
            // lower limit, but the array caps it at 100.
            m_requestQueue = new requestJob*[RequestQueueSlots];
            m_requestItems = new Queue<RequestItem>();
            // Manual reset: the worker resets it itself, under m_pcsRequest, only when it finds
            // the queue empty.
            m_requestEvent = new ManualResetEvent(false);
            m_exitEvent = new ManualResetEvent(false);

            // Set before RunWorkerAsync, since the worker loop ends at once while it is false.
            m_fWorkerAlive = true;
            m_requestWorker = new BackgroundWorker();
            m_requestWorker.WorkerSupportsCancellation = true;
            m_requestWorker.DoWork += new DoWorkEventHandler(requestWorker);
            m_requestWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(runWorkerCompleted);
            m_requestWorker.RunWorkerAsync(this);
        }

        // 処理中の要求キュー数
        public unsafe uint getAllRequestQueueSize()
        {
            uint count = 0;
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsRequestQueue);
            for (int i = 0; i < m_requestQueue.Length; i++)
            {
                // Counts occupied slots; a job whose Fin has started has already given up its slot
                // and is tracked by m_pendingJob instead, so it is not counted.
                if (m_requestQueue[i] != null)
                {
                    count++;
                }
            }
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsRequestQueue);
            return count;
        }

        /// <summary>
        /// The block of an open job, or null when the id is unknown or the job has ended.
        /// </summary>
        public unsafe _JobParam* findJobParam(int jobId)
        {
            _JobParam* result = null;
            // Windows critical sections are re-entrant for the owning thread, so callers already
            // holding m_pcsRequestQueue (getJobPath, jobCancel, onFinalizeTimeout) can call this;
            // the returned pointer stays valid only until releaseJob or ReleaseNativeResources
            // deletes the block.
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsRequestQueue);
            for (int i = 0; i < m_requestQueue.Length; i++)
            {
                if (m_requestQueue[i] != null && m_requestQueue[i]->jobId == jobId)
                {
                    result = m_requestQueue[i]->pJobParam;
                    break;
                }
            }
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsRequestQueue);
            return result;
        }

        /// <summary>
        /// The temp folder (output false) or output file (output true) of an open job, or null.
        /// </summary>
        public unsafe string getJobPath(int jobId, bool output)
        {
            string path = null;
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsRequestQueue);
            _JobParam* pJobParam = findJobParam(jobId);
            if (pJobParam != null)
            {
                // outputFile is the full path jobExecute stored; tempDir is the job's own folder
                // from CreateTempDir.
                path = SoftDssApp_Main.SoftDssApp_Main_NativeMethods.ToManagedString(output ? &pJobParam->outputFile : &pJobParam->tempDir);
            }
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsRequestQueue);
            return path;
        }

        /// <summary>
        /// Opens a job for inputFile: a temp folder of its own under tempFolder, a queue slot, and
        /// the start and first page requests. Returns SoftDSS_E_QUEUEFULL when MaxJobQueue jobs
        /// are open.
        /// </summary>
        public unsafe int jobExecute(string inputFile, string outputFile, string tempFolder,
            ref SoftDssApp_InfoCtrl info, string pdfCreator, string pdfProducer, ref int jobId)
        {
            _JobParam* pJobParam;
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsRequestQueue);
            try
            {
                // One pass finds the first free slot and counts used ones; e.g. with a limit of 3
                // and slots 0 and 2 used, used is 2 and slot is 1, so the job takes slot 1, while
                // a fourth job would get QUEUEFULL.
                int slot = -1;
                int used = 0;
                for (int i = 0; i < m_requestQueue.Length; i++)
                {
                    if (m_requestQueue[i] != null)
                    {
                        used++;
                    }
                    else if (slot < 0)
                    {
                        slot = i;
                    }
                }
                if (slot < 0 || used >= m_maxRequestQueue)
                {
                    // Returned before anything is created, so a full queue leaves no temp folder
                    // or block behind; the finally still leaves the lock.
                    return SoftDSS_E_QUEUEFULL;
                }

                // Created while the queue lock is held, so no other caller can take the chosen
                // slot in the meantime.
                string tempDir = CreateTempDir(tempFolder);
                // Pages is the preImgList folder: requestWorkerPage keeps each input page under it
                // and SoftDssApp_OutGen reads it at Fin.
                string preImgList = Path.Combine(tempDir, "Pages");
                Directory.CreateDirectory(preImgList);

                pJobParam = (_JobParam*)SoftDssApp_Main.SoftDssApp_Main_NativeMethods.@new((uint)sizeof(_JobParam));
                pJobParam->jobId = ++m_nextJobId;
                pJobParam->status = JOBSTATUS.Initialization;
                pJobParam->infoCtrl = info;
                // Twice the input size is reserved as the job's disk estimate, e.g. a 3 MB input
                // claims 6 MB, and a missing file claims 0; checkFreeSpace counts this reservation
                // and releaseJob returns it.
                pJobParam->requestSize.QuadPart = File.Exists(inputFile) ? (ulong)new FileInfo(inputFile).Length * 2 : 0;
                // Stored as a full path, so a later change of the current directory does not move
                // the output.
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.FromManagedString(&pJobParam->outputFile, Path.GetFullPath(outputFile));
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.FromManagedString(&pJobParam->tempFolder, tempFolder);
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.FromManagedString(&pJobParam->tempDir, tempDir);
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.FromManagedString(&pJobParam->preImgList, preImgList);
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.FromManagedString(&pJobParam->pdfCreator, pdfCreator);
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.FromManagedString(&pJobParam->pdfProducer, pdfProducer);

                requestJob* pRequest = (requestJob*)SoftDssApp_Main.SoftDssApp_Main_NativeMethods.@new((uint)sizeof(requestJob));
                pRequest->jobId = pJobParam->jobId;
                pRequest->pJobParam = pJobParam;
                // Filling the slot makes the job visible to findJobParam and isOpenJob.
                m_requestQueue[slot] = pRequest;

                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsFreeSpace);
                m_pUseSpace->QuadPart += pJobParam->requestSize.QuadPart;
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsFreeSpace);

                jobId = pJobParam->jobId;
            }
            finally
            {
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsRequestQueue);
            }

            // Sub-process workers start on the first job, outside the queue lock; m_subProcInfo is
            // created before them because they read and write it.
            if (m_useManyProcess > 0 && !m_subProcWorkerInitialized)
            {
                m_subProcInfo = new SoftDssApp_InfoCtrl[m_useManyProcess];
                initializeSubProcWorker((int)m_useManyProcess);
                m_subProcWorkerInitialized = true;
            }

            // Start is queued before the first Page, so Initialization is reported before any page
            // progress.
            enqueueRequest(RequestKind.Start, jobId, null);
            enqueueRequest(RequestKind.Page, jobId, inputFile);
            return 0;
        }

        public unsafe int jobAdd(int jobId, string inputFile)
        {
            // Pages can be added only while the job is open, which ends with jobFin or jobCancel.
            if (!isOpenJob(jobId))
            {
                return SoftDSS_E_INVALID_JOBID;
            }
            enqueueRequest(RequestKind.Page, jobId, inputFile);
            return 0;
        }

        public unsafe int jobFin(int jobId)
        {
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsRequestQueue);
            try
            {
                // Tested under the same lock that sets the flag, so two jobFin calls for one job
                // cannot both pass.
                if (!isOpenJob(jobId))
                {
                    return SoftDSS_E_INVALID_JOBID;
                }
                for (int i = 0; i < m_requestQueue.Length; i++)
                {
                    if (m_requestQueue[i] != null && m_requestQueue[i]->jobId == jobId)
                    {
                        // The flag closes the job for jobAdd and jobCancel; the Fin request is
                        // queued after the lock is released, behind any pages already queued.
                        m_requestQueue[i]->fFinRequested = 1;
                    }
                }
            }
            finally
            {
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsRequestQueue);
            }

            enqueueRequest(RequestKind.Fin, jobId, null);
            // With a finalize timeout, onFinalizeTimeout is polled every 50 ms from now; only one
            // job is timed at a time, and a later jobFin replaces m_idFinalize and the start time.
            if (m_nFinalizeTimeout > 0)
            {
                m_finalizeStart = DateTime.Now;
                m_idFinalize = jobId;
                m_timerFinalize.Change(50, 50);
            }
            return 0;
        }

        /// <summary>
        /// Marks the job cancelled; the worker skips its remaining pages and ends it with a
        /// Canceled report.
        /// </summary>
        public unsafe int jobCancel(int jobId)
        {
            _JobParam* pJobParam;
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsRequestQueue);
            pJobParam = findJobParam(jobId);
            if (pJobParam != null)
            {
                // Set under the queue lock, so isOpenJob sees it at once and jobAdd and jobFin
                // refuse the job from here on.
                pJobParam->fIsCancel = 1;
            }
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsRequestQueue);
            if (pJobParam == null)
            {
                return SoftDSS_E_INVALID_JOBID;
            }

            // Only the latest cancel is tracked; requestWorkerCancel clears it when that job ends,
            // and the one-shot timer checks it after m_nCancelTimeout ms.
            m_idCancel = jobId;
            enqueueRequest(RequestKind.Cancel, jobId, null);
            if (m_nCancelTimeout > 0)
            {
                m_timerCancel.Change(m_nCancelTimeout, Timeout.Infinite);
            }
            return 0;
        }

        // Fin 前の受付中ジョブか
        private unsafe bool isOpenJob(int jobId)
        {
            bool open = false;
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsRequestQueue);
            for (int i = 0; i < m_requestQueue.Length; i++)
            {
                if (m_requestQueue[i] != null && m_requestQueue[i]->jobId == jobId)
                {
                    // The result is false when no slot holds the id, e.g. after Fin has started or
                    // the job was released.
                    open = m_requestQueue[i]->fFinRequested == 0 && m_requestQueue[i]->pJobParam->fIsCancel == 0;
                }
            }
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsRequestQueue);
            return open;
        }

        private unsafe void enqueueRequest(RequestKind kind, int jobId, string inputFile)
        {
            RequestItem item = new RequestItem();
            item.kind = kind;
            item.jobId = jobId;
            item.inputFile = inputFile;
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsRequest);
            m_requestItems.Enqueue(item);
            // Set under the same lock the worker uses to test and reset it, so a request added
            // between the worker's empty check and its wait still wakes it.
            m_requestEvent.Set();
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsRequest);
        }

        /// <summary>
        /// The request worker: takes requests in order until the worker is stopped.
        /// </summary>
        private unsafe void requestWorker(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            // Ends when ReleaseNativeResources clears m_fWorkerAlive or cancels the worker; it
            // also sets m_requestEvent so a waiting loop wakes and sees this.
            while (m_fWorkerAlive && !worker.CancellationPending)
            {
                RequestItem item = null;
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsRequest);
                if (m_requestItems.Count > 0)
                {
                    item = m_requestItems.Dequeue();
                }
                else
                {
                    m_requestEvent.Reset();
                }
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsRequest);

                if (item == null)
                {
                    // Waits only after the reset made under the lock; see enqueueRequest for why
                    // no request is missed.
                    m_requestEvent.WaitOne();
                    continue;
                }

                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsJob);
                try
                {
                    processRequest(item);
                }
                finally
                {
                    SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsJob);
                }
            }
            // Every exit is reported to runWorkerCompleted as cancelled.
            e.Cancel = true;
        }

        private unsafe void processRequest(RequestItem item)
        {
            // A request for a job already released, or never opened, is dropped without a report.
            _JobParam* pJobParam = findJobParam(item.jobId);
            if (pJobParam == null)
            {
                return;
            }
            // After a cancel, queued Start, Page and Fin requests of the job are dropped, so only
            // the Cancel request ends it.
            if (pJobParam->fIsCancel == 1 && item.kind != RequestKind.Cancel)
            {
                return;
            }

            switch (item.kind)
            {
                case RequestKind.Start:
                    pJobParam->status = JOBSTATUS.Initialization;
                    reportProgress(pJobParam, CoreStatus.Initialization, 0, 0, 0, 0, 0, 0, 0);
                    break;
                case RequestKind.Page:
                    requestWorkerPage(pJobParam, item.inputFile);
                    break;
                case RequestKind.Fin:
                    requestWorkerFin(pJobParam);
                    break;
                case RequestKind.Cancel:
                    // The job's current status goes into the log line; err 0 marks a user cancel.
                    requestWorkerCancel(pJobParam, pJobParam->status, JOBSTATUS.Canceled, 0);
                    break;
            }
        }

        /// <summary>
        /// Runs the engine on one input page; the page is kept as Pages\P{n:D4}\page{ext} and its
        /// preview as PreviewImage{n:D4}.
        /// </summary>
        private unsafe void requestWorkerPage(_JobParam* pJobParam, string inputFile)
        {
            // Numbering continues from the last page the engine finished: with outPageEnd 2 this
            // input becomes page 3, kept as Pages\P0003\page plus the input's extension, e.g.
            // page.tif.
            int page = pJobParam->outPageEnd + 1;
            string pagesDir = SoftDssApp_Main.SoftDssApp_Main_NativeMethods.ToManagedString(&pJobParam->preImgList);
            string pageFile = Path.Combine(Path.Combine(pagesDir, String.Format(@"P{0:D4}", page)), "page" + Path.GetExtension(inputFile));
            string workDir = Path.Combine(SoftDssApp_Main.SoftDssApp_Main_NativeMethods.ToManagedString(&pJobParam->tempDir), "Work");
            // Work is emptied and recreated for each page, so the engine never sees the previous
            // page's files.
            deleteFileSystemEntries(workDir);
            Directory.CreateDirectory(workDir);

            pJobParam->status = JOBSTATUS.PageHandling;
            // Counts pages now in the engine; lowered again after Main returns.
            m_ProcessingPages++;
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsProgress);
            // Set under m_pcsProgress, so onProgressTimeout sees either this job or null, and
            // sends 50% ticks for page outPageEnd + 1 until the timer is stopped below.
            m_pProgressJobParam = pJobParam;
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsProgress);
            if (m_nProgressIntervalTime > 0)
            {
                m_timerProgress.Change(m_nProgressIntervalTime, m_nProgressIntervalTime);
            }

            // info is a copy of the job's InfoCtrl struct, so the page results the engine writes
            // (attribute, orientation, skew) land there for the report below and the job's own
            // settings stay as they were.
            SoftDssApp_InfoCtrl info = pJobParam->infoCtrl;
            // pageFile goes in as the engine's output name and the empty string as its result-file
            // name.
            int resFunc = Main(pageFile, "", inputFile, workDir, ref info, pJobParam);

            // Timer and progress job are cleared before the result is checked, so no 50% tick can
            // follow the final page report.
            m_timerProgress.Change(Timeout.Infinite, Timeout.Infinite);
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsProgress);
            m_pProgressJobParam = null;
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsProgress);
            m_ProcessingPages--;

            if (resFunc == 0)
            {
                // outPageEnd advances as soon as the engine succeeds, before the preview and move
                // steps.
                pJobParam->outPageEnd = page;
                resFunc = createPreviewFile(pJobParam, workDir, page);
            }
            if (resFunc == 0)
            {
                resFunc = InHandlerMoveInputFile(pagesDir, inputFile, page);
            }
            // Any failed step ends the job through requestWorkerErrorCancel, and no page report is
            // sent.
            if (resFunc != 0)
            {
                requestWorkerErrorCancel(pJobParam, JOBSTATUS.PageHandling, JOBSTATUS.Finalization, resFunc);
                return;
            }

            // A finished page reports current = total = its number at 100%; the orientation is
            // narrowed to a byte.
            reportProgress(pJobParam, CoreStatus.PageHandling, page, page, 100, 0,
                info.ucPageAttribute, (byte)info.usPageOrient, info.sSkewAngle);
        }

        /// <summary>
        /// Writes the job's pages to its output file and ends the job. While the output is written
        /// the job counts as pending.
        /// </summary>
        private unsafe void requestWorkerFin(_JobParam* pJobParam)
        {
            int jobId = pJobParam->jobId;
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsRequestQueue);
            // The slot is freed before the output is written, so findJobParam and isOpenJob stop
            // finding the job, while m_pendingJob->head keeps its id visible to onFinalizeTimeout;
            // removeRequestSlot frees only the requestJob, so pJobParam stays usable below.
            removeRequestSlot(jobId);
            m_pendingJob->head = jobId;
            m_pendingJob->count++;
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsRequestQueue);

            pJobParam->status = JOBSTATUS.Finalization;
            // outPageEnd is the number of pages done, used as current and total in the final
            // report.
            int total = pJobParam->outPageEnd;
            int resFunc;
            m_nowOutgenProcess++;
            DateTime start = DateTime.Now;
            // fixed pins each string returned by ToManagedString for the native call; the pointers
            // are valid only inside this block.
            fixed (char* outFile = SoftDssApp_Main.SoftDssApp_Main_NativeMethods.ToManagedString(&pJobParam->outputFile),
                pages = SoftDssApp_Main.SoftDssApp_Main_NativeMethods.ToManagedString(&pJobParam->preImgList),
                creator = SoftDssApp_Main.SoftDssApp_Main_NativeMethods.ToManagedString(&pJobParam->pdfCreator),
                producer = SoftDssApp_Main.SoftDssApp_Main_NativeMethods.ToManagedString(&pJobParam->pdfProducer))
            {
                resFunc = SoftDssApp_Main.SoftDssApp_Main_NativeMethods.SoftDssApp_OutGen(outFile, pages, creator, producer, &pJobParam->infoCtrl);
            }
            m_nowOutgenProcess--;
            m_workerlogFile.OutputLog(String.Format("called SoftDssApp_OutGen [{0} ms] : return [{1}]",
                m_logFile.TimeSpanToString(DateTime.Now.Subtract(start)), resFunc));

            // A non-zero result or the cancel flag sends the job to requestWorkerErrorCancel
            // instead of the Completed report.
            if (resFunc != 0 || pJobParam->fIsCancel == 1)
            {
                requestWorkerErrorCancel(pJobParam, JOBSTATUS.Finalization, JOBSTATUS.Completed, resFunc);
            }
            else
            {
                pJobParam->status = JOBSTATUS.Completed;
                // Success reports Finalization with current = total = page count at 100%, then
                // releaseJob frees the block.
                reportProgress(pJobParam, CoreStatus.Finalization, total, total, 100, 0, 0, 0, 0);
                releaseJob(pJobParam);
            }

            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsRequestQueue);
            // head 0 means no job pending, since job ids start at 1.
            m_pendingJob->head = 0;
            m_pendingJob->count--;
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsRequestQueue);
        }

        private unsafe void requestWorkerCancel(_JobParam* pJobParam, JOBSTATUS nowJobStatus, JOBSTATUS nextJobStatus, int err)
        {
            pJobParam->status = JOBSTATUS.Canceled;
            pJobParam->err = err;
            // Cleared only when it still names this job, so a newer cancel for another job stays
            // tracked for the cancel timer.
            if (m_idCancel == pJobParam->jobId)
            {
                m_idCancel = -1;
            }
            m_workerlogFile.OutputLog("Worker : Cancel JobID[ " + pJobParam->jobId.ToString() + "] status[" + nowJobStatus.ToString() + "]");
            // Reports the pages done so far as current and total, 0% and err.
            reportProgress(pJobParam, CoreStatus.Canceled, pJobParam->outPageEnd, pJobParam->outPageEnd, 0, err, 0, 0, 0);
            releaseJob(pJobParam);
        }

        /// <summary>
        /// Reports the error with the status the job was in, and ends the job.
        /// </summary>
        private unsafe void requestWorkerError(_JobParam* pJobParam, JOBSTATUS nowJobStatus, JOBSTATUS nextJobStatus, int err)
        {
            pJobParam->err = err;
            m_workerlogFile.OutputLog("!!!!!error!!!!!\r\nWorker : JobID[ " + pJobParam->jobId.ToString() + "] status["
                + nowJobStatus.ToString() + "] error[" + err.ToString() + "]");
            // Initialization and PageHandling map to the stage of the same name; any other status,
            // Finalization included, is reported as Finalization.
            CoreStatus status = nowJobStatus == JOBSTATUS.Initialization ? CoreStatus.Initialization
                : nowJobStatus == JOBSTATUS.PageHandling ? CoreStatus.PageHandling : CoreStatus.Finalization;
            reportProgress(pJobParam, status, pJobParam->outPageEnd, pJobParam->outPageEnd, 0, err, 0, 0, 0);
            releaseJob(pJobParam);
        }

        private unsafe void reportProgress(_JobParam* pJobParam, CoreStatus status, int current, int total,
            int progress, int err, byte pageAttribute, byte orientation, short skewAngle)
        {
            // Holding m_pcsProgress during the call makes reports from the worker and the progress
            // timer run one at a time.
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsProgress);
            try
            {
                // Read once into a local, so the null check and the call use the same delegate.
                OnJobProgress handler = onJobProgress;
                if (handler != null)
                {
                    // The last handler argument is always 0 here.
                    handler(pJobParam->jobId, status, current, total, progress, err, pageAttribute, orientation, skewAngle, 0);
                }
            }
            finally
            {
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsProgress);
            }
        }

        /// <summary>
        /// Removes a progress handler. Reports are made under m_pcsProgress, so once this returns
        /// the handler is not running and is not called again.
        /// </summary>
        public unsafe void removeJobProgress(OnJobProgress handler)
        {
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsProgress);
            onJobProgress -= handler;
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsProgress);
        }

        // 要求キューから外す（呼び出し側で m_pcsRequestQueue を保持）
        private unsafe void removeRequestSlot(int jobId)
        {
            for (int i = 0; i < m_requestQueue.Length; i++)
            {
                if (m_requestQueue[i] != null && m_requestQueue[i]->jobId == jobId)
                {
                    // Frees only the requestJob; the _JobParam it points to lives on until
                    // releaseJob or ReleaseNativeResources.
                    SoftDssApp_Main.SoftDssApp_Main_NativeMethods.delete(m_requestQueue[i]);
                    m_requestQueue[i] = null;
                }
            }
        }

        /// <summary>
        /// Ends a job: keeps a copy of its temp folder when asked, removes the folder when
        /// TempRemove is set, and frees its block.
        /// </summary>
        private unsafe void releaseJob(_JobParam* pJobParam)
        {
            CopyTempFolder(pJobParam);
            if (m_fTempRemove)
            {
                deleteFileSystemEntries(SoftDssApp_Main.SoftDssApp_Main_NativeMethods.ToManagedString(&pJobParam->tempDir));
            }

            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsRequestQueue);
            // After requestWorkerFin the slot is already gone, so nothing is found and nothing is
            // freed here.
            removeRequestSlot(pJobParam->jobId);
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsRequestQueue);

            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsFreeSpace);
            ulong size = pJobParam->requestSize.QuadPart;
            // Subtracts the job's reservation and stops at 0 so the unsigned total cannot wrap;
            // e.g. 6 MB used minus a 6 MB job gives 0, and 4 MB minus 6 MB also gives 0.
            m_pUseSpace->QuadPart = m_pUseSpace->QuadPart > size ? m_pUseSpace->QuadPart - size : 0;
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsFreeSpace);

            // Last step: nothing may read pJobParam after this.
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.delete(pJobParam);
        }

        /// <summary>
        /// Passes the current process count to the full overload; with sub-process workers
        /// running, the page is handed to one of them.
        /// </summary>
        private unsafe int Main(string outFilename, string outResFilename, string inFilename, string tempDir,
            ref SoftDssApp_InfoCtrl param, _JobParam* pJobParam, uint useManyProcess)
        {
            int resFunc;
            // Counts engine calls in flight; the finally keeps it balanced even when the call
            // throws.
            m_nowActiveProcess++;
            try
            {
                // A sub-process worker is used only when a count is requested and the workers have
                // started; otherwise Main_Ext runs on this thread.
                if (useManyProcess > 0 && m_subProcWorkerInitialized)
                {
                    resFunc = subProcMain(outFilename, outResFilename, inFilename, tempDir, ref param);
                }
                else
                {
                    // The strings are pinned and param is pinned by address, so the engine writes
                    // its results straight into the caller's param.
                    fixed (char* cOut = outFilename, cOutBin = outResFilename, cIn = inFilename, cBase = m_strBaseDir, cTemp = tempDir)
                    fixed (SoftDssApp_InfoCtrl* ptsParm = &param)
                    {
                        resFunc = Main_Ext(cOut, cOutBin, cIn, cBase, cTemp, ptsParm);
                    }
                }
            }
            finally
            {
                m_nowActiveProcess--;
            }
            return resFunc;
        }

        private int subProcMain(string outFilename, string outResFilename, string inFilename, string tempDir, ref SoftDssApp_InfoCtrl param)
        {
            int i;
            unsafe
            {
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcssubProc);
                // Round-robin choice: with 3 configs, successive calls use workers 0, 1, 2, 0 and
                // so on; the worker's old end mark is removed first, so the wait below does not
                // end at once.
                i = m_nextSubProc++ % m_DssConfig.Length;
                m_subProcEnd.Remove((short)i);
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcssubProc);
            }

            DssConfig config = m_DssConfig[i];
            config.OutFile = outFilename;
            config.OutResFilename = outResFilename;
            config.InFile = inFilename;
            config.TempDir = tempDir;
            config.BaseDir = m_strBaseDir;
            // The input InfoCtrl goes through m_subProcInfo[i]; the worker writes its result back
            // to the same slot, which is copied into param after the wait.
            m_subProcInfo[i] = param;
            // Setting the worker's own event starts the page; see subProcWorker.
            m_subProcEvent[i].Set();

            // m_subProcReadyEvent is set by every worker and only wakes this loop; it ends only
            // when worker i's mark is in m_subProcEnd, checked under m_pcssubProc, with 50 ms as
            // the longest wait between checks.
            while (true)
            {
                bool done;
                unsafe
                {
                    SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcssubProc);
                    done = m_subProcEnd.Contains((short)i);
                    SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcssubProc);
                }
                if (done)
                {
                    break;
                }
                m_subProcReadyEvent.WaitOne(50);
            }

            param = m_subProcInfo[i];
            return config.jobResult;
        }

        /// <summary>
        /// A sub-process worker: reports itself ready, then runs the page set in its DssConfig
        /// each time its event is set, until its exit event is set.
        /// </summary>
        private unsafe void subProcWorker(object sender, DoWorkEventArgs e)
        {
            // The worker's index selects its config, info slot and pair of events.
            int i = (int)e.Argument;
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcssubProc);
            m_subProcReady.Add((short)i);
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcssubProc);
            m_subProcReadyEvent.Set();

            while (m_fWorkerAlive)
            {
                // When both events are signalled, WaitAny returns the lowest index, 0, so a
                // pending page still runs before an exit is seen.
                if (WaitHandle.WaitAny(new WaitHandle[] { m_subProcEvent[i], m_subProcExitEvent[i] }) == 1)
                {
                    break;
                }
                // Manual reset: cleared before running, so the next Set from subProcMain starts
                // the next page.
                m_subProcEvent[i].Reset();

                DssConfig config = m_DssConfig[i];
                // Works on a local copy and writes it back to m_subProcInfo[i] before the end mark
                // is added, so subProcMain reads only a complete result.
                SoftDssApp_InfoCtrl info = m_subProcInfo[i];
                fixed (char* cOut = config.OutFile, cOutBin = config.OutResFilename, cIn = config.InFile, cBase = config.BaseDir, cTemp = config.TempDir)
                {
                    config.jobResult = Main_Ext(cOut, cOutBin, cIn, cBase, cTemp, &info);
                }
                m_subProcInfo[i] = info;

                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcssubProc);
                // The end mark is the completion signal subProcMain waits for; the ready event
                // below only wakes it.
                m_subProcEnd.Add((short)i);
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcssubProc);
                m_subProcReadyEvent.Set();
            }
        }

        private unsafe string SoftDssApp_InfoCtrlToString(SoftDssApp_InfoCtrl* ptsParm)
        {
            return String.Format("SoftDssApp_InfoCtrl---\r\n\t  usOpeMode[{0}]\r\n\t  usPrimeMode[{1}]\r\n\t  usStubOnly[{2}]\r\n\t  ucModeFunc[{3}]\r\n\t  ucRotation[{4}]\r\n\t  sSkewAngle[{5}]\r\n\t  usPageOrient[{6}]\r\n\t  usPageWidth[{7}]\r\n\t  usPageHeight[{8}]\r\n\t  ucPageAttribute[{9}]\r\n\t---------------",
                new object[] { ptsParm->usOpeMode, ptsParm->usPrimeMode, ptsParm->usStubOnly, ptsParm->ucModeFunc, ptsParm->ucRotation,
                    ptsParm->sSkewAngle, ptsParm->usPageOrient, ptsParm->usPageWidth, ptsParm->usPageHeight, ptsParm->ucPageAttribute });
        }

        /// <summary>
        /// 1 when the drive of path has requestSize free beyond what open jobs have claimed, 0
        /// when it has not, -1 when the drive can't be read.
        /// </summary>
        public unsafe int checkFreeSpace(string path, _ULARGE_INTEGER requestSize)
        {
            ulong free;
            try
            {
                // Any path on the drive works, since GetFullPath then GetPathRoot reduce it to the
                // root; a bad path or an unready drive throws and gives -1.
                DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path)));
                free = (ulong)drive.AvailableFreeSpace;
            }
            catch (Exception ex)
            {
                m_logFile.OutputLog("checkFreeSpace : [" + path + "]\r\n\t" + ex.Message);
                return -1;
            }

            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsFreeSpace);
            ulong used = m_pUseSpace->QuadPart;
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsFreeSpace);

            // Reservations of open jobs count as used: with 10 GB free and 6 GB reserved, a 3 GB
            // request gives 1 and a 5 GB request gives 0.
            return free >= used + requestSize.QuadPart ? 1 : 0;
        }

        /// <summary>
        /// The preview files of a job in page order. The renumbering code indexes this list by
        /// page, and Directory.GetFiles lists names in order only on some file systems.
        /// </summary>
        private static string[] getPreviewFiles(string previewDir)
        {
            string[] files = Directory.GetFiles(previewDir);
            // Ordinal comparison orders the zero-padded D4 numbers by page, e.g. PreviewImage0002
            // before PreviewImage0010.
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            return files;
        }

        // プレビュー画像フォルダ
        public unsafe string getPreviewImageDir(_JobParam* pJobParam)
        {
            return Path.Combine(SoftDssApp_Main.SoftDssApp_Main_NativeMethods.ToManagedString(&pJobParam->tempDir), "PreviewImage");
        }

        /// <summary>
        /// Copies a folder tree; existing files are replaced only when overwrite is set.
        /// </summary>
        public void CopyDirectory(string sourceDir, string destinationDir, bool overwrite)
        {
            Directory.CreateDirectory(destinationDir);
            foreach (string file in Directory.GetFiles(sourceDir))
            {
                string destination = Path.Combine(destinationDir, Path.GetFileName(file));
                // An existing target is skipped unless overwrite is set, so the true passed to
                // File.Copy matters only in that case.
                if (overwrite || !File.Exists(destination))
                {
                    File.Copy(file, destination, true);
                }
            }
            foreach (string dir in Directory.GetDirectories(sourceDir))
            {
                // Recurses into each subfolder, recreating it under the target with the same name.
                CopyDirectory(dir, Path.Combine(destinationDir, Path.GetFileName(dir)), overwrite);
            }
        }

        // Cancel 待ちの時間切れ
        public unsafe void onCancelTimeoutLoop()
        {
            int id = m_idCancel;
            // -1 means no cancel is pending, or requestWorkerCancel already finished it.
            if (id < 0)
            {
                return;
            }
            // A job still present when the timer fires has not had its Cancel request handled;
            // this is only logged and the job is left running.
            if (findJobParam(id) != null)
            {
                m_workerlogFile.OutputLog("!!!!!error!!!!!\r\nWorker : Cancel Timeout JobID[ " + id.ToString() + "]");
            }
            // Cleared either way, so one cancel is logged at most once.
            m_idCancel = -1;
        }

        // Finalize 待ちの時間切れ（50ms 周期）
        public unsafe void onFinalizeTimeout()
        {
            int id = m_idFinalize;
            bool running;
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsRequestQueue);
            // The job counts as running while it is the pending Fin job or still has a slot, i.e.
            // its Fin request is not yet taken by the worker.
            running = id >= 0 && (m_pendingJob->head == id || findJobParam(id) != null);
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsRequestQueue);

            // Polls until the job ends or m_nFinalizeTimeout ms pass; e.g. with 3000, each 50 ms
            // tick returns here until 3000 ms after jobFin.
            if (running && DateTime.Now.Subtract(m_finalizeStart).TotalMilliseconds <= m_nFinalizeTimeout)
            {
                return;
            }
            // Past the limit the timeout is only logged; the job is not stopped.
            if (running)
            {
                m_workerlogFile.OutputLog("!!!!!error!!!!!\r\nWorker : Finalize Timeout JobID[ " + id.ToString() + "]");
            }
            // Stopping the timer ends polling either way, also when the job finished in time.
            m_timerFinalize.Change(Timeout.Infinite, Timeout.Infinite);
            m_idFinalize = -1;
        }

        // 処理中ページの進捗通知
        public unsafe void onProgressTimeout()
        {
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsProgress);
            try
            {
                _JobParam* pJobParam = m_pProgressJobParam;
                if (pJobParam != null)
                {
                    // Reports the page in progress, outPageEnd + 1, always at 50%.
                    reportProgress(pJobParam, CoreStatus.PageHandling, pJobParam->outPageEnd + 1, pJobParam->outPageEnd + 1, 50, 0, 0, 0, 0);
                }
            }
            finally
            {
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsProgress);
            }
        }

        /// <summary>
        /// Stops the workers and timers and frees the jobs still open.
        /// </summary>
        private unsafe void ReleaseNativeResources()
        {
            // Cleared first, so the request and sub-process worker loops stop at their next check.
            m_fWorkerAlive = false;
            if (m_requestWorker != null)
            {
                m_requestWorker.CancelAsync();
                // Wakes a request worker waiting on an empty queue so it sees the flags and
                // leaves.
                m_requestEvent.Set();
            }
            if (m_subProcExitEvent != null)
            {
                foreach (ManualResetEvent exitEvent in m_subProcExitEvent)
                {
                    // Each exit event breaks its sub-process worker out of WaitAny.
                    exitEvent.Set();
                }
            }
            m_timerCancel.Dispose();
            m_timerFinalize.Dispose();
            m_timerProgress.Dispose();

            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsRequestQueue);
            for (int i = 0; i < m_requestQueue.Length; i++)
            {
                // Each slot's _JobParam and the slot itself are freed here without any progress
                // report.
                if (m_requestQueue[i] != null)
                {
                    SoftDssApp_Main.SoftDssApp_Main_NativeMethods.delete(m_requestQueue[i]->pJobParam);
                    SoftDssApp_Main.SoftDssApp_Main_NativeMethods.delete(m_requestQueue[i]);
                    m_requestQueue[i] = null;
                }
            }
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsRequestQueue);
            m_logFile.Dispose();
            m_workerlogFile.Dispose();
        }
    }
}
