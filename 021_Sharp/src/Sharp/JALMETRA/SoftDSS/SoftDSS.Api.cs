/*
 * Public job API of SoftDSS. Execute validates a request through checkRequest, builds the engine
 * control block with makeInfoCtrl, starts the job in the shared CoreDLL and records its id in
 * m_pIdRequest. Add and Fin then act on that id, and Cancel stops the job. m_pIdRequest, guarded
 * by the m_pcsIdRequest lock, is the state these calls share: checkAvailableJobId accepts only ids
 * in it, and onJobProgress forwards progress only for those ids and removes jobs that ended. Each
 * public call logs its entry and its result, and a failed log write returns the log error in place
 * of the call's own result. clearSoftDSS cancels the jobs still listed and frees the locks.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Sharp.JALMETRA.SoftDSS
{
    public partial class SoftDSS
    {
        // 戻り値（エラーコード）
        private const int SoftDSS_NOERROR = 0;
        private const int SoftDSS_E_INVALID_PARAMS = 2;
        private const int SoftDSS_E_INVALID_JOBID = 3;
        private const int SoftDSS_E_QUEUEFULL = 4;
        private const int SoftDSS_E_TEMPFOLDER = 5;
        /// <summary>
        /// Returned by Add when the job's output is a JPEG, which holds a single page.
        /// </summary>
        private const int SoftDSS_E_ADD = 15;

        /// <summary>
        /// Kept in a field so that clearSoftDSS hands removeJobProgress the same delegate instance
        /// that the constructor subscribed.
        /// </summary>
        private OnJobProgress m_onJobProgress;

        /// <summary>
        /// Joins the shared engine layer, creates the locks and reads the engine's languages and
        /// versions. The first supported language is the starting OCR language.
        /// </summary>
        public unsafe SoftDSS()
        {
            // One lock per shared setting. clearSoftDSS deletes each of them and then sets the
            // fields to null.
            m_pcsLanguage = initCriticalSection();
            m_pcsLanguageSid = initCriticalSection();
            m_pcsCommonParams = initCriticalSection();
            m_pcsUseManyCore = initCriticalSection();
            m_pcsAppNumber = initCriticalSection();
            m_pcsExtraSign = initCriticalSection();
            m_pcsPdfCreator = initCriticalSection();
            m_pcsPdfProducer = initCriticalSection();
            m_pcsModePdfCreationDate = initCriticalSection();
            m_pcsIdRequest = initCriticalSection();
            m_pIdRequest = new List<int>();

            m_coreDLL = CoreDLL.GetInstance();
            m_onJobProgress = new OnJobProgress(onJobProgress);
            // The handler is attached to the single CoreDLL instance, so it sees progress for
            // every job there. onJobProgress therefore filters the reports by m_pIdRequest.
            m_coreDLL.onJobProgress += m_onJobProgress;

            m_fWrapperNoCheck = false;
            m_fDSSCoreCPUCheck = true;
            m_NetFramework40Installed = Environment.Version.Major >= 4;

            m_CommonParams = new CommonParams();
            m_SupportedLanguages = new List<string>();
            makeSupportedLanguages();
            // If the engine reports no language, m_Language and m_LanguageSid start out as "".
            m_Language = m_SupportedLanguages.Count > 0 ? m_SupportedLanguages[0] : "";
            m_LanguageSid = m_Language;
            makeVersionInfo();

            m_UseManyCore = 0;
            m_AppNumber = 1;
            m_ExtraSign = 0;
            // "\0" marks creator and producer as not set. Execute passes "" in their place.
            m_PdfCreator = "\0";
            m_PdfProducer = "\0";
            m_ModePdfCreationDate = ModePdfCreationDateCode.PdfDate;
        }

        public virtual int Execute(string inputFile, string outputFile, string tempFolder, InputParams inputParams, ref int jobId)
        {
            int num;
            int result;

            // The entry is logged before validation, so rejected requests appear in the log too.
            if ((num = m_coreDLL.Log.OutputLog("call Execute :\r\n\t" + inputFile + "\r\n\t" + outputFile + "\r\n\t" + tempFolder)) != 0)
            {
                return num;
            }

            // checkRequest writes its own error line, so the result is returned here without
            // logging again.
            if ((result = checkRequest(inputFile, outputFile, tempFolder, inputParams, "Execute")) != 0)
            {
                return result;
            }

            if ((num = m_coreDLL.Log.OutputLog(InputParamsToString(inputParams) + "\r\n\t" + CommonParamsToString(Params) + "\r\n\t" + noStructrueToString())) != 0)
            {
                return num;
            }

            SoftDssApp_InfoCtrl info = makeInfoCtrl(inputParams);
            unsafe
            {
                // The lock covers both starting the job and recording its id. A progress report
                // for the new id that arrives meanwhile waits in onJobProgress until the id is
                // listed, so it is not dropped as belonging to another instance.
                Module1.EnterCriticalSection(m_pcsIdRequest);
            }
            try
            {
                result = m_coreDLL.jobExecute(inputFile, outputFile, tempFolder, ref info,
                    m_PdfCreator.CompareTo("\0") != 0 ? m_PdfCreator : "",
                    m_PdfProducer.CompareTo("\0") != 0 ? m_PdfProducer : "", ref jobId);
                // Only jobs that started are tracked. A failed start leaves m_pIdRequest
                // unchanged.
                if (result == 0)
                {
                    m_pIdRequest.Add(jobId);
                }
            }
            finally
            {
                unsafe
                {
                    Module1.LeaveCriticalSection(m_pcsIdRequest);
                }
            }

            // A full queue gets its own error line. Every other result shares the normal return
            // line below.
            if (result == SoftDSS_E_QUEUEFULL)
            {
                num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Execute : SoftDSS_E_QUEUEFULL\r\n\tjob queue is full.");
                return num == 0 ? result : num;
            }

            num = m_coreDLL.Log.OutputLog("return Execute : JobID[ " + jobId.ToString() + "] result[" + result.ToString() + "]");
            return num == 0 ? result : num;
        }

        /// <summary>
        /// Checks a job request as Execute does, and sets jobHandler to 10000 plus the number of
        /// pages in the input (one page per input file). No job is started.
        /// </summary>
        public virtual int Estimate(string inputFile, string outputFile, string tempFolder, InputParams inputParams, ref int jobHandler)
        {
            int num;
            int result;

            if ((num = m_coreDLL.Log.OutputLog("call Estimate :\r\n\t" + inputFile + "\r\n\t" + outputFile + "\r\n\t" + tempFolder)) != 0)
            {
                return num;
            }

            if ((result = checkRequest(inputFile, outputFile, tempFolder, inputParams, "Estimate")) != 0)
            {
                return result;
            }

            jobHandler = 10000 + 1;

            num = m_coreDLL.Log.OutputLog("return Estimate : [" + jobHandler.ToString() + "]");
            return num == 0 ? SoftDSS_NOERROR : num;
        }

        public virtual int Add(string inputFile, int jobHandle)
        {
            int num;
            int result;

            if ((num = m_coreDLL.Log.OutputLog("call Add :\r\n\t" + inputFile + "\r\n\tJobID[ " + jobHandle.ToString() + "]")) != 0)
            {
                return num;
            }

            // Only the new input is checked here. The output kind is judged from the path the job
            // recorded, in checkOutputExtension.
            if (String.IsNullOrEmpty(inputFile) || !isInputExtension(Path.GetExtension(inputFile)))
            {
                num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Add : SoftDSS_E_INVALID_PARAMS\r\n\tinputFile is invalid.");
                return num == 0 ? SoftDSS_E_INVALID_PARAMS : num;
            }

            unsafe
            {
                // The lock is held from the id check through jobAdd, so neither onJobProgress nor
                // Cancel can drop the id between the check and its use.
                Module1.EnterCriticalSection(m_pcsIdRequest);
            }

            if ((result = checkAvailableJobId(jobHandle)) == 0)
            {
                if (checkOutputExtension(jobHandle))
                {
                    result = m_coreDLL.jobAdd(jobHandle, inputFile);
                    num = m_coreDLL.Log.OutputLog("return Add : JobID[ " + jobHandle.ToString() + "]");
                }
                else
                {
                    result = SoftDSS_E_ADD;
                    num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Add : SoftDSS_E_ADD\r\n\toutpuFile(jpg) is invalid.");
                }
            }
            else if (result == SoftDSS_E_TEMPFOLDER)
            {
                // Cancel enters m_pcsIdRequest again on this thread. The locks are .NET monitors,
                // which are reentrant, so this does not block. A job whose temp folder has
                // vanished is cancelled rather than left open.
                Cancel(jobHandle);
                num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Add : SoftDSS_E_TEMPFOLDER\r\n\ttemp folder error.");
            }
            else
            {
                num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Add : SoftDSS_E_INVALID_JOBID\r\n\tJobID is unknown.");
            }

            unsafe
            {
                Module1.LeaveCriticalSection(m_pcsIdRequest);
            }

            return num == 0 ? result : num;
        }

        public virtual int Fin(int jobHandle)
        {
            int num;
            int result;

            if ((num = m_coreDLL.Log.OutputLog("call Fin : JobID[ " + jobHandle.ToString() + "]")) != 0)
            {
                return num;
            }

            unsafe
            {
                Module1.EnterCriticalSection(m_pcsIdRequest);
            }

            if ((result = checkAvailableJobId(jobHandle)) == 0)
            {
                // The same lock and id check as Add apply. Fin only asks the engine layer to
                // finish the job; the id stays listed until onJobProgress sees that the job ended.
                result = m_coreDLL.jobFin(jobHandle);
                num = m_coreDLL.Log.OutputLog("return Fin : JobID[ " + jobHandle.ToString() + "]");
            }
            else if (result == SoftDSS_E_TEMPFOLDER)
            {
                Cancel(jobHandle);
                num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Fin : SoftDSS_E_TEMPFOLDER\r\n\ttemp folder error.");
            }
            else
            {
                num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Fin : SoftDSS_E_INVALID_JOBID\r\n\tJobID is unknown.");
            }

            unsafe
            {
                Module1.LeaveCriticalSection(m_pcsIdRequest);
            }

            return num == 0 ? result : num;
        }

        public virtual int Cancel(int jobHandler)
        {
            int num;
            int result;

            if ((num = m_coreDLL.Log.OutputLog("call Cancel : JobID[ " + jobHandler.ToString() + "]")) != 0)
            {
                return num;
            }

            unsafe
            {
                Module1.EnterCriticalSection(m_pcsIdRequest);
            }

            // A job whose temp folder is gone can still be cancelled, so only an unknown id fails.
            if (m_pIdRequest.Contains(jobHandler) && m_coreDLL.jobCancel(jobHandler) == 0)
            {
                // A false result from Contains skips jobCancel, so the engine layer is asked only
                // about ids this instance started.
                result = SoftDSS_NOERROR;
                num = m_coreDLL.Log.OutputLog("return Cancel : JobID[ " + jobHandler.ToString() + "]");
            }
            else
            {
                result = SoftDSS_E_INVALID_JOBID;
                num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Cancel : SoftDSS_E_INVALID_JOBID\r\n\tJobID is unknown.");
            }

            unsafe
            {
                Module1.LeaveCriticalSection(m_pcsIdRequest);
            }

            return num == 0 ? result : num;
        }

        /// <summary>
        /// 0 when the job was started by this instance and is still open; SoftDSS_E_TEMPFOLDER when
        /// its temp folder has gone; SoftDSS_E_INVALID_JOBID otherwise.
        /// </summary>
        private int checkAvailableJobId(int jobId)
        {
            // An id the core layer knows but that another instance started is rejected here.
            if (!m_pIdRequest.Contains(jobId))
            {
                return SoftDSS_E_INVALID_JOBID;
            }

            // A null path means the core layer no longer knows the job. The false argument selects
            // the temp folder, and the true argument in checkOutputExtension selects the output
            // file.
            string tempDir = m_coreDLL.getJobPath(jobId, false);
            if (tempDir == null)
            {
                return SoftDSS_E_INVALID_JOBID;
            }

            if (!Directory.Exists(tempDir))
            {
                return SoftDSS_E_TEMPFOLDER;
            }

            return SoftDSS_NOERROR;
        }

        /// <summary>
        /// A job writing a JPEG holds one page, so no page may be added to it.
        /// </summary>
        private bool checkOutputExtension(int jobId)
        {
            string outputFile = m_coreDLL.getJobPath(jobId, true);
            // An unknown job (null path) also counts as not accepting pages.
            return outputFile != null && !IsExtension(Path.GetExtension(outputFile), m_jpgList);
        }

        /// <summary>
        /// Cancels the jobs this instance still has open and releases its locks. Safe to call
        /// more than once.
        /// </summary>
        private unsafe void clearSoftDSS()
        {
            // A null lock means a previous call already ran, so a repeated call returns here.
            if (m_pcsIdRequest == null)
            {
                return;
            }

            if (m_coreDLL != null)
            {
                Module1.EnterCriticalSection(m_pcsIdRequest);
                // The loop runs over a copy, because cancelling can trigger onJobProgress on this
                // thread (the lock is reentrant), and that handler removes ids from the list.
                foreach (int jobId in m_pIdRequest.ToArray())
                {
                    m_coreDLL.jobCancel(jobId);
                }
                m_pIdRequest.Clear();
                Module1.LeaveCriticalSection(m_pcsIdRequest);
                // Waits for a report still calling onJobProgress, which locks m_pcsIdRequest (freed below).
                m_coreDLL.removeJobProgress(m_onJobProgress);
            }

            delCriticalSection(m_pcsLanguage);
            delCriticalSection(m_pcsLanguageSid);
            delCriticalSection(m_pcsCommonParams);
            delCriticalSection(m_pcsUseManyCore);
            delCriticalSection(m_pcsAppNumber);
            delCriticalSection(m_pcsExtraSign);
            delCriticalSection(m_pcsPdfCreator);
            delCriticalSection(m_pcsPdfProducer);
            delCriticalSection(m_pcsModePdfCreationDate);
            delCriticalSection(m_pcsIdRequest);
            // With the fields null, onJobProgress ignores later reports and a repeated
            // clearSoftDSS returns early.
            m_pcsLanguage = m_pcsLanguageSid = m_pcsCommonParams = m_pcsUseManyCore = m_pcsAppNumber = null;
            m_pcsExtraSign = m_pcsPdfCreator = m_pcsPdfProducer = m_pcsModePdfCreationDate = m_pcsIdRequest = null;
        }

        /// <summary>
        /// The checks shared by Execute and Estimate: names given, the parameters in range, known
        /// input and output kinds, an existing temp folder and room on its drive.
        /// </summary>
        private int checkRequest(string inputFile, string outputFile, string tempFolder, InputParams inputParams, string api)
        {
            int num;
            string error = null;
            // The invalid-parameter code is the default. Only the temp-folder and free-space
            // branches change it.
            int result = SoftDSS_E_INVALID_PARAMS;

            if (String.IsNullOrEmpty(inputFile) || !isInputExtension(Path.GetExtension(inputFile)))
            {
                error = "inputFile is invalid.";
            }
            else if (String.IsNullOrEmpty(outputFile) || !isOutputExtension(Path.GetExtension(outputFile)))
            {
                error = "outputFile is invalid.";
            }
            else if (inputParams == null || (!m_fWrapperNoCheck && !checkInputParams(inputParams)))
            {
                error = "inputParams is invalid.";
            }
            else if (String.IsNullOrEmpty(tempFolder) || !Directory.Exists(tempFolder))
            {
                error = "tempFolder is invalid.";
                result = SoftDSS_E_TEMPFOLDER;
            }
            else
            {
                _ULARGE_INTEGER requestSize;
                // The space asked for is twice the input size: a 3 MB input asks for 6 MB. A path
                // that is not an existing file asks for 0.
                requestSize.QuadPart = File.Exists(inputFile) ? (ulong)new FileInfo(inputFile).Length * 2 : 0;
                // A full output path lets the space check see the drive even when outputFile is
                // relative.
                if ((result = m_coreDLL.checkSoftDssFreeSpace(Path.GetFullPath(outputFile), tempFolder, requestSize)) != 0)
                {
                    error = "not enough free space.";
                }
            }

            if (error == null)
            {
                return SoftDSS_NOERROR;
            }

            // The error line shows the numeric code. For example, a missing temp folder logs
            // "return Execute : 5".
            num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn " + api + " : " + result.ToString() + "\r\n\t" + error);
            return num == 0 ? result : num;
        }

        private bool isInputExtension(string ext)
        {
            return IsExtension(ext, m_pdfList) || IsExtension(ext, m_tifList) || IsExtension(ext, m_jpgList)
                || IsExtension(ext, m_txtList) || IsExtension(ext, m_linList) || IsExtension(ext, m_spmList);
        }

        private bool isOutputExtension(string ext)
        {
            return IsExtension(ext, m_pdfList) || IsExtension(ext, m_jpgList) || IsExtension(ext, m_tifList);
        }

        private unsafe SoftDssApp_InfoCtrl makeInfoCtrl(InputParams inputParams)
        {
            SoftDssApp_InfoCtrl info = new SoftDssApp_InfoCtrl();
            // Params is read once, so every field taken from it comes from the same copy.
            CommonParams commonParams = Params;

            // Fields not set here stay 0 from the struct's default value.
            info.usOpeMode = 0x01;
            // The prime mode is 1 unless SbC is off.
            info.usPrimeMode = (byte)(inputParams.ucModeSbCFunc != ModeSbCFunc.SbC_Off ? 1 : 0);
            info.ucModeFunc = (byte)inputParams.modeFunc;
            info.ucRotation = (byte)inputParams.ucRotation;
            info.sSkewAngle = inputParams.sSkewAngleIn;
            info.ucModeCicComp = commonParams.ucModeCicComp;
            info.ucAppNumber = AppNumber;
            info.uiExtraSign = ExtraSign;
            info.ucModePdfCreationDate = (byte)m_ModePdfCreationDate;
            return info;
        }

        /// <summary>
        /// Passes the engine layer's progress on to this instance's subscribers, for its own jobs
        /// only. A job that ended is forgotten.
        /// </summary>
        private unsafe void onJobProgress(int id, CoreStatus status, int currentPageNum, int totalPageNum,
            int progress, int err, byte pageAttribute, byte orientation, short skewAngle, int totalMarkerNumberOut)
        {
            // A null lock means clearSoftDSS has run, and reports arriving after that are ignored.
            _RTL_CRITICAL_SECTION* pcs = m_pcsIdRequest;
            if (pcs == null)
            {
                return;
            }

            bool mine;
            Module1.EnterCriticalSection(pcs);
            mine = m_pIdRequest.Contains(id);
            // A job counts as ended when it is cancelled, when it reaches Finalization at 100
            // percent, or when it reports an error. A Finalization report at 60 keeps the id
            // listed; one at 100 removes it.
            if (mine && (status == CoreStatus.Canceled || (status == CoreStatus.Finalization && progress >= 100) || err != 0))
            {
                m_pIdRequest.Remove(id);
            }
            Module1.LeaveCriticalSection(pcs);

            // mine was read before the removal, so a job's final report is still raised. It is
            // raised after the lock is released, so a slow subscriber does not hold up Execute,
            // Add, Fin or Cancel on other threads.
            if (mine)
            {
                raise_ProgressEventHandler(this, new SoftDSSEventArgs(id, status, (uint)totalPageNum, (uint)currentPageNum,
                    (uint)progress, err, (PageAttributeCode)pageAttribute, (OrientationCode)orientation, skewAngle, totalMarkerNumberOut));
            }
        }
    }
}
