using CrtImplementationDetails;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Sharp.JALMETRA.SoftDSS
{
    /// <summary>
    /// Notifies the progress and callers can cancel job by returning Cancel in the callback.  
    /// </summary>
    /// <param name="sender">instance object</param>
    /// <param name="e">information about the progress</param>
    public delegate void ProgressEventHandler(object sender, SoftDSSEventArgs e);
    /// <summary>
    /// Internal callback signature carrying per-page results. orientation and pageAttribute arrive
    /// as bytes, and presumably map to OrientationCode and PageAttributeCode.
    /// </summary>
    [SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    [SuppressMessage("Microsoft.Security", "CA2118:ReviewSuppressUnmanagedCodeSecurityUsage")]
    internal delegate void OnJobProgress(
               int id, 
               CoreStatus status, 
               int currentPageNum, 
               int totalPageNum,
               int progress, 
               int err, 
               byte pageAttribute, 
               byte orientation, 
               short skewAngle, 
               int totalMarkerNumberOut);



    #region AdditionalRegions
    /// <summary>
    /// Implicit numbering gives Up=1, Right=2, Down=3 and Left=4, matching the Rotation enum
    /// values. Unknown=0 has no Rotation counterpart.
    /// </summary>
    public enum OrientationCode : int
    {
        /// <summary>
        /// Orientation could not be determined.
        /// </summary>
        Orientation_Unknown = 0,

        /// <summary>
        /// The document is in an upright orientation. No rotation is being suggested.
        /// </summary>
        Orientation_Up,

        /// <summary>
        /// This document has been determined to be rotated 90 degrees to the right (clockwise).
        /// </summary>
        Orientation_Right,

        /// <summary>
        /// This message indicates that the document is upside down (flipped over) and should be rotated yet another 90 degrees to be upright.
        /// </summary>
        Orientation_Down,

        /// <summary>
        /// This message indicates that the document should be rotated 90 degrees to the left (i.e. counter‐clockwise) to get it to be upright.
        /// </summary>
        Orientation_Left
    }

    /// <summary>
    /// Values are Unknown=0, Blank=1 and NonBlank=2. A zero from the engine means no determination
    /// was made.
    /// </summary>
    public enum PageAttributeCode : int
    {
        PageAttribute_Unknown = 0,

        PageAttribute_Blank,

        PageAttribute_NonBlank
    }

    /// <summary>
    /// Values run 0 to 3 in job order. Canceled=3 is the status reported after a job stops early.
    /// </summary>
    public enum CoreStatus : int
    {
        Initialization,

        PageHandling,

        Finalization,

        Canceled
    }

    /// <summary>
    /// The numbering runs row by row except 0, which is the center. Values 1 to 3 are the top row,
    /// 4 and 5 the middle sides, and 6 to 8 the bottom row.
    /// </summary>
    public enum FitCropInPosition : byte
    {
        /// <summary>
        /// Output image will be cropped at its center.
        /// </summary>
        CenterCenter = 0,
        /// <summary>
        /// Output image will be cropped at used top left.
        /// </summary>
        TopLeft = 1,
        /// <summary>
        /// Output image will be cropped at its center top.
        /// </summary>
        TopCenter = 2,
        /// <summary>
        /// Output image will be cropped at used top right.
        /// </summary>
        TopRight = 3,
        /// <summary>
        /// Output image will be cropped at its center left.
        /// </summary>
        CenterLeft = 4,
        /// <summary>
        /// Output image will be cropped at its center right.
        /// </summary>
        CenterRight = 5,
        /// <summary>
        /// Output image will be cropped at its bottom left.
        /// </summary>
        BottomLeft = 6,
        /// <summary>
        /// Output image will be cropped at its bottom center.
        /// </summary>
        BottomCenter = 7,
        /// <summary>
        /// Output image will be cropped at its bottom right.
        /// </summary>
        BottomRight = 8
    }

    public enum ModePdfCreationDateCode : int
    {
        /// <summary>
        /// PdfDate is 1. The underlying type is int, unlike the byte-based option enums.
        /// </summary>
        PdfDate_OFF = 0,
        PdfDate,
    }


    #endregion
}
