namespace PenSoft
{
    using System.Runtime.InteropServices;

    // Structure for Document-maintained items
    [StructLayout(LayoutKind.Sequential)]
    internal struct _DOCDMODE
    {
        /// <summary>
        /// All fields here are private and no constructor or setter is shown, so from managed code
        /// this block only fills and carries bytes in marshalling.
        /// </summary>
        private int wStructSize;            /* Size of this structure */
        private int dwFieldDDM;             /* Valid member fields of _DOCDMODE */
        /// <summary>
        /// The run of twelve single bytes keeps the following int at the offset native code
        /// expects; changing any byte to a wider type moves all later fields.
        /// </summary>
        private byte byJobComp;              /* Job Covnvert method */
        private byte byBitmapComp;           /* Compression method of the input data for bitmap image */
        private byte byBitmapCompOption;     /* Compression option of the input data for bitmap image */
        private byte byJpegSampleFactor;     /* Input image decoding scale factor */
        private byte byDLFormat;             /* Data format to be downloaded */
        private byte byOutputBPP;            /* Output color depth */
        private byte byUserPatternFillRatio; /* Tone of User pattern */
        private byte byOutputBitmap;         /* Method to output image data */
        private byte byOutputTexts;          /* Method to output text data */
        private byte byOutputVectors;        /* Method to output vector data */
        private byte byMinPenWidth;          /* Minimum Pen width */
        private byte byReduced;              /* Down sizing printing support flag */
        private int dwImageableWidthPixel;  /* Effective printing area width of the printer */
        private int dwImageableHeightPixel; /* Effective printing area height of the printer */
        private short nLeftMarginPixel;      /* Source left margin */
        private short nTopMarginPixel;       /* Source top margin */
        private short nSrcLeftMarginMilli;   /* Source left margin calibration value */
        private short nSrcTopMarginMilli;    /* Source top margin calibration value */
        private short nSrcRightMarginMilli;  /* Source right margin calibration value */
        private short nSrcBottomMarginMilli; /* Source bottom margin calibration value */
        private int wPenWidthRate;          /* Specify pen rate when min. pen width */
        private int dwDownloadRAM;          /* Font Memory amount assigned: KB */
        private int dwPaperFold;  /* Number of page for a photostat finisher in one time */
        private short nInsChapter;           /* Threshold used the cut face at binding	[0/1%]  */
        /// <summary>
        /// Values 0 to 4 per the comment: 0 off, 1 to 4 the save level.
        /// </summary>
        private byte byTonerSave;            /* Toner Save Print setting value(0:OFF,1-4:Level 1-4)*/
        /// <summary>
        /// Kept at zero as the comment requires; it also pads the struct to its expected size.
        /// </summary>
        private byte byReserved;             /* Reserved: MUST BE NULL                              */
    }
}
