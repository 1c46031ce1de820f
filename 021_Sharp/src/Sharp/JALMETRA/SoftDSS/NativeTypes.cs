using System;
using System.Runtime.InteropServices;

namespace Sharp.JALMETRA.SoftDSS
{
    /// <summary>
    /// Lock block kept in unmanaged memory, as the wrapper allocates it. It holds a handle to the
    /// .NET monitor object that Module1.EnterCriticalSection and LeaveCriticalSection lock.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct _RTL_CRITICAL_SECTION
    {
        public IntPtr LockHandle;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct _ULARGE_INTEGER
    {
        public ulong QuadPart;
    }

    /// <summary>
    /// A fixed UTF-16 path buffer inside the job blocks, read with
    /// SoftDssApp_Main_NativeMethods.ToManagedString.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal unsafe struct _PathBuffer
    {
        public fixed char Text[520];
    }

    /// <summary>
    /// State of a job as the request worker moves it along.
    /// </summary>
    internal enum JOBSTATUS : int
    {
        Initialization = 0,
        PageHandling = 1,
        Finalization = 2,
        Canceled = 3,
        Completed = 4,
    }

    /// <summary>
    /// Per-job block: paths, page count and the parameters the engine reads. outPageEnd is the
    /// number of pages the job holds so far (pages and preview files are numbered from 1).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct _JobParam
    {
        public int jobId;
        public JOBSTATUS status;
        public int fIsCancel;
        public int outPageEnd;
        public int outputdatalen;
        public int err;
        public _ULARGE_INTEGER requestSize;
        public _PathBuffer outputFile;
        public _PathBuffer tempFolder;
        public _PathBuffer tempDir;
        public _PathBuffer preImgList;
        public _PathBuffer pdfCreator;
        public _PathBuffer pdfProducer;
        public SoftDssApp_InfoCtrl infoCtrl;
    }

    /// <summary>
    /// Engine control block handed to SoftDssApp_Main for one page.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SoftDssApp_InfoCtrl
    {
        public byte usOpeMode;
        public byte usPrimeMode;
        public byte usStubOnly;
        public byte ucModeFunc;
        public byte ucRotation;
        public short sSkewAngle;
        public ushort usPageOrient;
        public ushort usSrcPageOrient;
        public ushort usPageWidth;
        public ushort usSrcPageWidth;
        public ushort usPageHeight;
        public byte ucPageAttribute;
        public byte ucModeCicComp;
        public byte ucAppNumber;
        public byte ucModePdfCreationDate;
        public uint uiExtraSign;
    }

    /// <summary>
    /// One slot of the request queue: an open job and its block.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct requestJob
    {
        public int jobId;
        public int fFinRequested;
        public _JobParam* pJobParam;
    }

    /// <summary>
    /// Head of the jobs whose Fin was called and whose output is still being written. The count
    /// is the int at byte offset 4, which CoreDLL.ProcessingJobs reads.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct pendingJob
    {
        public int head;
        public int count;
    }
}
