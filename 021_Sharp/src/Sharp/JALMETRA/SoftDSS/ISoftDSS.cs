using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

namespace Sharp.JALMETRA.SoftDSS
{
    /// <summary>
    /// Provides methods and properties for Soft DSS 11.0
    /// </summary>
    /// <threadsafety>Static members are safe for multithreaded operations</threadsafety>
    /// <completionlist cref="Sharp.JALMETRA.SoftDSS"/>
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    [SuppressMessage("Microsoft.Interoperability", "CA1415:DeclarePInvokesCorrectly")]
    [SuppressMessage("Microsoft.Design", "CA2210:AssembliesShouldHaveValidStrongNames")]
    [SuppressMessage("Microsoft.Globalization", "CA1301:AvoidDuplicateAccelerators")]
    [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Fin")]
    public interface ISoftDSS
    {
        #region API

        /// <summary>
        /// Executes page conversion job
        /// </summary>
        /// <param name="inputFile">input file name [or handle]</param>
        /// <param name="outputFile">Output file name</param>
        /// <param name="tempFolder">Path to the temporary file folder</param>
        /// <param name="inputParams">Index of set of parameters</param>
        /// <param name="jobId">[out] set to 10000+(pageNumber) [or set to jobhandle]</param>
        /// <returns>NoError is returned as successful</returns>
        /// <remarks>
        /// Implicited Initialize() must be executed before
        /// Must be release by the function Fin() after this function
        /// </remarks>
        /// <seealso cref="Estimate"/>
        /// <seealso cref="Fin"/>
        /// <exception cref="NotImplementedException">inputFile address isn't 4byte alinement</exception>
        /// <exception cref="APIException">
        /// inputFile is invalid;outputFile is invalid;tempFolder is invalid;inputParams is invalid;
        /// inputParams address isn't 4byte alinement;jobId is invalid;jobId address isn't 4byte alinement;
        /// </exception>
        int Execute(string inputFile, string outputFile, string tempFolder, InputParams inputParams, ref int jobId);

        /// <summary>
        /// Adds input file to the job queue of the specified job (in accordance with its priority between jobs)
        /// </summary>
        /// <param name="inputFile">[in,string] Name of the input file or its handle obtained with PdfReadOpenFile()</param>
        /// <param name="jobHandle">[in] job handle to which input file should be added</param>
        /// <returns>NoError is returned as successful</returns>
        /// <remarks>
        /// This API is to simply add files to the last job, and totally ignores any "priority" among jobs, 
        /// even if the job priority is specified. It is recommended to employ Execute() rather than using Add() together with Execute().
        /// </remarks>
        /// <seealso cref="Execute"/>
        /// <exception cref="NotImplementedException">inputFile address isn't 4byte alinement</exception>
        /// <exception cref="APIException">inputFile is invalid; jobHandle is invalid.</exception>
        int Add(string inputFile, int jobHandle);

        /// <summary>
        /// Notifies the platform if the library execution is to be finished.
        /// </summary>
        /// <param name="jobHandle">Job handle</param>
        /// <returns>NoError is returned as successful</returns>
        /// <remarks>
        /// Must be release by the function Fin().
        /// </remarks>
        /// <seealso cref="Execute"/>
        /// <seealso cref="Fin"/>
        /// <exception cref="APIException">jobHandle is invalid</exception>
        int Fin(int jobHandle);

        /// <summary>
        /// Cancels job if necessary
        /// </summary>
        /// <param name="jobHandler">job handler</param>
        /// <returns>NoError is returned as successful</returns>
        /// <exception cref="APIException">jobHandler is invalid</exception>
        int Cancel(int jobHandler);

        /// <summary>
        /// Estimates of the time required to process
        /// </summary>
        /// <param name="inputFile">Input file name [or handle]</param>
        /// <param name="outputFile">Output file name</param>
        /// <param name="tempFolder">Path to the temporary file folder</param>
        /// <param name="inputParams">Index of set of parameters</param>
        /// <param name="jobHandler">Job handler [or set to 10000+number of page]</param>
        /// <returns>NoError is returned as successful</returns>
        /// <remarks>
        /// Must be release by the function Fin() after this function
        /// </remarks>
        /// <seealso cref="Execute"/>
        /// <seealso cref="Fin"/>
        /// <exception cref="NotImplementedException">inputFile address isn't 4byte alinement</exception>
        /// <exception cref="APIException">
        /// inputFile is invalid;outputFile is invalid;tempFolder is invalid;inputParams is invalid;
        /// inputParams address isn't 4byte alinement;jobHandler is invalid;jobHandler address isn't 4byte alinement;
        /// </exception>
        int Estimate(string inputFile, string outputFile, string tempFolder, InputParams inputParams, ref int jobHandler);
        /// <summary>
        /// Edits the page list of a queued job. It returns a status code like the other API
        /// methods.
        /// </summary>
        int RemovePage(int jobHandler, int targetPageNum);
        /// <summary>
        /// Moves a page between jobs, or within one job when both handles are equal. Whether page
        /// numbers are zero- or one-based is not fixed by this interface.
        /// </summary>
        int MovePage(int sourcejobHandler, int sourcePageNum, int destinationjobHandler, int destinationPageNum);
        /// <summary>
        /// Same argument order as MovePage, but the source page stays in place.
        /// </summary>
        int CopyPage(int sourcejobHandler, int sourcePageNum, int destinationjobHandler, int destinationPageNum);
        /// <summary>
        /// Raised as pages progress. See ProgressEventHandler for how a handler cancels.
        /// </summary>
        event ProgressEventHandler ProgressEventHandler;
        /// <summary>
        /// angle is a plain int and is not restricted to the Rotation enum values.
        /// </summary>
        int RotatePage(int jobHandler, int targetPageNum, int angle);
        #endregion API

        #region FEATURE/PROPERTY

        /// <summary>
        /// List of Supported Languages
        /// </summary>
        List<string> SupportedLanguages
        {
            // Entries are presumably the values accepted by Language.
            get;
        }

        /// <summary>
        /// OCR Language
        /// </summary>
        string Language
        {
            get;
            set;
        }

        /// <summary>
        /// OCR Language
        /// </summary>
        string LanguageSid
        {
            get;
            set;
        }

        string Version
        {
            get;
        }

        /// <summary>
        /// Maximum number of concurrent processable jobs.
        /// </summary>
        uint MaximumJobQueue
        {
            // Limits how many jobs run at once. ProcessingJobs reports the current count against
            // this limit.
            get;
            set;
        }

        /// <summary>
        /// Number of processing jobs.
        /// </summary>
        uint ProcessingJobs
        {
            get;
        }

        /// <summary>
        /// Number of processable pages.
        /// </summary>
        uint ProcessingPages
        {
            get;
        }

        /// <summary>
        /// This function can enable to set a value for ModeManyCoreMain member.
        /// </summary>
        byte UseManyCore
        {
            // A byte flag, not a bool, so values other than 0 and 1 can be passed through.
            get;
            set;
        }

        /// <summary>
        /// This function can enable to set a value for ModeManyProcessMain member.
        /// </summary>
        byte UseManyProcess
        {
            // Same byte-flag form as UseManyCore.
            get;
            set;
        }

        byte AppNumber
        {
            get;
            set;
        }

        string PdfCreator
        {
            get;
            set;
        }

        string PdfProducer
        {
            get;
            set;
        }

        /// <summary>
        /// PdfDate_OFF leaves the creation date out of the output PDF metadata.
        /// </summary>
        ModePdfCreationDateCode ModePdfCreationDate
        {
            get;
            set;
        }

        uint ExtraSign
        {
            get;
            set;
        }

        /// <summary>
        /// A byte mode flag for producing thumbnails. The resolution and size limits below apply
        /// when it is enabled.
        /// </summary>
        byte ucModeMkThumbnailImage
        {
            get;
            set;
        }

        /// <summary>
        /// Thumbnail resolution per axis. X and Y are set independently, so non-square values are
        /// allowed.
        /// </summary>
        ushort usThumbnailImageResolutionX
        {
            get;
            set;
        }
        ushort usThumbnailImageResolutionY
        {
            get;
            set;
        }

        /// <summary>
        /// Upper bounds on thumbnail pixel size, as ushort values (0 to 65535).
        /// </summary>
        ushort usThumbnailImageMaxWidth
        {
            get;
            set;
        }
        ushort usThumbnailImageMaxHeight
        {
            get;
            set;
        }

        /// <summary>
        /// The shared parameter set applied to jobs as a whole.
        /// </summary>
        CommonParams Params
        {
            get;
            set;
        }
        #endregion

    }
}
