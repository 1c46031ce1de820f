namespace PenSoft
{
    using System.Runtime.InteropServices;

    // Extend structure of DEVMODE
    [StructLayout(LayoutKind.Sequential)]
    internal struct _EXTDMODE
    {
        /// <summary>
        /// A short here but an int in _DOCDMODE, so the two size fields are not interchangeable
        /// when checking sizes.
        /// </summary>
        public short wStructSize;        /* Size of this structure */
        public short wFieldEDM;          /* Valid member fields of _EXTDMODE */
        /// <summary>
        /// Two 32-bit field masks follow the 16-bit mask; all three mark which members below carry
        /// meaning.
        /// </summary>
        public int dwFieldEDM1;         /* Valid member fields 1 of _EXTDMODE */
        public int dwFieldEDM2;         /* Valid member fields 2 of _EXTDMODE */
        public byte byNupX;               /* N-up lateral Number of page */
        public byte byNupY;               /* N-up vertical Number of page */
        public byte byNupOrder;           /* Start posistion of N-up print */
        public byte byPoster;             /* Poster print directive */
        public byte byPamph;              /* Pamphlet print output */
        public byte byBindedge;           /* Binding method when pamphlet print */
        public byte byStaple;             /* Number of stapling */
        public byte byCusUnits;           /* User-in-arbitrarily page size's working unit */
        public byte byZoomUnit;           /* Reduction/enlarging printing's 
								       interpretation means reducing/enlarging factor */
        public byte byMgnShift;           /* Horizontal Margin shift	  */
        public byte byMgnShiftY;          /* Vertical Margin shift	   */
        public byte byThresholdArray;     /* Array method for bi-level image */
        /// <summary>
        /// Horizontal factor; nZoomY below holds the vertical one, and byZoomUnit decides how both
        /// are read.
        /// </summary>
        public short nZoom;               /* Magnification of enlarging or reducing */
        public short nZoomY;              /* Magnification of enlarging/reducing res
								       ulting from expansion and reduction of raster image */
        public short nZoomSrcPaperSize;
        public short nOverlap;            /* Overlap width for enlarging printing */
        public short nFTPPaperSize;       /* Paper size to be used when performing A3 F
								       ull Page Print in Portrait Direction */
        public short nPamphPaperSize;     /* Sheet Size when performing pamphlet print */
        public short nSignature;          /* Number of sheets of paper per fold */
        public short nOutput;             /* Output direction	   */
        public short nMgnShiftPixel;      /* Horizontal Margin shift amount	  */
        public short nMgnShiftYPixel;     /* Vertical Margin shift amount  */
        public short nCbnTopPaperSource;  /* Paper source of the first page
									    at the time of Re-sheeting Mode */
        public short nCbnPaperSource;     /* Paper source of the second page or subsequ
								       ent at the time of Re-sheeting Mode */
        public short nDiffPaperSource;    /* Paper source when Different Paper mode */
        public short nDiffPaperType;      /* Paper type corresponding to the
								       specified Paper source when Different Paper mode */
        public short nDiffPaperSourceLast;/* Last Paper source when Different Paper mode */
        public short nDiffPaperTypeLast;  /* Last page's paper type corresponding to the
								       specified Paper source when Different Paper mode */
        public short nTransPaperSource;   /* Paper source when print by insert OHP or co
								       lor paper before video output  */
        public short nTransPaperType;     /* Paper type corresponding to the
									   specified Paper source when print by insert OHP
									   or color paper before video output */
        public short nTabShiftPixel;      /* Width displaced to horizontal direction in
								       the Zigzag shifting when using the index paper */
        public short nOverlayFile;        /* Number of overlay configured */
        public short nWatermark;          /* Number of watermark configured   */
        public short nImageStamp;         /* Number of image printed on the whole surface of a page */
        public short nAntiCopy;           /* Number of anti-Copy function configured  */
        public short nDiffPaper;          /* Number of configured pages for Different Paper Mode */
        public short nTabPrint;           /* Number of configured pages for Tab print */
        public short nCarbonCopy;         /* Number of copies for carbon copy */
        /// <summary>
        /// Units are 1/1000 m, unlike the Pixel fields nearby; mixing the two scales gives wrong
        /// sizes.
        /// </summary>
        public short nDstWidthMilli;      /* Effective width of imageable area at resizing (in 1/1000 m) */
        public short nDstHeightMilli;     /* Effective height of imageable area at resizing (in 1/1000 m) */
        public short nDstLeftMarginPixel; /* Size to be shifted on the horizontal positi
								       on of the insert sheet */
        public short nDstTopMarginPixel;  /* Size to be shifted on the vertical position of the insert sheet */
        /// <summary>
        /// Values 0 to 4 per the comment: 0 off, 1 to 4 a level.
        /// </summary>
        public short dmDuplexSave;           /* Duplex printing mode for Large Size Direct,(0:OFF,1-4:Level 1-4)*/
        public short dmDefaultSourceSave;    /* Paper source to use for Large Size Direct */
        /// <summary>
        /// Pixel values are 32-bit here while the margin and shift values above are 16-bit.
        /// </summary>
        public int dwCusWidthPixel;         /* Custom paper width [pixel]   */
        public int dwCusLengthPixel;        /* Custom paper length [pixel]   */
        public int dwDstWidthPixel;         /* Own machine caliberating effective print width [pixel] */
        public int dwDstHeightPixel;        /* Effective printing height of the printer [pixel] */
        public int dwZoomWidthPixel;        /* Zoom print width[pixel]     */
        public int dwZoomHeightPixel;       /* Zoom print height[pixel]    */
        public byte byResolution;           /* Resolution mode */
        public byte byPosterSave;            /* Poster print when using Paper Fold */
        public byte byDocPatternCol;
        public byte byPunchType;           /* Punch type */
        public short nCbnTopPaperType;      /* Paper type of the first page at the time of Re-sheeting Mode */
        public short nCbnPaperType;         /* Paper type of the second page or subsequen
								       t at the time of Re-sheeting Mode */
        private JOBCONTROL JobCtrl;            /* Job Control structure */
        private COLORDATA ColData;             /* Color data structure  */
        private PCFAXINFO PCFax;               /* PC FAX structure      */
    }
}
