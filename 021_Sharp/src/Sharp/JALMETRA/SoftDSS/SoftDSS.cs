/*
 * Wraps an image and document processing engine held in m_coreDLL behind a configuration and
 * page-editing interface. Most settings are either stored locally, each field paired with its own
 * native critical section, or passed straight through to the engine after a range check; a
 * rejected value is logged through m_coreDLL.Log and then raised as a SoftDSSException. The page
 * operations log the call, take the shared m_pcsIdRequest lock, check each job ID with
 * checkAvailableJobId, pass the work to the engine and return an int status code. The language
 * list and version text are built from strings the engine reports. Dispose, the finalizer and the
 * OnDestroy and OnFinalize hooks all release resources through clearSoftDSS.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics; 
using System.Reflection;
using System.Security.Principal;

namespace Sharp.JALMETRA.SoftDSS
{
    public partial class SoftDSS : ISoftDSS, IDisposable
    {
        /// <summary>
        /// Backing delegate for the ProgressEventHandler event. It is changed only inside the
        /// synchronized add and remove accessors, and it is read once per raise.
        /// </summary>
        private ProgressEventHandler myEvent;

        /// <summary>
        /// Filled by makeSupportedLanguages from the engine's newline-separated language text. The
        /// Language and LanguageSid setters look up values here unless m_fWrapperNoCheck is set.
        /// </summary>
        private List<string>   m_SupportedLanguages;
        /// <summary>
        /// Each m_pcs* pointer refers to a native critical section that guards the field declared
        /// after it. The accessors enter and leave the section around their reads and writes of
        /// that field.
        /// </summary>
        private unsafe _RTL_CRITICAL_SECTION* m_pcsLanguage;
        private string         m_Language;
        private unsafe _RTL_CRITICAL_SECTION* m_pcsLanguageSid;
        private String         m_LanguageSid;
        private unsafe _RTL_CRITICAL_SECTION* m_pcsCommonParams;
        private CommonParams   m_CommonParams;
        private String         m_Version;
        private unsafe _RTL_CRITICAL_SECTION* m_pcsUseManyCore;
        private byte           m_UseManyCore;
        private unsafe _RTL_CRITICAL_SECTION* m_pcsAppNumber;
        private byte           m_AppNumber;
        private unsafe _RTL_CRITICAL_SECTION* m_pcsExtraSign;
        private uint           m_ExtraSign;
        private unsafe _RTL_CRITICAL_SECTION* m_pcsPdfCreator;
        private String         m_PdfCreator;
        private unsafe _RTL_CRITICAL_SECTION* m_pcsPdfProducer;
        private String         m_PdfProducer;
        private unsafe _RTL_CRITICAL_SECTION* m_pcsModePdfCreationDate;
        private ModePdfCreationDateCode m_ModePdfCreationDate;

        /// <summary>
        /// The engine object. The forwarding properties, the page operations, version and language
        /// discovery, and all logging through Log go through it.
        /// </summary>
        private CoreDLL m_coreDLL = null;
        /// <summary>
        /// When true, the Language, LanguageSid and Params setters store the value without checking
        /// it against the language list or checkCommonParams.
        /// </summary>
        private bool m_fWrapperNoCheck;
        /// <summary>
        /// Set by makeVersionInfo. It is true only when the three engine component versions agree
        /// with each other and with the wrapper's own file version.
        /// </summary>
        private bool m_fWrapperVersionCheck;
        private bool m_fDSSCoreCPUCheck;
        /// <summary>
        /// Lets the UseManyProcess setter change a value that is already non-zero.
        /// </summary>
        private bool m_NetFramework40Installed;

        /// <summary>
        /// Held across the job-ID check and the engine call in RemovePage, MovePage, CopyPage and
        /// RotatePage. A job's validity therefore cannot change between the check and the operation
        /// within this instance.
        /// </summary>
        private unsafe _RTL_CRITICAL_SECTION* m_pcsIdRequest;
        private List<int> m_pIdRequest;       // このインスタンスが受け付けたジョブID

        /// <summary>
        /// Extension lists for IsExtension. Entries are lowercase and include the leading dot,
        /// because IsExtension lowercases only its input before comparing.
        /// </summary>
        private static string[] m_pdfList = new string[] { ".pdf", ".pdfa" };
        private static string[] m_tifList = new string[] { ".tif", ".tiff" };
        private static string[] m_jpgList = new string[] { ".jpg", ".jpeg" };
        private static string[] m_txtList = new string[] { ".txt", ".text" };
        private static string[] m_linList = new string[] { ".lin", ".line" };
        private static string[] m_spmList = new string[] { ".spm" };

        /// <summary>
        /// Getter and setter both pass through to the engine's queue limit. No local copy or lock
        /// is kept here.
        /// </summary>
        public virtual uint MaximumJobQueue
        {
            get 
            {
                int num;

                if (m_coreDLL != null) 
                {
                    return m_coreDLL.MaxJobQueue;
                }

                if ((num = m_coreDLL.Log.OutputLog("MaxJobQueue Prop Exception : SoftDSS_E_INVALID_PARAMS")) != 0)
                {
                    throw new SoftDSSException("log output is Error.", num);
                }
                throw new SoftDSSException("Given parameter is not valid.", SoftDSS_E_INVALID_PARAMS);
            }
            set 
            {
                int num;

                // Only limits from 1 to 100 inclusive reach the engine. For example, 0 or 101
                // falls through to the log-and-throw path.
                if (m_coreDLL != null &&  value > 0 && value <= 100)
                {
                    m_coreDLL.MaxJobQueue = value;
                    return;
                }
                // This log-then-throw pattern is used across the class. If OutputLog returns
                // non-zero, the exception carries that log code instead of
                // SoftDSS_E_INVALID_PARAMS, so callers may see either code.
                if ((num = m_coreDLL.Log.OutputLog("MaxJobQueue Prop Exception : SoftDSS_E_INVALID_PARAMS")) != 0)
                {
                    throw new SoftDSSException("log output is Error..", num);
                }
                throw new SoftDSSException("Given parameter is not valid.", SoftDSS_E_INVALID_PARAMS); 
            }
        }

        /// <summary>
        /// Read-only count of jobs the engine currently reports as processing.
        /// </summary>
        public virtual uint ProcessingJobs
        {
            get 
            {
                int num;

                if (m_coreDLL!=null)
	            {
		            return m_coreDLL.ProcessingJobs;
	            }

                if  ((num = m_coreDLL.Log.OutputLog("ProcessingJobs Prop Exception : SoftDSS_E_INVALID_PARAMS"))!=0)
                {
                     throw new SoftDSSException("log output is Error..", num);	
                }
                throw new SoftDSSException("Given parameter is not valid.", SoftDSS_E_INVALID_PARAMS); 
            }
        }

        /// <summary>
        /// Stored only in this object under its own critical section. Any byte value is accepted.
        /// </summary>
        public virtual unsafe byte UseManyCore
        {
            set 
            {
                Module1.EnterCriticalSection(m_pcsUseManyCore);

                m_UseManyCore = value;

                Module1.LeaveCriticalSection(m_pcsUseManyCore);

                return;
            }
            get 
            {
                Module1.EnterCriticalSection(m_pcsUseManyCore);

                byte num = m_UseManyCore;

                Module1.LeaveCriticalSection(m_pcsUseManyCore);

                return num;
            }
        }

        /// <summary>
        /// Accepted range is 1 to 30 inclusive. The value is checked and stored while
        /// m_pcsAppNumber is held.
        /// </summary>
        public virtual unsafe byte AppNumber
        {
            set 
            {
                int num;

                Module1.EnterCriticalSection(m_pcsAppNumber);

                if (value < 1 || value > 30)
                {
                    // The section is left before logging and throwing, so an out-of-range value
                    // does not leave m_pcsAppNumber owned by the throwing thread.
                    Module1.LeaveCriticalSection(m_pcsAppNumber);

                    if ((num = this.m_coreDLL.Log.OutputLog("AppNumber Prop Exception : SoftDSS_E_INVALID_PARAMS")) != 0)
                    {
                        throw new SoftDSSException("log output is Error..", num);
                    }

                    throw new SoftDSSException("Given parameter is not valid.", SoftDSS_E_INVALID_PARAMS);
                }

                m_AppNumber = value;

                Module1.LeaveCriticalSection(m_pcsAppNumber);

                return;
            }
            get 
            {
                Module1.EnterCriticalSection(m_pcsAppNumber);

                byte num = m_AppNumber;

                Module1.LeaveCriticalSection(m_pcsAppNumber);

                return num;
            }
        }

        /// <summary>
        /// Stored locally with no range check. The setter assigns under m_pcsExtraSign.
        /// </summary>
        public virtual unsafe uint ExtraSign
        {
            set 
            {
                Module1.EnterCriticalSection(m_pcsExtraSign);

                m_ExtraSign = value;

                Module1.LeaveCriticalSection(m_pcsExtraSign);

                return;
            }
            get 
            {
                Module1.EnterCriticalSection(m_pcsExtraSign);
                Module1.LeaveCriticalSection(m_pcsExtraSign);

                return m_ExtraSign;
            }
        }

        /// <summary>
        /// Read-only page count reported by the engine.
        /// </summary>
        public virtual uint ProcessingPages
        {
            get 
            {
                int num;

                if (m_coreDLL!=null)
	            {
                    return m_coreDLL.ProcessingPages;
	            }

                if ((num = m_coreDLL.Log.OutputLog("ProcessingPages Prop Exception : SoftDSS_E_INVALID_PARAMS")) != 0)
                {
                    throw new SoftDSSException("log output is Error..", num);
                }
                throw new SoftDSSException("Given parameter is not valid.", SoftDSS_E_INVALID_PARAMS);
            }
        }

        /// <summary>
        /// The engine holds this as an unsigned integer. The getter narrows it to a byte.
        /// </summary>
        public virtual byte UseManyProcess
        {
            get 
            {
                int num;

                if (m_coreDLL != null)
	            {
                    return (byte)m_coreDLL.UseManyProcess; 
	             }  

                if  ((num = m_coreDLL.Log.OutputLog("UseManyProcess Prop Exception : SoftDSS_E_INVALID_PARAMS"))!=0)
                {
                     throw new SoftDSSException("log output is Error..", num);	
                }
                throw new SoftDSSException("Given parameter is not valid.", SoftDSS_E_INVALID_PARAMS);
            }
            set 
            {
                int num;

                // A change is accepted while the engine's current value is 0, or at any time when
                // m_NetFramework40Installed is true. For example, once the engine holds 1 and the
                // flag is false, every later assignment throws.
                if (m_coreDLL != null && ((m_coreDLL.UseManyProcess == 0u) || m_NetFramework40Installed))
	            {
		            m_coreDLL.UseManyProcess = value;
                    return;
	            }
                if ((num = m_coreDLL.Log.OutputLog("UseManyProcess Prop Exception : SoftDSS_E_INVALID_PARAMS")) != 0)
                {
                    throw new SoftDSSException("log output is Error..", num);
                }
                throw new SoftDSSException("Given parameter is not valid.", SoftDSS_E_INVALID_PARAMS);
            }
        }

        /// <summary>
        /// The setter accepts only text whose ANSI bytes all fall in printable ASCII, as checked by
        /// IsAschiiStr. The getter reads the field without entering m_pcsPdfCreator.
        /// </summary>
        public virtual unsafe string PdfCreator
        {
            set 
            {
                int num;

                // The check runs inside the section, and the section is released on both the
                // accept and reject paths before returning or logging.
                Module1.EnterCriticalSection(m_pcsPdfCreator);

                if (IsAschiiStr(value))
                {
                    m_PdfCreator = value;

                    Module1.LeaveCriticalSection(m_pcsPdfCreator);
                    return;
                }
                 
                Module1.LeaveCriticalSection(m_pcsPdfCreator);
                
                if  ((num = m_coreDLL.Log.OutputLog("PdfCreator Prop Exception : SoftDSS_E_INVALID_PARAMS"))!=0)
                {
                     throw new SoftDSSException("log output is Error..", num);	
                }
                throw new SoftDSSException("Given parameter is not valid.", SoftDSS_E_INVALID_PARAMS);
            }
            get 
            {
                return m_PdfCreator;
            }
        }

        /// <summary>
        /// Same printable-ASCII rule and locking pattern as PdfCreator, applied to the producer
        /// string.
        /// </summary>
        public virtual unsafe string PdfProducer
        {
            set 
            {
                int num;

                Module1.EnterCriticalSection(m_pcsPdfProducer);

                if (IsAschiiStr(value))
                {
                    m_PdfProducer = value;

                    Module1.LeaveCriticalSection(m_pcsPdfProducer);
                    return;
                }

                Module1.LeaveCriticalSection(m_pcsPdfProducer);

                if ((num = m_coreDLL.Log.OutputLog("PdfProducer Prop Exception : SoftDSS_E_INVALID_PARAMS")) != 0)
                {
                    throw new SoftDSSException("log output is Error..", num);
                }

                throw new SoftDSSException("Given parameter is not valid.", SoftDSS_E_INVALID_PARAMS);
            }
            get 
            {
                return m_PdfProducer;
            }
        }

        /// <summary>
        /// Any ModePdfCreationDateCode value is stored. Only the setter takes
        /// m_pcsModePdfCreationDate.
        /// </summary>
        public virtual unsafe ModePdfCreationDateCode ModePdfCreationDate
        {
            set 
            {
                Module1.EnterCriticalSection(m_pcsModePdfCreationDate);

                m_ModePdfCreationDate = value;

                Module1.LeaveCriticalSection(m_pcsModePdfCreationDate);

                return;
            }
            get 
            {
                return m_ModePdfCreationDate;
            }
        }

        /// <summary>
        /// Returns the list instance itself, so changes a caller makes to it affect later Language
        /// and LanguageSid validation.
        /// </summary>
        public virtual List<string> SupportedLanguages
        {
            get 
            {
                return m_SupportedLanguages;
            }
        }

        /// <summary>
        /// The getter copies the reference under m_pcsLanguage so a concurrent setter cannot be
        /// observed mid-assignment.
        /// </summary>
        public virtual unsafe string Language
        {
            get 
            {
                Module1.EnterCriticalSection(m_pcsLanguage);

                string str = m_Language;

                Module1.LeaveCriticalSection(m_pcsLanguage);

                return str;
            }
            set 
            {
                int num;

                // Without the no-check flag, the value must equal one of the supported entries
                // under String.Compare, which is culture-sensitive and case-sensitive. For
                // example, "JA" would not match "ja". The lock is taken only for the assignment,
                // not for the search.
                if (!m_fWrapperNoCheck)
                {
                    List<string>.Enumerator enumerator = m_SupportedLanguages.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        if (String.Compare(enumerator.Current, value) == 0)
                        {
                            Module1.EnterCriticalSection(m_pcsLanguage);
                            
                            m_Language = value;

                            Module1.LeaveCriticalSection(m_pcsLanguage);

                            return;
                        }
                    }
                }
                else
                {
                    Module1.EnterCriticalSection(m_pcsLanguage);

                    m_Language = value;

                    Module1.LeaveCriticalSection(m_pcsLanguage);

                    return;
                }

                // Reached only when validation is on and no supported entry matched.
                if ((num = m_coreDLL.Log.OutputLog("Language Prop Exception : SoftDSS_E_INVALID_PARAMS")) != 0)
                {
                    throw new SoftDSSException("log output is Error..", num);
                }

                throw new SoftDSSException("Given parameter is not valid.", SoftDSS_E_INVALID_PARAMS);
            }
        }

        /// <summary>
        /// Validated against the same supported-language list as Language, but stored in a separate
        /// field under its own critical section.
        /// </summary>
        public virtual unsafe string LanguageSid
        {
            get 
            {
                Module1.EnterCriticalSection(m_pcsLanguageSid);

                String str = m_LanguageSid;

                Module1.LeaveCriticalSection(m_pcsLanguageSid);

                return str;
            }
            set 
            {
                int num;

                if (!m_fWrapperNoCheck)
                {
                    List<string>.Enumerator enumerator = m_SupportedLanguages.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        if (String.Compare(enumerator.Current, value) == 0)
                        {
                            Module1.EnterCriticalSection(m_pcsLanguageSid);
                            
                            m_LanguageSid = value;

                            Module1.LeaveCriticalSection(m_pcsLanguageSid);

                            return;
                        }
                    }
                }
                else
                {
                    Module1.EnterCriticalSection(m_pcsLanguageSid);

                    m_LanguageSid = value;

                    Module1.LeaveCriticalSection(m_pcsLanguageSid);

                    return;
                }

                if ((num = m_coreDLL.Log.OutputLog("LanguageSid Prop Exception : SoftDSS_E_INVALID_PARAMS")) != 0)
                {
                    throw new SoftDSSException("log output is Error..", num);
                }

                throw new SoftDSSException("Given parameter is not valid.", SoftDSS_E_INVALID_PARAMS);              
            }
        }

        /// <summary>
        /// The getter and setter both go through m_pcsCommonParams. The setter runs
        /// checkCommonParams before taking the lock, unless m_fWrapperNoCheck skips it.
        /// </summary>
        public virtual unsafe CommonParams Params
        {
            get 
            {
                Module1.EnterCriticalSection(m_pcsCommonParams);

                CommonParams commonParams = m_CommonParams;

                Module1.LeaveCriticalSection(m_pcsCommonParams);

                return commonParams;
            }
            set 
            {
                int num;

                if (m_fWrapperNoCheck || checkCommonParams(value))
                {
                    Module1.EnterCriticalSection(m_pcsCommonParams);

                    m_CommonParams = value;

                    Module1.LeaveCriticalSection(m_pcsCommonParams);

                    return;
                }

                if ((num = m_coreDLL.Log.OutputLog("Params Prop Exception : SoftDSS_E_INVALID_PARAMS")) != 0)
                {
                    throw new SoftDSSException("log output is Error..", num);
                }

                throw new SoftDSSException("Given parameter is not valid.", SoftDSS_E_INVALID_PARAMS);
            }
        }

        /// <summary>
        /// Composite text built once by makeVersionInfo: the wrapper file version followed by the
        /// three engine component versions, separated by newlines.
        /// </summary>
        public virtual System.String Version
        {
            get 
            {
                return m_Version;
            }
        }

        /// <summary>
        /// MethodImplOptions.Synchronized makes each accessor lock on this instance, so concurrent
        /// subscribes and unsubscribes do not lose handlers when combining delegates.
        /// </summary>
        public virtual event ProgressEventHandler ProgressEventHandler
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                myEvent = (ProgressEventHandler)Delegate.Combine(myEvent, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                myEvent = (ProgressEventHandler)Delegate.Remove(myEvent, value);
            }
        }

        protected virtual void raise_ProgressEventHandler(object sender, SoftDSSEventArgs e)
        {
            // The delegate is copied to a local first, so an unsubscribe on another thread between
            // the null check and the call cannot leave a null to invoke.
            ProgressEventHandler handler = myEvent;

            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Returns 0 on success, otherwise an error code. If any log write fails, its non-zero code
        /// replaces whatever status the operation produced.
        /// </summary>
        public virtual int RemovePage(int jobHandler, int targetPageNum)
        {
            int num;
            int result;

            String dt = String.Format("call Remove : {0}\r\n", targetPageNum);

            // The call is logged before the lock is taken. A logging failure returns at once
            // without touching m_pcsIdRequest.
            if ((num = m_coreDLL.Log.OutputLog(dt + "\tJobID[ " + jobHandler.ToString() + "]")) != 0)
            {
                return num;
            }

            unsafe
            {
                Module1.EnterCriticalSection(m_pcsIdRequest);
            }

            // A 0 result from checkAvailableJobId means the job belongs to this instance and can
            // be edited. The engine's removal result then becomes the return value.
            if ((result = checkAvailableJobId(jobHandler)) == 0)
            {
                result = m_coreDLL.jobPageRemove(jobHandler, targetPageNum);

                if ((num = m_coreDLL.Log.OutputLog("return Remove : JobID[ " + jobHandler.ToString() + "]")) != 0)
                {
                    result = num;
                }
            }
            else
            {
                // On a temp-folder error the job is cancelled while the lock is still held. A
                // Windows critical section may be re-entered by the thread that owns it.
                // SoftDSS_E_TEMPFOLDER is returned unless the log write fails.
                if (result == SoftDSS_E_TEMPFOLDER)
                {
                    Cancel(jobHandler);

                    result = ((num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Remove : SoftDSS_E_TEMPFOLDER\r\n\ttemp folder error.")) == 0 ? result : num);
                }
                else
                {
                    // Any other non-zero code from the job check is returned unchanged after
                    // logging.
                    result = ((num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Remove : SoftDSS_E_INVALID_JOBID\r\n\tJobID is unknown.")) == 0 ? result : num);
                }
            }

            unsafe
            {
                Module1.LeaveCriticalSection(m_pcsIdRequest);
            }

            return result;
        }

        /// <summary>
        /// The same-job and two-job paths use different engine calls. Only the two-job path
        /// requires the destination to pass checkOutputExtension.
        /// </summary>
        public virtual int MovePage(int sourceJobHandler, int sourcePageNum, int destinationJobHandler, int destinationPageNum)
        {
            int num;  
            int result;

            string dt = String.Format("call Move \r\n\t{0}\r\n\t{1}\r\n", sourcePageNum, destinationPageNum);

            if ((num = m_coreDLL.Log.OutputLog(dt + "\tsourceJobID[ " + sourceJobHandler.ToString() + "]\r\n" + "\tdestinationJobID[ " + destinationJobHandler.ToString() + "]")) != 0)
            {
                return num;
            }

            unsafe
            {
                Module1.EnterCriticalSection(m_pcsIdRequest);
            }

            // When both handles are the same job, one ID check covers both, and the engine
            // reorders pages within that job.
            if (sourceJobHandler == destinationJobHandler)
            {
                if ((result = checkAvailableJobId(sourceJobHandler)) == 0)
                {
                    result = m_coreDLL.jobPageMove_sameJobId(sourceJobHandler, sourcePageNum, destinationPageNum);

                    if ((num = m_coreDLL.Log.OutputLog("return Move :\r\n JobID[ " + sourceJobHandler.ToString() + "]")) != 0)
                    {
                        result = num;
                    }
                }
                else if (result == SoftDSS_E_TEMPFOLDER)
                {
                    Cancel(sourceJobHandler);

                    result = ((num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Remove : SoftDSS_E_TEMPFOLDER\r\n\ttemp folder error.")) == 0 ? result : num);
                }
                else
                {
                    result = ((num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Move : SoftDSS_E_INVALID_JOBID\r\n\tJobID is unknown.")) == 0 ? result : num);
                }
            }
            else
            {
                // The source is checked first. Each early return below releases m_pcsIdRequest
                // itself, because it skips the common release at the end.
                if ((result = checkAvailableJobId(sourceJobHandler)) == SoftDSS_E_TEMPFOLDER)
                {
                    Cancel(sourceJobHandler);

                    result = (num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Remove : SoftDSS_E_TEMPFOLDER\r\n\ttemp folder error.")) == 0 ? result : num;

                    unsafe
                    {
                        Module1.LeaveCriticalSection(m_pcsIdRequest);
                    }

                    return result;
                }

                if (result != 0)
                {
                    result = (num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Move : SoftDSS_E_INVALID_JOBID\r\n\tsourceJobID is unknown.")) == 0 ? result : num; 

                    unsafe
                    {
                        Module1.LeaveCriticalSection(m_pcsIdRequest);
                    }

                    return result;
                }

                // The destination is checked only after the source passed.
                if ((result = checkAvailableJobId(destinationJobHandler)) == 0)
                {
                    // A destination whose output extension fails checkOutputExtension gets
                    // SoftDSS_E_ADD without calling the engine.
                    if (checkOutputExtension(destinationJobHandler))
                    {
                        result = m_coreDLL.jobPageMove(sourceJobHandler, sourcePageNum, destinationJobHandler, destinationPageNum);

                        if ((num = m_coreDLL.Log.OutputLog("return Move :\r\n sourceJobID[ " + sourceJobHandler.ToString() + "]\r\n" + "destinationJobID[ " + destinationJobHandler.ToString() + "]")) != 0)
                        {
                            result = num;
                        }
                    }
                    else
                    {
                        result = SoftDSS_E_ADD;

                        dt = "!!!!!error!!!!!\r\nreturn Move : SoftDSS_E_ADD\r\n\toutpuFile(jpg) is invalid.";

                        if ((num = m_coreDLL.Log.OutputLog(dt)) != 0)
                        {
                            result = num;
                        }
                    }
                }
                else if (result == SoftDSS_E_TEMPFOLDER)
                {
                    // The job cancelled here is the destination, since it is the one whose check
                    // reported the temp-folder error.
                    Cancel(destinationJobHandler);

                    result = ((num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Remove : SoftDSS_E_TEMPFOLDER\r\n\ttemp folder error.")) == 0 ? result : num);
                }
                else
                {
                    result = ((num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Move : SoftDSS_E_INVALID_JOBID\r\n\tdestinationJobID is unknown.")) == 0 ? result : num);
                }
            }

            unsafe
            {
                Module1.LeaveCriticalSection(m_pcsIdRequest);
            }

            return result;
        }

        /// <summary>
        /// Follows the MovePage flow, except that the same-job path also requires
        /// checkOutputExtension on that job before copying.
        /// </summary>
        public virtual int CopyPage(int sourceJobHandler, int sourcePageNum, int destinationJobHandler, int destinationPageNum)
        {
            int num;
            int result;

            String dt = String.Format("call Copy \r\n\t{0}\r\n\t{1}\r\n", sourcePageNum, destinationPageNum);

            if ((num = m_coreDLL.Log.OutputLog(dt + "\tsourceJobID[ " + sourceJobHandler.ToString() + "]\r\n" + "\tdestinationJobID[ " + destinationJobHandler.ToString() + "]")) != 0)
            {
                return num;
            }

            unsafe
            {
                Module1.EnterCriticalSection(m_pcsIdRequest);
            }

            if (sourceJobHandler == destinationJobHandler)
            {
                if ((result = checkAvailableJobId(sourceJobHandler)) == 0)
                {
                    // Unlike MovePage, a copy inside one job is refused with SoftDSS_E_ADD when
                    // the job's output extension does not pass.
                    if (checkOutputExtension(sourceJobHandler))
                    {
                        result = m_coreDLL.jobPageCopy_sameJobId(sourceJobHandler, sourcePageNum, destinationPageNum);

                        if ((num = m_coreDLL.Log.OutputLog("return Copy :\r\n JobID[ " + sourceJobHandler.ToString() + "]")) != 0)
                        {
                            result = num;
                        }
                    }
                    else
                    {
                        result = SoftDSS_E_ADD;

                        dt = "!!!!!error!!!!!\r\nreturn Copy : SoftDSS_E_ADD\r\n\toutpuFile(jpg) is invalid.";

                        if ((num = m_coreDLL.Log.OutputLog(dt)) != 0)
                        {
                            result = num;
                        }
                    }
                }
                else
                {
                    if (result == SoftDSS_E_TEMPFOLDER)
                    {
                        Cancel(sourceJobHandler);

                        result = ((num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Remove : SoftDSS_E_TEMPFOLDER\r\n\ttemp folder error.")) == 0 ? result : num);
                    }
                    else
                    {
                        result = ((num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Copy : SoftDSS_E_INVALID_JOBID\r\n\tdestinationJobID is unknown.")) == 0 ? result : num);
                    }
                }
            }
            else
            {
                // Same source-then-destination order as MovePage, and each early return releases
                // the lock.
                if ((result = checkAvailableJobId(sourceJobHandler)) == SoftDSS_E_TEMPFOLDER)
                {
                    Cancel(sourceJobHandler);

                    result = (num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Remove : SoftDSS_E_TEMPFOLDER\r\n\ttemp folder error.")) == 0 ? result : num;

                    unsafe
                    {
                        Module1.LeaveCriticalSection(m_pcsIdRequest);
                    }

                    return result;
                }

                if (result != 0)
                {
                    result = (num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Copy : SoftDSS_E_INVALID_JOBID\r\n\tsourceJobID is unknown.")) == 0 ? result : num;

                    unsafe
                    {
                        Module1.LeaveCriticalSection(m_pcsIdRequest);
                    }

                    return result;
                }

                if ((result = checkAvailableJobId(destinationJobHandler)) == 0)
                {
                    if (checkOutputExtension(destinationJobHandler))
                    {
                        result = m_coreDLL.jobPageCopy(sourceJobHandler, sourcePageNum, destinationJobHandler, destinationPageNum);

                        if ((num = m_coreDLL.Log.OutputLog("return Copy :\r\n sourceJobID[ " + sourceJobHandler.ToString() + "]\r\n" + "destinationJobID[ " + destinationJobHandler.ToString() + "]")) != 0)
                        {
                            result = num;
                        }
                    }
                    else
                    {
                        result = SoftDSS_E_ADD;

                        dt = "!!!!!error!!!!!\r\nreturn Copy : SoftDSS_E_ADD\r\n\toutpuFile(jpg) is invalid.";

                        if ((num = m_coreDLL.Log.OutputLog(dt)) != 0)
                        {
                            result = num;
                        }
                    }
                }
                else if (result == SoftDSS_E_TEMPFOLDER)
                {
                    Cancel(destinationJobHandler);

                    result = (num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Remove : SoftDSS_E_TEMPFOLDER\r\n\ttemp folder error.")) == 0 ? result : num;
                }
                else
                {
                    result = (num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Copy : SoftDSS_E_INVALID_JOBID\r\n\tdestinationJobID is unknown.")) == 0 ? result : num;
                }
            }

            unsafe
            {
                Module1.LeaveCriticalSection(m_pcsIdRequest);
            }

            return result;
        }

        /// <summary>
        /// RotateAngle uses 9000 units per quarter turn and must lie in 0 to 35999. It is split
        /// into a quarter-turn Rotation plus a residual skew between -4499 and 4500 before the
        /// engine is called.
        /// </summary>
        public virtual int RotatePage(int jobHandler, int targetPageNum, int RotateAngle)
        {
            int num;
            int result;
            Rotation rotation;
            Int16 skewAngle;

            String dt = String.Format("call Rotate \r\n\t{0}\r\n\t{1}\r\n", targetPageNum, RotateAngle);

            if ((num = m_coreDLL.Log.OutputLog(dt + "\tJobID[ " + jobHandler.ToString() + "]")) != 0)
            {
                return num;
            }

            unsafe
            {
                Module1.EnterCriticalSection(m_pcsIdRequest);
            }

            // The unsigned cast also rejects negative angles, because they become very large
            // values. For example, -1 becomes 4294967295 and goes to the error path after this
            // block.
            if ((uint)RotateAngle <= 35999)
            {
                int wholeQuarters = RotateAngle / 9000;

                int quarterTurns = wholeQuarters;

                // The skew is the remainder after whole quarter turns. For example, 13000 gives 1
                // quarter and a skew of 4000.
                skewAngle = (Int16)(RotateAngle - wholeQuarters * 9000);

                // A remainder above half a quarter rounds up to the next quarter with a negative
                // skew. For example, 14000 gives a remainder of 5000, which becomes a skew of
                // -4000 and 2 quarters.
                if (skewAngle > 4500)
                {
                    skewAngle -= 9000;
                    quarterTurns++;
                }

                // Four quarter turns wrap to 0. For example, 35000 gives 3 quarters and a
                // remainder of 8000, which becomes a skew of -1000 and 4 quarters, so the result
                // is Up.
                quarterTurns = (quarterTurns != 4) ? quarterTurns : 0;

                // The quarter count maps 0 to Up, 1 to Right, 2 to Down and 3 to Left.
                switch (quarterTurns)
                {
                case 0:
                    rotation = Rotation.Rotation_Up;
                    break;
                case 1:
                    rotation = Rotation.Rotation_Right;
                    break;
                case 2:
                    rotation = Rotation.Rotation_Down;
                    break;
                case 3:
                    rotation = Rotation.Rotation_Left;
                    break;
                default:
                    num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Rotate : SoftDSS_E_INVALID_PARAMS\r\n\tucRotation is invalid.");
                    unsafe
                    {
                        Module1.LeaveCriticalSection(m_pcsIdRequest);
                    }

                    return (num == 0) ? SoftDSS_E_INVALID_PARAMS : num;
                }

                dt = String.Format("Setting RotateAngle \r\n\t{0}\r\n\t{1}\r\n", rotation, ((int)skewAngle));

                // The chosen rotation and skew are logged before the job check. A logging failure
                // here releases the lock and returns the log code.
                if ((num = m_coreDLL.Log.OutputLog(dt)) != 0)
                {
                    unsafe
                    {
                        Module1.LeaveCriticalSection(m_pcsIdRequest);
                    }

                    return num;
                }

                // The split rotation and skew go to the engine only after the job ID is confirmed.
                // Temp-folder and unknown-ID errors are handled as in RemovePage.
                if ((result = checkAvailableJobId(jobHandler)) == 0)
                {
                    result = m_coreDLL.jobPageRotate(jobHandler, targetPageNum, rotation, skewAngle);

                    if ((num = m_coreDLL.Log.OutputLog("return Rotate : JobID[ " + jobHandler.ToString() + "]")) != 0)
                    {
                        result = num;
                    }
                }
                else if (result == SoftDSS_E_TEMPFOLDER)
                {
                    Cancel(jobHandler);

                    result = (num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Remove : SoftDSS_E_TEMPFOLDER\r\n\ttemp folder error.")) == 0 ? result : num;
                }
                else
                {
                    result = (num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Rotate : SoftDSS_E_INVALID_JOBID\r\n\tJobID is unknown.")) == 0 ? result : num;
                }

                unsafe
                {
                    Module1.LeaveCriticalSection(m_pcsIdRequest);
                }

                return result;
            }

            // Out-of-range angles return SoftDSS_E_INVALID_PARAMS, or the log code if the log
            // write fails, and release the lock taken earlier.
            num = m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Rotate : SoftDSS_E_INVALID_PARAMS\r\n\tucRotation is invalid.");

            unsafe
            {
                Module1.LeaveCriticalSection(m_pcsIdRequest);
            }

            return (num == 0) ? SoftDSS_E_INVALID_PARAMS : num;
        }

        /// <summary>
        /// Passed straight to the engine without a lock. Only 0 and 1 are accepted.
        /// </summary>
        public virtual byte ucModeMkThumbnailImage
        {
            get 
            {
                return m_coreDLL.ucModeMkThumbnailImage;
            }
            set 
            {
                int num;

                if (value > 1)
                {
                    if ((num = m_coreDLL.Log.OutputLog("ucModeMkThumbnailImage Exception : SoftDSS_E_INVALID_PARAMS")) != 0)
                    {
                        throw new SoftDSSException("log output is Error..", num);
                    }
                    throw new SoftDSSException("Given parameter is not valid.", SoftDSS_E_INVALID_PARAMS);
                }

                m_coreDLL.ucModeMkThumbnailImage = value;
            }
        }

        /// <summary>
        /// Passed straight to the engine. Values up to 60000 are accepted, including 0.
        /// </summary>
        public virtual System.UInt16 usThumbnailImageResolutionX 
        {
            get {
                return m_coreDLL.usThumbnailImageResolutionX;
            }
            set 
            {
                int num;

                if (value > 60000)
                {
                    if ((num = m_coreDLL.Log.OutputLog("usThumbnailImageResolutionX Exception : SoftDSS_E_INVALID_PARAMS")) != 0)
                    {
                        throw new SoftDSSException("log output is Error..", num);
                    }
                    throw new SoftDSSException("Given parameter is not valid.", SoftDSS_E_INVALID_PARAMS);
                }

                m_coreDLL.usThumbnailImageResolutionX = value;
            }
        }

        /// <summary>
        /// Same 0 to 60000 rule as the X resolution.
        /// </summary>
        public virtual System.UInt16 usThumbnailImageResolutionY 
        {
            get 
            {
                return m_coreDLL.usThumbnailImageResolutionY;
            }
            set 
            {
                int num;

                if (value > 60000)
                {
                    if ((num = m_coreDLL.Log.OutputLog("usThumbnailImageResolutionY Exception : SoftDSS_E_INVALID_PARAMS")) != 0)
                    {
                        throw new SoftDSSException("log output is Error..", num);
                    }
                    throw new SoftDSSException("Given parameter is not valid.", SoftDSS_E_INVALID_PARAMS);
                }

                m_coreDLL.usThumbnailImageResolutionY = value;
            }
        }

        /// <summary>
        /// Passed straight to the engine. The accepted range is 32 to 8192 inclusive.
        /// </summary>
        public virtual System.UInt16 usThumbnailImageMaxWidth 
        {
            get 
            {
                return m_coreDLL.usThumbnailImageMaxWidth;
            }
            set 
            {
                int num;

                if ((value < 32) || (value > 8192))
                {
                    if ((num = m_coreDLL.Log.OutputLog("usThumbnailImageMaxWidth Exception : SoftDSS_E_INVALID_PARAMS")) != 0)
                    {
                        throw new SoftDSSException("log output is Error..", num);
                    }
                    throw new SoftDSSException("Given parameter is not valid.", SoftDSS_E_INVALID_PARAMS);
                }

                m_coreDLL.usThumbnailImageMaxWidth = value;
            }
        }

        /// <summary>
        /// Same 32 to 8192 range as the maximum width.
        /// </summary>
        public virtual System.UInt16 usThumbnailImageMaxHeight 
        {
            get 
            {
                return m_coreDLL.usThumbnailImageMaxHeight;
            }
            set 
            {
                int num;

                if ((value < 32) || (value > 8192))
                {
                    if ((num = m_coreDLL.Log.OutputLog("usThumbnailImageMaxHeight Exception : SoftDSS_E_INVALID_PARAMS")) != 0)
                    {
                        throw new SoftDSSException("log output is Error..", num);
                    }
                    throw new SoftDSSException("Given parameter is not valid.", SoftDSS_E_INVALID_PARAMS);
                }

                m_coreDLL.usThumbnailImageMaxHeight = value;
            }
        }

        /// <summary>
        /// Each read fetches the limit again from Module1 and stores it in the engine's
        /// m_ProcessMaxPage field before returning it, so the cached field is refreshed as a side
        /// effect.
        /// </summary>
        public virtual int ProcessMaxPage
        {
            get 
            {
                m_coreDLL.m_ProcessMaxPage = Module1.SoftDssApp_GetProcessMaxPage();

                return m_coreDLL.m_ProcessMaxPage;
            }
        }

        /// <summary>
        /// Both branches run clearSoftDSS, so an explicit dispose and a finalizer-driven dispose
        /// release the same resources.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected unsafe virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                clearSoftDSS();
            }
            else
            {
                clearSoftDSS();
            }
        }

        /// <summary>
        /// Suppressing finalization after the explicit release keeps the finalizer from running
        /// clearSoftDSS again for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs clearSoftDSS when the object is collected without being disposed.
        /// </summary>
        ~SoftDSS()
        {
            clearSoftDSS();
        }

        /// <summary>
        /// Allocates a native block with Module1's new and initializes it as a critical section.
        /// Each pointer returned must later go through delCriticalSection to be deleted and freed.
        /// </summary>
        unsafe private _RTL_CRITICAL_SECTION* initCriticalSection()
        {
            _RTL_CRITICAL_SECTION* cs = (_RTL_CRITICAL_SECTION*)Module1.@new(24);

            Module1.InitializeCriticalSection(cs);

            return cs;
        }

        /// <summary>
        /// Null pointers are skipped, so teardown can run on fields whose sections were never
        /// created. The section is deleted before its memory is freed.
        /// </summary>
        unsafe private void delCriticalSection(_RTL_CRITICAL_SECTION* pcs)
        {
            if (pcs != null)
            {
                Module1.DeleteCriticalSection(pcs);
                Module1.delete((void*)pcs);
            }
        }

        /// <summary>
        /// Splits the engine's language text on CRLF, CR or LF and drops empty pieces. For example,
        /// "ja\r\nen\n" becomes ["ja", "en"]. If the engine returns an empty string, no list is
        /// created and the field keeps its previous value.
        /// </summary>
        private void makeSupportedLanguages()
        {
            int i;
            String language = m_coreDLL.SupportedLanguage();
            String[] languageLines;

            if (language.Length > 0)
            {
                m_SupportedLanguages = new List<string>();
                                
                if ((languageLines = language.Split(new String[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries)) != null)
                {
                    for (i = 0; i < languageLines.Length; i++)
                    {
                        m_SupportedLanguages.Add(languageLines[i]);
                    }
                }               
            }
        }

        /// <summary>
        /// Builds m_Version and decides m_fWrapperVersionCheck by comparing version fields split on
        /// "." and ",".
        /// </summary>
        private void makeVersionInfo()
        {
            String[] inHandlerFields;
            String[] mainFields;
            String[] outGenFields;
            String separator;
            String[] wrapperFields;
            String mainVersion;
            String inHandlerVersion;
            String outGenVersion;

            // The wrapper's own version is read from the file of the executing assembly.
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);

            mainVersion = m_coreDLL.MainVersion();
            inHandlerVersion = m_coreDLL.InHandlerVersion();
            outGenVersion = m_coreDLL.OutGenVersion();

            separator = "\n";

            m_Version = "SoftDSS Wrapper ver.  " + versionInfo.FileVersion + separator + mainVersion + separator + inHandlerVersion + separator + outGenVersion;

            // Cleared first, so any mismatch below leaves the check false.
            m_fWrapperVersionCheck = false;

            mainFields = mainVersion.Split(new String[] { ".", "," }, StringSplitOptions.RemoveEmptyEntries);

            inHandlerFields = inHandlerVersion.Split(new String[] { ".", "," }, StringSplitOptions.RemoveEmptyEntries);

            outGenFields = outGenVersion.Split(new String[] { ".", "," }, StringSplitOptions.RemoveEmptyEntries);

            // Fields 1 and 2 must match across all three component strings after trimming. Each
            // string therefore needs at least three fields, or the indexing throws
            // IndexOutOfRangeException.
            if ((String.Compare(mainFields[1].Trim(), inHandlerFields[1].Trim()) == 0) && (String.Compare(inHandlerFields[1].Trim(), outGenFields[1].Trim()) == 0) && (String.Compare(mainFields[2].Trim(), inHandlerFields[2].Trim()) == 0)
                && (String.Compare(inHandlerFields[2].Trim(), outGenFields[2].Trim()) == 0))
            {
                wrapperFields = versionInfo.FileVersion.Split(new String[] { ".", "," }, StringSplitOptions.RemoveEmptyEntries);

                // The wrapper's first two version fields must equal the main component's fields 1
                // and 2. For example, main "Core, 3.2.1" splits to "Core", " 3", "2", "1", which
                // matches a wrapper version of 3.2.0.0.
                if ((String.Compare(wrapperFields[0].Trim(), mainFields[1].Trim()) == 0) && (String.Compare(wrapperFields[1].Trim(), mainFields[2].Trim()) == 0))
                {
                    m_fWrapperVersionCheck = true;
                }
            }
        }

        /// <summary>
        /// Returns true only when every listed field is in range: compression 15 to 75, cropping
        /// mode 1 to 9, each of the four over-size crop offsets -64 to 64, both level and density
        /// at most 100, and the meaning-indicator level 1 to 12.
        /// </summary>
        private bool checkCommonParams(CommonParams commParams)
        {
            if (commParams.ucModeCicComp >= 15 && commParams.ucModeCicComp <= 75 && commParams.ucModeCropping >= 1 && commParams.ucModeCropping <= 9 
                && commParams.sValOverSizeUpCrop >= -64 && commParams.sValOverSizeUpCrop <= 64 
                && commParams.sValOverSizeLeftCrop >= -64 && commParams.sValOverSizeLeftCrop <= 64 
                && commParams.sValOverSizeDownCrop >= -64 && commParams.sValOverSizeDownCrop <= 64 
                && commParams.sValOverSizeRightCrop >= -64 && commParams.sValOverSizeRightCrop <= 64 
                && commParams.ucLevelSettingMvBps <= 100 && commParams.ucDensitySettingMvBps <= 100 
                && commParams.ucLevelSidMeaningIndicator >= 1 && commParams.ucLevelSidMeaningIndicator <= 12)
            {

                return true;
            }

            return false;
        }

        /// <summary>
        /// The checks are nested and every one must pass: paper size at most 30, priority at most
        /// 4, skew within ±4500, all eight ROI corner coordinates within ±10000000, over-size crop
        /// ratio within ±2000, and at most 100 marker areas.
        /// </summary>
        private bool checkInputParams(InputParams inParams)
        {
            if (inParams.ucPaperSizeFitCrop <= 30)
            {
                if (inParams.uiJobPriority <= 4)
                {
                    if (inParams.sSkewAngleIn >= -4500 && inParams.sSkewAngleIn <= 4500 
                        && inParams.Sbc.iROITL_X >= -10000000 && inParams.Sbc.iROITL_X <= 10000000
                        && inParams.Sbc.iROITL_Y >= -10000000 && inParams.Sbc.iROITL_Y <= 10000000
                        && inParams.Sbc.iROITR_X >= -10000000 && inParams.Sbc.iROITR_X <= 10000000 
                        && inParams.Sbc.iROITR_Y >= -10000000 && inParams.Sbc.iROITR_Y <= 10000000
                        && inParams.Sbc.iROIBR_X >= -10000000 && inParams.Sbc.iROIBR_X <= 10000000 
                        && inParams.Sbc.iROIBR_Y >= -10000000 && inParams.Sbc.iROIBR_Y <= 10000000
                        && inParams.Sbc.iROIBL_X >= -10000000 && inParams.Sbc.iROIBL_X <= 10000000 
                        && inParams.Sbc.iROIBL_Y >= -10000000 && inParams.Sbc.iROIBL_Y <= 10000000
                        && inParams.Sbc.iOverSizeCropRatio >= -2000 && inParams.Sbc.iOverSizeCropRatio <= 2000 
                        && inParams.Marker.MaximumMarkerAreaNumber <= 100)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }

            return false;
        }

        /// <summary>
        /// Returns true when the lowercased ext equals any entry in list. For example, ".PDF"
        /// matches m_pdfList but "pdf" does not, because the entries include the dot. An empty list
        /// gives false.
        /// </summary>
        private bool IsExtension(string ext, string[] list)
        {
            int i;
            bool result;

            result = false;
            if (list.Length > 0)
            {
                for (i = 0; i < list.Length; i++)
                {
                    String cur = list[i];
                    // ToLower uses the current culture, and the lowercased input is compared to
                    // each entry in turn. The loop does not stop at the first match.
                    Int32 num = String.Compare(ext.ToLower(), cur) != 0 ? 0 : 1;
                    result |= num!= 0;
                }
            }

            return result;
        }

        /// <summary>
        /// A string equal to a single NUL character is accepted without scanning. An empty string
        /// also returns true, since its scan loop runs zero times.
        /// </summary>
        private unsafe bool IsAschiiStr(string src)
        {
            bool result;
            
            sbyte* ptr;                       
            uint num;                           
            uint length;

            result = true;

            if (src.CompareTo("\0") != 0)
            {
                // The text is converted to a NUL-terminated ANSI copy in unmanaged memory. This
                // memory is freed after the scan on both the success and failure paths.
                System.IntPtr iptr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(src);

                ptr = (sbyte*)iptr.ToPointer();

                length = 0;
                while (ptr[length] != 0)
                {
                    length++;
                }

                for (num = 0; num < length; num++)
                {
                    sbyte ch = ptr[num];

                    // Bytes are read as signed, so any byte of 128 or above is negative and fails
                    // the below-32 test. Only bytes 32 to 126 pass.
                    if ((ch < 32) || (126 < ch))
                    {
                        result = false;
                        break;
                    }
                }

                System.Runtime.InteropServices.Marshal.FreeHGlobal(iptr);
            }

            return result;
        }
        
        /// <summary>
        /// Formats every CommonParams field as a multi-line log block. The fit-crop position is
        /// shown by its FitCropInPosition enum name instead of its number.
        /// </summary>
        private String CommonParamsToString(CommonParams commonParams)
        {
            return String.Format("CommonParams---\r\n\t  ucModeCicComp[{0}]\r\n\t  ucModeCropping[{1}]\r\n\t  sValOverSizeUpCrop[{2}]\r\n\t  sValOverSizeLeftCrop[{3}]\r\n\t  sValOverSizeDownCrop[{4}]\r\n\t  sValOverSizeRightCrop[{5}]\r\n\t  ucValEdgeDetectionThreshold[{6}]\r\n\t  ucFitCropInPosition[{7}]\r\n\t  ucLevelSidMeaningIndicator[{8}]\r\n\t  ucLevelSettingMvBps[{9}]\r\n\t  ucDensitySettingMvBps[{10}]\r\n\t  ucvalSidTxtColorRed[{11}]\r\n\t  ucvalSidTxtColorGreen[{12}]\r\n\t  ucvalSidTxtColorBlue[{13}]\r\n\t  uiExtraCommonSign[{14}]\r\n\t---------------",
                new object[] { commonParams.ucModeCicComp, commonParams.ucModeCropping, commonParams.sValOverSizeUpCrop, commonParams.sValOverSizeLeftCrop, commonParams.sValOverSizeDownCrop, commonParams.sValOverSizeRightCrop, commonParams.ucValEdgeDetectionThreshold, ((FitCropInPosition)commonParams.ucFitCropInPosition).ToString(), commonParams.ucLevelSidMeaningIndicator, commonParams.ucLevelSettingMvBps, commonParams.ucDensitySettingMvBps, commonParams.ucValSidTxtColorRed, commonParams.ucValSidTxtColorGreen, commonParams.ucValSidTxtColorBlue, commonParams.uiExtraCommonSign });

        }

        /// <summary>
        /// Formats the input parameters for logging, showing mode and marker fields by their enum
        /// names. An EmbInfoStrings value equal to a single NUL is written as the two visible
        /// characters \0.
        /// </summary>
        private String InputParamsToString(InputParams inputParams)
        {
            return String.Format("InputParams---\r\n\t  m_modeFunc[{0}]\r\n\t  ucModeCicFunc[{1}]\r\n\t  ucModeSidFunc[{2}]\r\n\t  ucModeMvFunc[{3}]\r\n\t  ucModeSidIq[{4}]\r\n\t  ucPaperSizeFitCrop[{5}]\r\n\t  uiModePdf[{6}]\r\n\t  uiJobPriority[{7}]\r\n\t  EmbInfoStrings[{8}]\r\n\t  uiExtraInputSign[{9}]\r\n\t  ucModeSbCFunc[{10}]\r\n\t  ucRotation[{11}]\r\n\t  sSkewAngleIn[{12}]\r\n\t  Sbc.HQLevel[{13}]\r\n\t  Sbc.OutColor[{14}]\r\n\t  Sbc.Target[{15}]\r\n\t  Sbc.ROIPosition[{16}]\r\n\t  Sbc.iROITL_X[{17}]\r\n\t  Sbc.iROITL_Y[{18}]\r\n\t  Sbc.iROITR_X[{19}]\r\n\t  Sbc.iROITR_Y[{20}]\r\n\t  Sbc.iROIBR_X[{21}]\r\n\t  Sbc.iROIBR_Y[{22}]\r\n\t  Sbc.iROIBL_X[{23}]\r\n\t  Sbc.iROIBL_Y[{24}]\r\n\t  Sbc.iValOverSizeCropRatio[{25}]\r\n\t  Sbc.ucModeTextNoiseEnhance[{26}]\r\n\t  DeviceInfo.Model[{27}]\r\n\t  DeviceInfo.Version[{28}]\r\n\t  DeviceInfo.BuildID[{29}]\r\n\t  ucModeMarkerFunc[{30}]\r\n\t  Marker.Shape[{31}]\r\n\t  Marker.Color[{32}]\r\n\t  Marker.CropMode[{33}]\r\n\t  Marker.RemoveTarget[{34}]\r\n\t  Marker.OutputMarkerLayer[{35}]\r\n\t  Marker.FillColor[{36}]\r\n\t  Marker.MaximumMarkerAreaNumber[{37}]\r\n\t--------------",
                new object[] { ((FunctionMode)inputParams.modeFunc).ToString(), ((CompressionMode)inputParams.ucModeCicFunc).ToString(), ((TranslationMode)inputParams.ucModeSidFunc).ToString(), ((BPSMode)inputParams.ucModeMvFunc).ToString(), ((ACSMode)inputParams.ucModeIq).ToString(), inputParams.ucPaperSizeFitCrop, inputParams.uiModePdf.ToString(), inputParams.uiJobPriority.ToString(), inputParams.EmbInfoStrings.CompareTo("\0") != 0 ? inputParams.EmbInfoStrings : "\\0", inputParams.uiExtraInputSign.ToString(), ((ModeSbCFunc)inputParams.ucModeSbCFunc).ToString(), ((Rotation)inputParams.ucRotation).ToString(), inputParams.sSkewAngleIn.ToString(), ((SbCHQLevel)inputParams.Sbc.HQLevel).ToString(), ((SbCOutColor)inputParams.Sbc.OutColor).ToString(), ((SbCTarget)inputParams.Sbc.Target).ToString(), ((SbCROIPosition)inputParams.Sbc.ROIPosition).ToString(), inputParams.Sbc.iROITL_X.ToString(), inputParams.Sbc.iROITL_Y.ToString(), inputParams.Sbc.iROITR_X.ToString(), inputParams.Sbc.iROITR_Y.ToString(), inputParams.Sbc.iROIBR_X.ToString(), inputParams.Sbc.iROIBR_Y.ToString(), inputParams.Sbc.iROIBL_X.ToString(), inputParams.Sbc.iROIBL_Y.ToString(), inputParams.Sbc.iOverSizeCropRatio.ToString(), ((SbCTextNoiseEnhancement)inputParams.Sbc.TextNoiseEnhancement).ToString(), inputParams.DeviceInfo.Model, inputParams.DeviceInfo.Version, inputParams.DeviceInfo.BuildID, ((ModeMarkerFunc)inputParams.ucModeMarkerFunc).ToString(), ((MarkerShape)inputParams.Marker.Shape).ToString(), ((MarkerColor)inputParams.Marker.Color).ToString(), ((MarkerCropMode)inputParams.Marker.CropMode).ToString(), ((MarkerRemoveTarget)inputParams.Marker.RemoveTarget).ToString(), ((MarkerOutputMarkerLayer)inputParams.Marker.OutputMarkerLayer).ToString(), ((MarkerFillColor)inputParams.Marker.FillColor).ToString(), inputParams.Marker.MaximumMarkerAreaNumber.ToString() });

        }

        /// <summary>
        /// Builds a log block of the settings held outside the parameter structures. It reads the
        /// engine's versions and counters directly and the local fields without taking their
        /// critical sections.
        /// </summary>
        private String noStructrueToString()
        {
            return String.Format("no Structrue---\r\n\t  SupportedLanguages[{0}]\r\n\t  Language[{1}]\r\n\t  LanguageSid[{2}]\r\n\t  MainVersion[{3}]\r\n\t  OutGenVersion[{4}]\r\n\t  InHandlerVersion[{5}]\r\n\t  MaximumJobQueue[{6}]\r\n\t  ProcessingJobs[{7}]\r\n\t  ProcessingPages[{8}]\r\n\t  UseManyCore[{9}]\r\n\t  UseManyProcess[{10}]\r\n\t  AppNumber[{11}]\r\n\t  PdfCreator[{12}]\r\n\t  PdfProducer[{13}]\r\n\t  ModePdfCreationDate[{14}]\r\n\t  ExtraSign[{15}]\r\n\t  ucModeMkThumbnailImage[{16}]\r\n\t  usThumbnailImageResolutionX[{17}]\r\n\t  usThumbnailImageResolutionY[{18}]\r\n\t  usThumbnailImageMaxWidth[{19}]\r\n\t  usThumbnailImageMaxHeight[{20}]\r\n\t---------------",
                new object[] { String.Join(",", m_SupportedLanguages.ToArray()), m_Language, m_LanguageSid, m_coreDLL.MainVersion(), m_coreDLL.OutGenVersion(), m_coreDLL.InHandlerVersion(), m_coreDLL.MaxJobQueue, m_coreDLL.ProcessingJobs, m_coreDLL.ProcessingPages, m_UseManyCore, m_coreDLL.UseManyProcess, m_AppNumber, m_PdfCreator.CompareTo("\0") != 0 ? m_PdfCreator : "\\0", m_PdfProducer.CompareTo("\0") != 0 ? m_PdfProducer : "\\0", m_ModePdfCreationDate, m_ExtraSign, m_coreDLL.ucModeMkThumbnailImage, m_coreDLL.usThumbnailImageResolutionX, m_coreDLL.usThumbnailImageResolutionY, m_coreDLL.usThumbnailImageMaxWidth, m_coreDLL.usThumbnailImageMaxHeight });

        }

        /// <summary>
        /// Releases resources through the same clearSoftDSS path as Dispose.
        /// </summary>
        private void OnDestroy()
        {
            clearSoftDSS();
        }

        /// <summary>
        /// Shares the clearSoftDSS release path with the finalizer and Dispose.
        /// </summary>
        private void OnFinalize()
        {
            clearSoftDSS();
        }
    }
}
