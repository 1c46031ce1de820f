/*
 * Wraps the generated SOAP client `mfpInterface` for one device address and offers cloning-data
 * export and import, firmware update requests, sim data capture, job log reads and power
 * management. Each instance operation first runs the same cancel check, calls the device, and
 * turns failures into MfpIfException with a FaultCode and a retry hint. Depending on the static
 * HandleThrowable, it then rethrows or swallows the exception and returns a fallback value. Static
 * dictionaries keyed by the device address string are shared by all instances and by the static
 * Notify/Get/Complete methods. Those methods let service-side callbacks hand status, wait signals
 * and file paths back to the instance that started the work.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using JaltaVia.mfpif;

namespace JaltaVia
{
    /// <summary>
    /// Provide an implementation of IMfpifWrapper interface.
    /// </summary>
    public class MfpIfWrapperImpl : IMfpifWrapper
    {
        /// <summary>
        /// Backing field for HandleThrowable. Because it is static, one setting governs every
        /// instance and thread. When it is false, the outermost catch of each operation drops the
        /// exception, so the caller only sees null, false or the current ResultCode.
        /// </summary>
        protected static bool _handleThorwable = false;
        /// <summary>
        /// Specify the policy with which is handled for exception.
        /// When this parameter is true, the instance throws the exceptions that were issued internally. Otherwise the exception are handled.
        /// </summary>
        /// <remarks>default is false.</remarks>
        public static bool HandleThrowable
        {
            get { return _handleThorwable; }
            set { _handleThorwable = value; }
        }

        /// <summary>
        /// Latest UpdateStatus per device address. Only the UpdateStatus setter creates entries.
        /// NotifyUpdateStatus overwrites an entry only when its requestid equals an address that is
        /// already present.
        /// </summary>
        protected static Dictionary<string, UpdateStatus> statusDictionary = new Dictionary<string, UpdateStatus>();  //IPaddress=>UpdateStatus
        /// <summary>
        /// Firmware file path per device address. The presence of an entry also acts as a lock that
        /// allows one firmware update per address across all instances. RequestUpdate adds the
        /// entry, and CompleteFirmData, Cancel or a failed request remove it.
        /// </summary>
        protected static Dictionary<string, string> firmdataDictionary = new Dictionary<string, string>();  //IPAddress=>Firmdata Path
        /// <summary>
        /// Destination folder per address for an in-progress SimData. It holds null while the
        /// folder is being chosen and is removed by NotifySimData or by SimData's finally block.
        /// </summary>
        protected static Dictionary<string, string> simdataDictionary = new Dictionary<string, string>();          //IPAddress=>SimData path
        /// <summary>
        /// ManualReset handle per address that SimData waits on and NotifySimData sets. Its
        /// presence also rejects a second SimData for the same address from any instance.
        /// </summary>
        protected static Dictionary<string, EventWaitHandle> simdataWaitDictionary = new Dictionary<string, EventWaitHandle>();    //IPAddress=>EventWaitHandle
        /// <summary>
        /// Caller-supplied handle per address, stored through UpdateStatusEvent, which
        /// NotifyUpdateStatus and Cancel set to wake a waiter.
        /// </summary>
        protected static Dictionary<string, EventWaitHandle> updateWaitDictionary = new Dictionary<string, EventWaitHandle>();    //IPAddress=>EventWaitHandle
        protected DeviceProperties deviceinfo;
        protected string workpath;
        protected string servicepath;  //Service path
        /// <summary>
        /// Created by createMfpif in every constructor chain. The four-argument constructor later
        /// replaces its Url through updateMfpif.
        /// </summary>
        private mfpif.mfpInterface mfpif;

        /// <summary>
        /// Two-step cancellation: Cancel sets bTryCanceled, and the next finally block or
        /// UpdateStatus getter that runs sets bCanceled. The next operation to start sees both
        /// flags true, clears them and proceeds. If it sees only bTryCanceled, it throws "Canceled
        /// by user".
        /// </summary>
        private bool bTryCanceled;
        private bool bCanceled;
        /// <summary>
        /// Record whether this instance owns the shared firmware or sim entries, so Cancel and
        /// Terminate only touch work this instance started.
        /// </summary>
        private bool bFirmUpdateStarted;
        private bool bSimDataStarted;

        /// <summary>
        /// servicepath stays null here, so SimDataUri, FirmDataUri and UpdateStatusUri all return
        /// null until a service path is given.
        /// </summary>
        public MfpIfWrapperImpl(DeviceProperties device)
        {
            this.servicepath = null;
            this.deviceinfo = device;
            createMfpif(device);
        }

        public MfpIfWrapperImpl(DeviceProperties device, Uri servicePath)
            : this(device)
        {
            if (servicePath.AbsoluteUri.EndsWith("/"))
            {
                this.servicepath = servicePath.AbsoluteUri;
            }
            else
            {
                this.servicepath = servicePath.AbsoluteUri + "/";
            }
        }

        public MfpIfWrapperImpl(DeviceProperties device, Uri servicePath, string workPath)
            : this(device, servicePath)
        {
            //Create the working directory if it doesn't exist.
            lock (GetType())
            {
                // Locking on the runtime type serializes the exists-then-create check among all
                // instances of this class. If creation fails while HandleThrowable is false, the
                // error is ignored and the path is still stored below.
                if (!Directory.Exists(workPath))
                {
                    try
                    {
                        Directory.CreateDirectory(workPath);
                    }
                    catch (Exception ex)
                    {
                        if (MfpIfWrapperImpl.HandleThrowable)
                        {
                            throw new MfpIfException(FaultCode.FileSystemError, false, ex.Message, ex);
                        }
                    }
                }
            }
            // The setter appends a trailing backslash, so later code can concatenate file names
            // onto it directly.
            this.WorkPath = workPath;
        }

        public MfpIfWrapperImpl(DeviceProperties device, Uri servicePath, string workPath, SecurityType type)
            : this(device, servicePath, workPath)
        {
            // Runs after the base constructors, so the http URL set by createMfpif is overwritten
            // according to the security type.
            updateMfpif(type);
        }

        protected UpdateStatus UpdateStatus
        {
            // Besides reading the status, the getter is a cancel observation point. With a cancel
            // pending, it removes this address's entry and returns null, and its finally block
            // sets bCanceled even when no entry exists. The next operation can then reset the
            // flags.
            get
            {
                lock (statusDictionary)
                {
                    try
                    {
                        if (statusDictionary.ContainsKey(deviceinfo.Address))
                        {
                            if (bTryCanceled)
                            {
                                statusDictionary.Remove(deviceinfo.Address);
                                return null;
                            }
                            return statusDictionary[deviceinfo.Address];
                        }
                    }
                    finally
                    {
                        if (bTryCanceled) bCanceled = true;
                    }
                    return null;
                }
            }
            set
            {
                lock (statusDictionary)
                {
                    statusDictionary[deviceinfo.Address] = value;
                }
            }
        }

        protected string WorkPath
        {
            get
            {
                // Lazily falls back to the folder of the executing assembly. CodeBase is a file
                // URI, so LocalPath converts it to a file-system path before the directory name is
                // taken. The lock makes the null check and assignment one step.
                lock (this)
                {
                    if (workpath == null)
                    {
                        //Create the default working directory.
                        string exepath = Assembly.GetExecutingAssembly().CodeBase;
                        exepath = new Uri(exepath).LocalPath;
                        workpath = Path.GetDirectoryName(exepath) + "\\";
                    }
                }
                return workpath;
            }
            set
            {
                lock (this)
                {
                    // Guarantees a trailing backslash. For example, "C:\work" is stored as
                    // "C:\work\", while "C:\work\" is stored unchanged.
                    if (value.EndsWith("\\"))
                        workpath = value;
                    else
                        workpath = value + "\\";
                }
            }
        }

        protected string SimDataUri
        {
            // All three Uri properties append a fixed page name to servicepath and return null
            // when no service path was configured.
            get
            {
                if (servicepath != null)
                {
                    return servicepath + "SimDataReceiver.aspx";
                }
                return null;
            }
        }

        protected string FirmDataUri
        {
            get
            {
                if (servicepath != null)
                {
                    return servicepath + "FirmData.aspx";
                }
                return null;
            }
        }

        protected string UpdateStatusUri
        {
            get
            {
                if (servicepath != null)
                {
                    return servicepath + "UpdateStatus.asmx";
                }
                return null;
            }
        }

        /// <summary>
        /// Operations call through this property, so replacing the client here redirects every
        /// later call.
        /// </summary>
        public JaltaVia.mfpif.mfpInterface Mfpif
        {
            get { return mfpif; }
            set { mfpif = value; }
        }

        private bool OnRemoteCertificateValidationCallback(
             System.Object sender,
             X509Certificate certificate,
             X509Chain chain,
             SslPolicyErrors sslPolicyErrors)
        {
            // Accepts the server certificate only when there are no SSL policy errors. Any name
            // mismatch, chain problem or missing certificate returns false, and the HTTPS request
            // fails.
            if (sslPolicyErrors.Equals(SslPolicyErrors.None))
            {
                // SSL connection has no policy errors and is OK.
                return true;
            }
            else
            {
                return false;
            }
        }

        private void createMfpif(DeviceProperties device)
        {
            mfpif = new JaltaVia.mfpif.mfpInterface();
            try
            {
                mfpif.Url = new Uri("http://" + device.Address + "/mfpif-service").AbsoluteUri;
            }
            catch (Exception ex)
            {
                if (MfpIfWrapperImpl.HandleThrowable)
                {
                    throw new MfpIfException(FaultCode.InvalidArgument, false, ex.Message, ex);
                }
            }
        }

        private void updateMfpif(SecurityType type)
        {
            try
            {
                // PlainHttp uses http and every other SecurityType uses https. Only Encrypted
                // installs the certificate callback.
                if (type == SecurityType.PlainHttp)
                {
                    mfpif.Url = new Uri("http://" + deviceinfo.Address + "/mfpif-service").AbsoluteUri;
                }
                else
                {
                    mfpif.Url = new Uri("https://" + deviceinfo.Address + "/mfpif-service").AbsoluteUri;
                }
                if (type == SecurityType.Encrypted)
                {
                    // ServicePointManager's callback is process-wide. Once set, it applies to
                    // every HTTPS request in the application domain, not only to this device.
                    ServicePointManager.ServerCertificateValidationCallback =
                       new RemoteCertificateValidationCallback(OnRemoteCertificateValidationCallback);
                }
            }
            catch (Exception ex)
            {
                if (MfpIfWrapperImpl.HandleThrowable)
                {
                    throw new MfpIfException(FaultCode.InvalidArgument, false, ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Asks the device to export the given categories and receives a download URI. It streams
        /// that download into WorkPath under a timestamped unique name and returns the saved file
        /// path.
        /// </summary>
        public string ExportData(DeviceCloningData category, string password)
        {
            try
            {
                // Cancel check shared by every operation. A cancel that was already observed
                // (bCanceled) is cleared so this call can run; an unobserved one aborts it.
                lock (this)
                {
                    if (bTryCanceled)
                    {
                        if (bCanceled)
                        {
                            bTryCanceled = false;
                            bCanceled = false;
                        }
                        else
                        {
                            //Cancel.
                            throw new MfpIfException(FaultCode.NotAvailable, false, "Canceled by user");
                        }
                    }
                }
                string passwd = password;
                // Passwords of four or fewer characters, including an empty string, are sent as
                // null. A null password throws NullReferenceException here, which reaches the
                // outer catch without being wrapped.
                if (password.Length <= 4)
                    passwd = null;

                // Rejects a null wrapper, a null list or an empty list before any network traffic
                // happens.
                if (category == null || category.category == null || category.category.Count == 0)
                {
                    throw new MfpIfException(FaultCode.InvalidArgument, false, "Parameter Error");
                }
                mfpif.ResultCode result = JaltaVia.mfpif.ResultCode.unknownerror;
                string datauri = "";
                try
                {
                    // Checkpoint so a Cancel that arrives after the start check still stops the
                    // call before the device is contacted.
                    if (bTryCanceled)
                    {
                        //Cancel.
                        throw new MfpIfException(FaultCode.NotAvailable, false, "Canceled by user");
                    }
                    result = Mfpif.exportData(category.category.ToArray(), passwd, out datauri);
                }
                catch (System.Web.Services.Protocols.SoapException soap)
                {
                    // SOAP faults mean the device rejected the request and are reported as
                    // non-retryable InvalidArgument. Transport errors in the catch below are
                    // reported as retryable NetworkError.
                    throw new MfpIfException(FaultCode.InvalidArgument, false, soap.Message, soap);
                }
                catch (Exception ex)
                {
                    throw new MfpIfException(FaultCode.NetworkError, true, ex.Message, ex);
                }
                // Any ResultCode other than ok skips the download and ends in the retryable
                // "Device error" at the else branch.
                if (result == JaltaVia.mfpif.ResultCode.ok)
                {
                    try
                    {
                        if (bTryCanceled)
                        {
                            //Cancel.
                            throw new MfpIfException(FaultCode.NotAvailable, false, "Canceled by user");
                        }
                        string savedir = WorkPath;
                        string savepath = null;
                        FileStream file = null;
                        WebRequest req = System.Net.WebRequest.Create(new Uri(datauri));
                        // The timeout is in milliseconds: 6,000,000 ms is 100 minutes, which
                        // allows for large exports.
                        req.Timeout = 6000000;
                        WebResponse res = req.GetResponse();
                        Stream stream = res.GetResponseStream();

                        if (stream != null)
                        {
                            try
                            {
                                // The name comes from a quoted name parameter in Content-Type. For
                                // example, `application/zip; name="data.zip"` takes the text after
                                // "name=" and strips the quotes to give data.zip.
                                string contentType = res.ContentType;
                                string filename = null;
                                //content-typeからファイル名を抽出
                                if (contentType.Contains("name=\""))
                                {
                                    filename = contentType.Substring(contentType.IndexOf("name=") + 5).Trim();
                                    if (filename.StartsWith("\""))
                                        filename = filename.Substring(1, filename.IndexOf("\"", 1) - 1);
                                }
                                else
                                {
                                    //HTTP header からファイル名を抽出
                                    try
                                    {
                                        // Fallback to the Content-Disposition header. For example,
                                        // `attachment; filename="a.xml"` yields a.xml. A quoted
                                        // value without a closing quote makes Substring throw
                                        // ArgumentOutOfRangeException, which is absorbed, so
                                        // filename stays null.
                                        string content_disp = res.Headers["Content-Disposition"];
                                        if (content_disp != null && content_disp.Contains("filename="))
                                        {
                                            filename = content_disp.Substring(content_disp.IndexOf("filename=") +
                                                 +9).Trim();
                                            if (filename.StartsWith("\""))
                                                filename = filename.Substring(1, filename.IndexOf("\"", 1) - 1);
                                            else if (filename.Contains(" "))
                                                filename = filename.Substring(0, filename.IndexOf(" ") - 1);
                                        }

                                    }
                                    catch (ArgumentOutOfRangeException)
                                    {
                                    }
                                }
                                // Without a usable name nothing is saved, and the call fails with
                                // non-retryable InvalidData.
                                if (filename == null)
                                    throw new MfpIfException(FaultCode.InvalidData, false, "No filename");
                                // Keeps only the last path segment of the server-supplied name, so
                                // the file is created directly in savedir.
                                filename = Path.GetFileName(filename);
                                //  ファイル名から拡張子を求める
                                FileInfo fileInfo = new FileInfo(filename);
                                // Splits the name so the timestamp goes before the extension. For
                                // example, "data.zip" becomes "data" and ".zip", giving savedir +
                                // "data_yyyyMMdd_HHmmss.zip".
                                string extention = fileInfo.Extension;
                                filename = filename.Substring(0, filename.Length - extention.Length);
                                // FileMode.CreateNew throws IOException when the name already
                                // exists. The loop then sleeps just over two seconds so the
                                // second-resolution timestamp changes, and tries again.
                                while (file == null)
                                {
                                    savepath = savedir + filename + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + extention;
                                    //ファイル保存
                                    try
                                    {
                                        // Serializes file creation among all instances of this
                                        // type that save into the same folder.
                                        lock (GetType())
                                        {
                                            file = new FileStream(savepath, FileMode.CreateNew);
                                        }
                                    }
                                    catch (IOException)
                                    {
                                        file = null; //重複したので再生成
                                        Thread.Sleep(2011);  //Waiting for changing date
                                    }
                                }
                                // Copies the response in 1 KB chunks until Read returns 0 at end
                                // of stream.
                                int BUFFERSIZE = 1024;
                                byte[] buff = new byte[BUFFERSIZE];
                                //保存ファイルからテンポラリファイルにデータ転送
                                int SIZE;
                                while ((SIZE = stream.Read(buff, 0, BUFFERSIZE)) > 0)
                                {
                                    file.Write(buff, 0, SIZE);
                                }
                                // Disposes the file and sets it to null so the finally block does
                                // not close it a second time on success.
                                file.Dispose();
                                file = null;
                                return savepath;
                            }
                            catch (MfpIfException me)
                            {
                                // Deletes the partially written file so a failed download leaves
                                // nothing behind, then rethrows the MfpIfException unchanged.
                                if (savepath != null)
                                {
                                    if (File.Exists(savepath))
                                    {
                                        File.Delete(savepath);
                                    }
                                    savepath = null;
                                }
                                throw me;
                            }
                            catch (Exception ex)
                            {
                                // Same cleanup for other exceptions, which are wrapped as
                                // non-retryable FileSystemError.
                                if (savepath != null)
                                {
                                    if (File.Exists(savepath))
                                    {
                                        File.Delete(savepath);
                                    }
                                    savepath = null;
                                }
                                throw new MfpIfException(FaultCode.FileSystemError, false, ex.Message, ex);
                            }
                            finally
                            {
                                // The finally block closes the file only if it is still open, and
                                // always closes the HTTP response.
                                if (file != null)
                                {
                                    file.Close();
                                }
                                res.Close();
                            }
                        }
                        else
                        {
                            res.Close();
                            // No response stream counts as a retryable network failure.
                            throw new MfpIfException(FaultCode.NetworkError, true, "No data received");
                        }

                    }
                    catch (MfpIfException mfpie)
                    {
                        // MfpIfException from the inner blocks passes through with its code.
                        // Anything else, such as a WebException from GetResponse, becomes
                        // retryable NetworkError below.
                        throw mfpie;
                    }
                    catch (Exception ex)
                    {
                        throw new MfpIfException(FaultCode.NetworkError, true, ex.Message, ex);
                    }
                }
                else
                {
                    // The device answered but did not return ok.
                    throw new MfpIfException(FaultCode.NotAvailable, true, "Device error");
                }
            }
            catch (Exception ex)
            {
                // The policy switch: rethrow to the caller, or swallow and fall through to return
                // null.
                if (MfpIfWrapperImpl.HandleThrowable)
                {
                    throw ex;
                }
            }
            finally
            {
                // Marks a pending cancel as observed, so the next operation resets the flags
                // instead of aborting.
                if (bTryCanceled) bCanceled = true;
            }
            // Reached only when an exception was swallowed.
            return null;
        }

        /// <summary>
        /// Checks that the local file exists and asks the device for an upload URI. It POSTs the
        /// raw file bytes there and returns true once the response succeeds.
        /// </summary>
        public bool ImportData(string xmlfilepath, string password)
        {
            try
            {
                lock (this)
                {
                    if (bTryCanceled)
                    {
                        if (bCanceled)
                        {
                            bTryCanceled = false;
                            bCanceled = false;
                        }
                        else
                        {
                            //Cancel.
                            throw new MfpIfException(FaultCode.NotAvailable, false, "Canceled by user");
                        }
                    }
                }
                string passwd = password;
                // Same password rule as ExportData: four or fewer characters, including an empty
                // string, are sent as null.
                if (password.Length <= 4)
                    passwd = null;
                try
                {
                    FileInfo filei = new FileInfo(xmlfilepath);
                    // A missing file fails with FileSystemError before the device is contacted.
                    if (filei.Exists)
                    {
                        mfpif.ResultCode result = JaltaVia.mfpif.ResultCode.unknownerror;
                        string datauri = "";
                        try
                        {
                            // The device returns the URI to upload to through datauri.
                            result = Mfpif.importData(passwd, out datauri);
                        }
                        catch (System.Web.Services.Protocols.SoapException soap)
                        {
                            throw new MfpIfException(FaultCode.InvalidArgument, false, soap.Message, soap);
                        }
                        catch (Exception ex)
                        {
                            throw new MfpIfException(FaultCode.NetworkError, true, ex.Message, ex);
                        }
                        if (result == JaltaVia.mfpif.ResultCode.ok)
                        {
                            try
                            {
                                // ContentLength is set from the file size before the request
                                // stream is opened, as WebRequest requires.
                                WebRequest req = System.Net.WebRequest.Create(new Uri(datauri));
                                req.Timeout = 6000000;
                                req.Method = "POST";
                                req.ContentType = "application/octet-stream";
                                req.ContentLength = filei.Length;
                                //アップロードファイル準備
                                using (FileStream file = filei.OpenRead())
                                {
                                    Stream stream = req.GetRequestStream();
                                    try
                                    {
                                        //ファイルをアップロードパスに書き込み
                                        int BUFFERSIZE = 20480;
                                        byte[] buff = new byte[BUFFERSIZE];
                                        int SIZE;
                                        while ((SIZE = file.Read(buff, 0, BUFFERSIZE)) > 0)
                                        {
                                            stream.Write(buff, 0, SIZE);
                                        }

                                    }
                                    finally
                                    {
                                        // The request stream must be closed to finish the body
                                        // before GetResponse is called.
                                        stream.Close();
                                    }
                                }
                                try
                                {
                                    // Only success is checked; the response body is discarded.
                                    req.GetResponse().Close();
                                }
                                catch (WebException wx)
                                {
                                    // An HTTP 500 reply maps to non-retryable InvalidData. Any
                                    // other WebException, such as a timeout or another status,
                                    // maps to retryable NetworkError.
                                    HttpWebResponse errorResponse = wx.Response as HttpWebResponse;
                                    if (errorResponse != null && errorResponse.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                                        throw new MfpIfException(FaultCode.InvalidData, false, wx.Message, wx);
                                    else
                                        throw new MfpIfException(FaultCode.NetworkError, true, wx.Message, wx);
                                }
                                catch (Exception ex)
                                {
                                    throw new MfpIfException(FaultCode.NetworkError, true, ex.Message, ex);
                                }
                                return true;
                            }
                            catch (MfpIfException me)
                            {
                                throw me;
                            }
                            catch (Exception ex)
                            {
                                // Other failures, such as opening the file, become non-retryable
                                // FileSystemError.
                                throw new MfpIfException(FaultCode.FileSystemError, false, ex.Message, ex);
                            }
                        }
                        else
                            throw new MfpIfException(FaultCode.NotAvailable, true, "Device error.");
                    }
                    else
                    {
                        throw new MfpIfException(FaultCode.FileSystemError, false, "File not found.");
                    }

                }
                catch (MfpIfException me)
                {
                    // MfpIfException passes through with its code, and any other exception is
                    // wrapped as FileSystemError.
                    throw me;
                }
                catch (Exception ex)
                {
                    throw new MfpIfException(FaultCode.FileSystemError, false, ex.Message, ex);
                }
            }
            catch (Exception ex)
            {
                // Rethrows or swallows according to HandleThrowable. When swallowed, the method
                // returns false.
                if (MfpIfWrapperImpl.HandleThrowable)
                {
                    throw ex;
                }
            }
            finally
            {
                // Marks a pending cancel as observed.
                if (bTryCanceled) bCanceled = true;
            }
            return false;
        }

        /// <summary>
        /// Registers filepath in firmdataDictionary so GetFirmDataPath can serve it for this
        /// address. It then tells the device to fetch from FirmDataUri and report progress to
        /// UpdateStatusUri. It returns true as soon as the device accepts, and later progress
        /// arrives through NotifyUpdateStatus.
        /// </summary>
        public bool RequestUpdate(string filepath)
        {
            mfpif.ResultCode retCode = JaltaVia.mfpif.ResultCode.unknownerror;
            try
            {
                // The cancel check, file check and registration all run under lock(this). The lock
                // order this then firmdataDictionary matches Cancel.
                lock (this)
                {
                    if (bTryCanceled)
                    {
                        if (bCanceled)
                        {
                            bTryCanceled = false;
                            bCanceled = false;
                        }
                        else
                        {
                            //Cancel.
                            throw new MfpIfException(FaultCode.NotAvailable, false, "Canceled by user");
                        }
                    }
                    //ファイル存在チェック
                    if (!File.Exists(filepath))
                    {
                        // This exception is thrown before registration, so the cleanup catch below
                        // does not run for it.
                        retCode = JaltaVia.mfpif.ResultCode.unsupportedattributevalue;
                        throw new MfpIfException(FaultCode.FileSystemError, false, "File not found.");
                    }
                    lock (firmdataDictionary)  //ダウンロードパスを登録する
                    {
                        // The check and the add happen under one lock, so only one instance can
                        // start an update for an address. The "Concurrent operation" exception is
                        // thrown before this instance registers anything, so the other instance's
                        // entry is left alone.
                        if (firmdataDictionary.ContainsKey(deviceinfo.Address))
                        {
                            //Firmware operation is already proccessing.
                            throw new MfpIfException(FaultCode.NotAvailable, true, "Concurrent operation");
                        }
                        else
                        {
                            //Start a new firmware download process.
                            firmdataDictionary.Add(deviceinfo.Address, filepath);
                            bFirmUpdateStarted = true;
                        }
                    }
                }
                try
                {
                    string chptr = FirmDataUri;
                    string rpturi = UpdateStatusUri;
                    string serverName = null;
                    string chptrcert = null;
                    chptr = chptr + "?ipaddress=" + deviceinfo.Address;
                    if (bTryCanceled)
                    {
                        //Cancel.
                        throw new MfpIfException(FaultCode.NotAvailable, false, "Canceled by user");
                    }
                    try
                    {
                        //Status initialize
                        UpdateStatus = new UpdateStatus("not_start", null, null);
                        retCode = Mfpif.requestUpdate(deviceinfo.Address, chptr,
                            serverName, rpturi, chptrcert);
                    }

                    catch (System.Web.Services.Protocols.SoapException soap)
                    {
                        throw new MfpIfException(FaultCode.InvalidArgument, false, soap.Message, soap);
                    }
                    catch (Exception ex)
                    {
                        // Transport failures become retryable NetworkError.
                        retCode = JaltaVia.mfpif.ResultCode.operationnotavailable;
                        throw new MfpIfException(FaultCode.NetworkError, true, ex.Message, ex);
                    }
                    // On ok, the registration stays so the device can fetch the file.
                    // CompleteFirmData or Cancel removes it later.
                    if (retCode == JaltaVia.mfpif.ResultCode.ok)
                    {
                        return true;
                    }
                    // Records the device's code as the status text, for example
                    // "operationnotavailable", before failing.
                    UpdateStatus = new UpdateStatus(retCode.ToString(), null, null);
                    throw new MfpIfException(FaultCode.NotAvailable, true, "Device Error:" + retCode.ToString());

                }
                catch (Exception ex)
                {
                    // Any failure after registration, including a cancel, removes the entry so a
                    // later RequestUpdate for this address is not blocked.
                    lock (firmdataDictionary)  //消去
                    {
                        firmdataDictionary.Remove(deviceinfo.Address);
                        bFirmUpdateStarted = false;
                    }
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                // This method has no finally block: a pending cancel is marked observed only on
                // the failure path.
                if (bTryCanceled) bCanceled = true;
                if (MfpIfWrapperImpl.HandleThrowable)
                {
                    throw ex;
                }
            }
            return false;
        }

        public UpdateStatus GetUpdateStatus()
        {
            // Goes through the UpdateStatus getter, so with a cancel pending it removes the entry
            // and returns null.
            return UpdateStatus;
        }

        /// <summary>
        /// Asks the device to capture data for code and send it to SimDataUri, tagged with this
        /// address. It waits up to three minutes for NotifySimData and returns the folder the data
        /// was directed to, or removes that folder on failure.
        /// </summary>
        public string SimData(string code)
        {
            mfpif.ResultCode retCode = JaltaVia.mfpif.ResultCode.unknownerror;
            try
            {
                lock (this)
                {
                    if (bTryCanceled)
                    {
                        if (bCanceled)
                        {
                            bTryCanceled = false;
                            bCanceled = false;
                        }
                        else
                        {
                            //Cancel.
                            throw new MfpIfException(FaultCode.NotAvailable, false, "Canceled by user");
                        }
                    }
                }
                //Get Uri
                string rpturi = SimDataUri;
                // A null code or a missing service path fails before any shared state is touched.
                if (code == null || rpturi == null)
                {
                    throw new MfpIfException(FaultCode.InvalidArgument, false, "Invalid parameter");
                }

                lock (simdataWaitDictionary)   //Add Wait Handle
                {
                    if (!simdataWaitDictionary.ContainsKey(deviceinfo.Address))
                    {
                        // A ManualReset handle stays signalled once set, so a NotifySimData that
                        // arrives before WaitOne is not lost. Registering it blocks a concurrent
                        // SimData for the same address from any instance.
                        simdataWaitDictionary[deviceinfo.Address] = new EventWaitHandle(false, EventResetMode.ManualReset);
                        bSimDataStarted = true;
                    }
                    else
                    {
                        //This function doesn't support concurrent use in the same instance.
                        throw new MfpIfException
                           (FaultCode.NotAvailable, true, "Concurrent operation");
                    }
                }

                try
                {
                    string savepath = null;
                    string tempDir;
                    DirectoryInfo datadir = null;
                    try
                    {
                        lock (simdataDictionary)
                        {
                            // A null entry marks the capture as in progress while the folder is
                            // being chosen, so GetSimDataPath returns null for now.
                            simdataDictionary[deviceinfo.Address] = null;
                        }
                        while (savepath == null)
                        {
                            tempDir = WorkPath;
                            // The folder name is "sim" + code + "_" + a yyyyMMddHHmmss timestamp.
                            // Its one-second resolution means a collision waits about two seconds
                            // for the next timestamp.
                            savepath = tempDir + "sim" + code + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
                            try
                            {
                                datadir = new DirectoryInfo(savepath);
                            }
                            catch (IOException) //Concurrent createion
                            {
                                datadir = null;
                                savepath = null;
                                Thread.Sleep(2011);  //Waiting for changing date
                            }
                            // The exists check and Create run under the type lock, so two
                            // instances cannot claim the same folder.
                            lock (GetType())
                            {
                                if (datadir.Exists)
                                {
                                    savepath = null;
                                    datadir = null;
                                }
                                else
                                {
                                    datadir.Create();
                                }
                            }
                            // A taken name clears savepath. The loop then sleeps and builds a new
                            // timestamped name.
                            if (savepath == null)  //if retry
                            {
                                Thread.Sleep(2011);  //Waiting for changing date
                            }
                        }

                        lock (simdataDictionary)
                        {
                            // Publishes the folder so GetSimDataPath can tell the receiving side
                            // where to store files for this address.
                            simdataDictionary[deviceinfo.Address] = savepath;
                        }

                        //Generate Dataimage request
                        rpturi = rpturi + "?ipaddress=" + deviceinfo.Address;
                        if (bTryCanceled)
                        {
                            //Cancel.
                            throw new MfpIfException(FaultCode.NotAvailable, false, "Canceled by user");
                        }
                        try
                        {
                            retCode = Mfpif.simData(code, rpturi);
                        }
                        catch (System.Web.Services.Protocols.SoapException soap)
                        {
                            throw new MfpIfException(FaultCode.InvalidArgument, false, soap.Message, soap);
                        }
                        catch (Exception ex)
                        {
                            throw new MfpIfException(FaultCode.NetworkError, true, ex.Message, ex);
                        }
                        if (retCode == JaltaVia.mfpif.ResultCode.ok)  //Accepted to acquire images
                        {
                            // Waits 3 * 60 * 1000 = 180,000 ms. Cancel releases the same handle
                            // through NotifySimData, so WaitOne returning true can mean delivery
                            // or a cancel, and the flag check tells them apart.
                            if (simdataWaitDictionary[deviceinfo.Address].WaitOne(3 * 60 * 1000, false))
                            {
                                if (bTryCanceled)
                                {
                                    //Cancel.
                                    throw new MfpIfException(FaultCode.NotAvailable, false, "Canceled by user");
                                }
                                return savepath;
                            }
                            // No notification arrived within three minutes.
                            throw new MfpIfException(FaultCode.NotAvailable, true, "Receive Timeout.");
                        }
                        throw new MfpIfException(FaultCode.NotAvailable, true, "Device Error:" + retCode.ToString());
                    }
                    catch (Exception ex)
                    {
                        // On any failure the folder is removed with its top-level files, so
                        // aborted captures leave no folders.
                        if (Directory.Exists(savepath))  //delete empty directory
                        {
                            foreach (string fi in Directory.GetFiles(savepath))
                                File.Delete(fi);
                            Directory.Delete(savepath);
                        }
                        throw ex;
                    }
                    finally
                    {
                        // The finally block always removes both shared entries so the next SimData
                        // for this address can start, whatever the outcome.
                        lock (simdataDictionary)  //Remove
                        {
                            if (simdataDictionary.ContainsKey(deviceinfo.Address))
                            {
                                simdataDictionary.Remove(deviceinfo.Address);
                            }
                        }
                        lock (simdataWaitDictionary)  //Remove
                        {
                            if (simdataWaitDictionary.ContainsKey(deviceinfo.Address))
                            {
                                simdataWaitDictionary.Remove(deviceinfo.Address);
                            }
                        }
                        bSimDataStarted = false;
                    }
                }
                catch (MfpIfException mfpie)
                {
                    throw mfpie;
                }
                catch (Exception ex)
                {
                    // Non-MfpIfException failures, such as folder creation errors, become
                    // FileSystemError.
                    throw new MfpIfException(FaultCode.FileSystemError, false, ex.Message, ex);
                }
            }
            catch (Exception ex)
            {
                if (MfpIfWrapperImpl.HandleThrowable)
                {
                    throw ex;
                }
            }
            finally
            {
                // Marks a pending cancel as observed.
                if (bTryCanceled) bCanceled = true;
            }
            return null;
        }

        //******************************************************************
        //Webservice event methods for Cloning manager
        //******************************************************************

        public static mfpif.ResultCode NotifyUpdateStatus(
           string requestid,
           string status,
           UInt64 range,
           bool rangeSpecified,
           String currentversion,
           String previousversion)
        {
            // Records a status only when an entry already exists for requestid, which
            // RequestUpdate creates with "not_start". A range is stored only when rangeSpecified
            // is true.
            lock (statusDictionary)
            {
                if (statusDictionary.ContainsKey(requestid))
                {
                    if (rangeSpecified)
                    {
                        statusDictionary[requestid] = new UpdateStatus(status, currentversion, previousversion, range);
                    }
                    else
                    {
                        statusDictionary[requestid] = new UpdateStatus(status, currentversion, previousversion);
                    }
                }
            }

            lock (updateWaitDictionary)
            {
                // Wakes any waiter registered through UpdateStatusEvent. Exceptions from Set,
                // including a null handle entry, are absorbed, and the method always returns ok.
                if (updateWaitDictionary.ContainsKey(requestid))
                {
                    try
                    {
                        updateWaitDictionary[requestid].Set();
                    }
                    catch {}
                }
            }
            return JaltaVia.mfpif.ResultCode.ok;
        }

        public static string GetSimDataPath(string ipaddress)
        {
            // Returns null both for an unknown address and while SimData is still choosing its
            // folder.
            lock (simdataDictionary)
            {
                if (simdataDictionary.ContainsKey(ipaddress))
                {
                    return simdataDictionary[ipaddress];
                }
                return null;
            }
        }
        public static string GetFirmDataPath(string ipaddress)
        {
            // Returns the file registered by RequestUpdate, or null when none is registered or it
            // was cancelled or completed.
            lock (firmdataDictionary)
            {
                if (firmdataDictionary.ContainsKey(ipaddress))
                {
                    return firmdataDictionary[ipaddress];
                }
                return null;
            }
        }
        public static void CompleteFirmData(string ipaddress)
        {
            // Removes the registration so another update for this address can start. It does not
            // reset bFirmUpdateStarted on the instance.
            lock (firmdataDictionary)
            {
                if (firmdataDictionary.ContainsKey(ipaddress))
                {
                    firmdataDictionary.Remove(ipaddress);
                }
            }
        }
        public static mfpif.ResultCode NotifySimData(string ipaddress, string imagepath)
        {
            try
            {
                // Removes the path entry first, then sets the waiting SimData's handle. ok is
                // returned only if a SimData is still waiting; otherwise, for example after its
                // timeout removed the handle, operationnotavailable is returned.
                lock (simdataDictionary)
                {
                    if (simdataDictionary.ContainsKey(ipaddress))
                    {
                        simdataDictionary.Remove(ipaddress);
                    }
                }
                lock (simdataWaitDictionary)
                {
                    if (simdataWaitDictionary.ContainsKey(ipaddress))
                    {
                        simdataWaitDictionary[ipaddress].Set();
                        return JaltaVia.mfpif.ResultCode.ok;
                    }
                }
                return JaltaVia.mfpif.ResultCode.operationnotavailable;  //Time out
            }
            catch (Exception)
            {
                return JaltaVia.mfpif.ResultCode.operationnotavailable;
            }
        }

        //****************************************************************

        public EventWaitHandle UpdateStatusEvent
        {
            get
            {
                // Returns the handle registered for this address, or null.
                lock (updateWaitDictionary)
                {
                    if (updateWaitDictionary.ContainsKey(deviceinfo.Address))
                    {
                        return updateWaitDictionary[deviceinfo.Address];
                    }
                    return null;
                }
            }
            set
            {
                lock (updateWaitDictionary)
                {
                    // A null value removes an existing entry. A null value for an address with no
                    // entry takes the else branch and stores a null entry, which
                    // NotifyUpdateStatus's empty catch absorbs when it tries to Set it.
                    if (value == null && updateWaitDictionary.ContainsKey(deviceinfo.Address))
                    {
                        updateWaitDictionary.Remove(deviceinfo.Address);
                    }
                    else
                    {
                        updateWaitDictionary[deviceinfo.Address] = value;
                    }
                }
            }
        }

        public void Cancel()
        {
            // Sets the flag that running operations read at their checkpoints. The lock order
            // this, then firmdataDictionary, then updateWaitDictionary (through UpdateStatusEvent)
            // matches RequestUpdate.
            lock (this)
            {
                bTryCanceled = true;
                lock (firmdataDictionary)
                {
                    // Only this instance's firmware registration is removed, so GetFirmDataPath
                    // returns null for the device. Any caller waiting on UpdateStatusEvent is
                    // woken.
                    if (bFirmUpdateStarted && firmdataDictionary.ContainsKey(deviceinfo.Address))
                    {
                        firmdataDictionary.Remove(deviceinfo.Address);
                        //To cancel a network operation, notify this fact to the event.
                        if (UpdateStatusEvent != null)
                        {
                            UpdateStatusEvent.Set();
                        }
                    }
                }
            }
            // Releases SimData's WaitOne immediately instead of after three minutes. The woken
            // call then sees bTryCanceled and throws "Canceled by user".
            if (bSimDataStarted)
            {
                //Send a notification to cancel a network operation.
                NotifySimData(deviceinfo.Address, "");
            }
        }

        public void Terminate()
        {
            // Cancel runs first, so bTryCanceled is true when the status getter below is read.
            Cancel();
            if (bFirmUpdateStarted)
            {
                // The result is discarded. The call is made so that, with the cancel pending, the
                // getter removes this address's status entry and marks the cancel observed, before
                // the wait handle registration is dropped.
                GetUpdateStatus();
                UpdateStatusEvent = null;
            }
        }

        public mfpif.ResultCode getJobLog(ulong jobid, ulong maxresults, out JaltaVia.mfpif.DeviceInfo devinfo, out JaltaVia.mfpif.Job[] jobs, out bool moreresults)
        {
            mfpif.ResultCode result = JaltaVia.mfpif.ResultCode.unknownerror;
            // The out parameters are initialized first so they hold defined values even when an
            // exception is swallowed.
            devinfo = new JaltaVia.mfpif.DeviceInfo();
            moreresults = false;
            jobs = new JaltaVia.mfpif.Job[0];

            try
            {
                lock (this)
                {
                    if (bTryCanceled)
                    {
                        if (bCanceled)
                        {
                            bTryCanceled = false;
                            bCanceled = false;
                        }
                        else
                        {
                            //Cancel.
                            throw new MfpIfException(FaultCode.NotAvailable, false, "Canceled by user");
                        }
                    }
                }

                try
                {
                    try
                    {
                        // The ResultCode is returned to the caller as is. Unlike ExportData or
                        // RequestUpdate, a non-ok code is not turned into an exception.
                        result = Mfpif.getJobLog(jobid, true, maxresults, true, out devinfo, out jobs, out moreresults);
                    }
                    catch (System.Web.Services.Protocols.SoapException soap)
                    {
                        throw new MfpIfException(FaultCode.InvalidArgument, false, soap.Message, soap);
                    }
                    catch (Exception ex)
                    {
                        throw new MfpIfException(FaultCode.NetworkError, true, ex.Message, ex);
                    }
                }
                catch (MfpIfException mfpie)
                {
                    throw mfpie;
                }
                catch (Exception ex)
                {
                    throw new MfpIfException(FaultCode.FileSystemError, false, ex.Message, ex);
                }

            }
            catch (Exception ex)
            {
                // When swallowed, the method returns unknownerror, or the code already received if
                // the failure came later.
                if (MfpIfWrapperImpl.HandleThrowable)
                {
                    throw ex;
                }
            }
            finally
            {
                if (bTryCanceled) bCanceled = true;
            }

            return result;
        }

        /// <summary>
        /// Same structure as getJobLog: cancel check, one SOAP call, fault mapping, and the
        /// device's ResultCode returned unchanged.
        /// </summary>
        public mfpif.ResultCode managePower(JaltaVia.mfpif.RequestType request)
        {
            mfpif.ResultCode result = JaltaVia.mfpif.ResultCode.unknownerror;

            try
            {
                lock (this)
                {
                    if (bTryCanceled)
                    {
                        if (bCanceled)
                        {
                            bTryCanceled = false;
                            bCanceled = false;
                        }
                        else
                        {
                            //Cancel.
                            throw new MfpIfException(FaultCode.NotAvailable, false, "Canceled by user");
                        }
                    }
                }

                try
                {
                    try
                    {
                        // SOAP faults map to InvalidArgument and transport errors to retryable
                        // NetworkError, as in the other operations.
                        result = Mfpif.managePower(request);
                    }
                    catch (System.Web.Services.Protocols.SoapException soap)
                    {
                        throw new MfpIfException(FaultCode.InvalidArgument, false, soap.Message, soap);
                    }
                    catch (Exception ex)
                    {
                        throw new MfpIfException(FaultCode.NetworkError, true, ex.Message, ex);
                    }
                }
                catch (MfpIfException mfpie)
                {
                    throw mfpie;
                }
                catch (Exception ex)
                {
                    throw new MfpIfException(FaultCode.FileSystemError, false, ex.Message, ex);
                }

            }
            catch (Exception ex)
            {
                // Rethrows or swallows according to HandleThrowable. When swallowed, the method
                // returns unknownerror.
                if (MfpIfWrapperImpl.HandleThrowable)
                {
                    throw ex;
                }
            }
            finally
            {
                // Marks a pending cancel as observed so the next operation resets the flags.
                if (bTryCanceled) bCanceled = true;
            }

            return result;
        }

    }
}
