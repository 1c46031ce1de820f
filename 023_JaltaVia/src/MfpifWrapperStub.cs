/*
 * Implements the device data-transfer wrapper against local files instead of the device.
 * ExportData and SimData copy fixed files (export.bin, simData.bmp) from the executing assembly's
 * folder into WorkPath under timestamped names. ImportData copies a given file into WorkPath.
 * RequestUpdate and GetUpdateStatus share a call counter so the status reads writing once and
 * complete afterwards. Failures are swallowed and reported as null or false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Serialization;
using JaltaVia.Server;
using JaltaVia.mfpif;

namespace JaltaVia
{
    public class MfpifWrapperStub : IMfpifWrapper
    {
        /// <summary>
        /// Constructs a MfpifInterface object with device properties
        /// </summary>
        /// <param name="device"></param>
        public MfpifWrapperStub(DeviceProperties device)
        {
            // Both constructors create the proxy here; WorkPath stays unset and is defaulted
            // lazily on first read.
            createMfpif(device);
        }

        /// <summary>
        /// Constructs a MfpifInterface object with device properties and workspace path
        /// </summary>
        /// <param name="device"></param>
        public MfpifWrapperStub(DeviceProperties device, string workPath) : this(device)
        {
            // Locking on the Type object serializes directory creation across all instances. A
            // failed creation is ignored and WorkPath is set anyway, so later copies into it
            // throw, are caught, and return null or false.
            lock (GetType())
            {
                if (!Directory.Exists(workPath))
                {
                    try
                    {
                        Directory.CreateDirectory(workPath);
                    }
                    catch { }
                }
            }

            this.WorkPath = workPath;
        }

        protected string workpath;
        /// <summary>
        /// Every read returns a path ending in a backslash. The setter appends one if it is missing
        /// (work becomes work\), and the default is the assembly folder plus one.
        /// </summary>
        protected string WorkPath
        {
            get
            {
                lock (this)
                {
                    if (this.workpath == null)
                    {
                        // CodeBase is a file URI; Uri.LocalPath turns it into a local path whose
                        // directory becomes the default.
                        string assemblyPath = Assembly.GetExecutingAssembly().CodeBase;
                        Uri u = new Uri(assemblyPath);
                        assemblyPath = u.LocalPath;
                        this.workpath = Path.GetDirectoryName(assemblyPath) + "\\";
                    }
                }
                return this.workpath;
            }
            set
            {
                lock (this)
                {
                    if (value.EndsWith("\\"))
                    {
                        this.workpath = value;
                    }
                    else
                    {
                        this.workpath = value + "\\";
                    }
                }
            }
        }

        private mfpif.mfpInterface mfpif;
        /// <summary>
        /// Called wrapped mfpif object
        /// </summary>
        public JaltaVia.mfpif.mfpInterface Mfpif
        {
            get { return this.mfpif; }
            set { this.mfpif = value; }
        }

        /// <summary>
        /// Reset by RequestUpdate and read then incremented by GetUpdateStatus. It starts at 0, so
        /// the first status read reports writing even without a request.
        /// </summary>
        private int getTimes = 0;

        private void createMfpif(DeviceProperties device)
        {
            this.mfpif = new JaltaVia.mfpif.mfpInterface();

            try
            {
                // Uses the same fixed scheme and path as the device wrapper. A malformed Address
                // is ignored, leaving the proxy's default Url.
                this.mfpif.Url = new Uri("http://" + device.Address + "/mfpif-service").AbsoluteUri;

            }
            catch { }

        }

        /// <summary>
        /// Export data from the system into a file
        /// </summary>
        /// <param name="category">data category (cloning category) for export and import data</param>
        /// <param name="password">password for encryption</param>
        /// <returns>the data file path</returns>
        public string ExportData(DeviceCloningData category, string password)
        {
            // export.bin is read from the assembly folder, not from WorkPath.
            string assemblyPath = Assembly.GetExecutingAssembly().CodeBase;
            Uri u = new Uri(assemblyPath);
            assemblyPath = u.LocalPath;
            assemblyPath = Path.GetDirectoryName(assemblyPath);
            string localWorkPath = WorkPath;

            if (File.Exists(assemblyPath + "\\export.bin"))
            {
                try
                {
                    FileInfo srcFile = new FileInfo(assemblyPath + "\\export.bin");
                    // Names carry a timestamp with one-second resolution. A second export within
                    // the same second targets an existing file, so CopyTo, which does not
                    // overwrite, throws and the method returns null.
                    string dataFile = localWorkPath + "\\export_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".bin";
                    return srcFile.CopyTo(dataFile).FullName;
                }
                catch { }
            }
            // null covers both a missing export.bin and a failed copy.
            return null;
        }

        /// <summary>
        /// Imports the data from a file
        /// </summary>
        /// <param name="xmlfilepath"></param>
        /// <param name="password">password for encryption</param>
        public bool ImportData(string xmlfilepath, string password)
        {
            string localWorkPath = WorkPath;

            if (File.Exists(xmlfilepath))
            {
                try
                {
                    FileInfo srcFile = new FileInfo(xmlfilepath);
                    string updateDataFile = localWorkPath + "\\import_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".bin";
                    // The source is copied, not moved, and the copy's path is not returned; true
                    // only reports that the copy succeeded.
                    srcFile.CopyTo(updateDataFile);
                    return true;
                }
                catch { }
            }
            return false;
        }

        /// <summary>
        /// Request the system to update the log from the given file. The system proceeds the process asynchronously
        /// and the remote caller can use GetUpdateStatus to get the current status.
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public bool RequestUpdate(string filepath)
        {
            // Resets the counter so the next GetUpdateStatus reports writing; the request itself
            // always reports success.
            getTimes = 0;
            return true;
        }

        /// <summary>
        /// Returns the update status of a device
        /// </summary>
        /// <returns></returns>
        public UpdateStatus GetUpdateStatus()
        {
            string status = JaltaVia.Server.UpdateStatus.complete.ToString();
            // Trace: after RequestUpdate, the first call sees 0 and reports writing, leaving the
            // counter at 1. Every later call then reports complete until the next RequestUpdate.
            if (getTimes == 0) status = JaltaVia.Server.UpdateStatus.writing.ToString();
            getTimes++;
            return new UpdateStatus(status, "current", "prev");
        }

        public string SimData(string code)
        {
            string assemblyPath = Assembly.GetExecutingAssembly().CodeBase;
            Uri u = new Uri(assemblyPath);
            assemblyPath = u.LocalPath;
            assemblyPath = Path.GetDirectoryName(assemblyPath);
            string localWorkPath = WorkPath;

            if (File.Exists(assemblyPath + "\\simData.bmp"))
            {
                string dataFile = null;
                DirectoryInfo info = null;
                try
                {
                    FileInfo srcFile = new FileInfo(assemblyPath + "\\simData.bmp");
                    // Loops until it finds a folder name that does not exist yet. For example,
                    // code 7 gives WorkPath, then sim7_, then a 14-digit timestamp.
                    while (dataFile == null)
                    {
                        dataFile = localWorkPath + @"\sim" + code + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");

                        try
                        {
                            info = new DirectoryInfo(dataFile);
                        }
                        catch (IOException)
                        {
                            info = null;
                            dataFile = null;
                            // The pause is longer than one second, so the next timestamp differs
                            // and the retry tries a new name.
                            System.Threading.Thread.Sleep(2011);
                        }
                        if (info.Exists)
                        {
                            dataFile = null;
                            info = null;
                            System.Threading.Thread.Sleep(2011);
                        }
                        else
                        {
                            // Creating the folder claims the name before the image is copied into
                            // it.
                            info.Create();
                        }
                    }

                    if (srcFile.Exists)
                    {
                        // The extension is the text after the last dot, so simData.bmp is copied
                        // as page1.bmp inside the new folder.
                        string[] ss = srcFile.Name.Split(new char[] { '.' });
                        if (ss != null)
                        {
                            string updateDataFile = dataFile + @"\page1." + ss[ss.Length - 1];
                            srcFile.CopyTo(updateDataFile);
                        }
                    }
                    // Returns the folder path, not the image path.
                    return dataFile;
                }
                catch
                {
                    // On any failure, the partly built folder and its files are deleted and the
                    // method falls through to return null.
                    if (dataFile != null)
                    {
                        if (Directory.Exists(dataFile))
                        {
                            foreach (string s in Directory.GetFiles(dataFile))
                            {
                                File.Delete(s);
                            }
                            Directory.Delete(dataFile);
                        }
                        dataFile = null;
                    }
                }
            }
            return null;
        }

        public EventWaitHandle UpdateStatusEvent
        {
            // Always returns null, and the setter discards its value, so nothing can wait on
            // update progress through this property.
            get { return null; }
            set { }
        }

        /// <summary>
        /// Cancels the ongoing operation gracefully.  
        /// </summary>
        public void Cancel()
        {
        }

        /// <summary>
        /// Cancels the ongoing operation ungracefully without any causion, something like pulling a power
        /// plug
        /// </summary>
        public void Terminate()
        {
        }

        /// <summary>
        /// Reports ok with an empty job list and no further results, whatever jobid and maxresults
        /// are.
        /// </summary>
        public JaltaVia.mfpif.ResultCode getJobLog(ulong jobid, ulong maxresults, out JaltaVia.mfpif.DeviceInfo devinfo, out JaltaVia.mfpif.Job[] jobs, out bool moreresults)
        {
            devinfo = new JaltaVia.mfpif.DeviceInfo();
            moreresults = false;
            jobs = new JaltaVia.mfpif.Job[0];
            return JaltaVia.mfpif.ResultCode.ok;
        }

        public JaltaVia.mfpif.ResultCode managePower(RequestType request) {
            // Every power request is answered with unsupportedoperation.
            return JaltaVia.mfpif.ResultCode.unsupportedoperation;
        }
    }
}
