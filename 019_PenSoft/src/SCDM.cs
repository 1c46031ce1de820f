namespace PenSoft
{
    using System.Runtime.InteropServices;

    // Structure for Project setting information
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct SCDM
    {
        /// <summary>
        /// Fixed field width for szProjName; changing it moves every member after the name.
        /// </summary>
        public const int PROJ_NAMELEN = 8;

        public short wChecker;		/* Common check field	*/
        public short wFieldSPI;		/* Field configuration	*/
        public int dwSignature;	/* Force to make the signature for a structure	*/
        public short wStructSize;	/* size of a structure	*/
        public short wStructVersion; /* version of a structure	*/
        /// <summary>
        /// Offsets of the four sub-blocks from the struct start; they must agree with where pub,
        /// doc, ext and dev sit once marshalled.
        /// </summary>
        public int dwPubOffset;	/* Offset of common member structure	*/
        public int dwDocOffset;	/* Offset of Job-held structure	*/
        public int dwExtOffset;	/* Offset of DEVMODE expanded structure	*/
        public int dwDevOffset;	/* Offset of PC device-held structure	*/

        /// <summary>
        /// Marshalled as a fixed ANSI buffer of PROJ_NAMELEN bytes; longer names are truncated, and
        /// the buffer keeps room for a terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PROJ_NAMELEN)]
        public string szProjName;	/* Project name	*/

        public DEVMODE pub;          /* Shared structure among deviecs	*/
        public _DOCDMODE doc;
        public _EXTDMODE ext;        /* Extended structure of DEVMODE    */
        public _DEVDMODE dev;
    }
}
