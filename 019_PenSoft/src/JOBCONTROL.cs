/*
 * Job control block in sequential layout: a short, four bytes, a short and an int, filling 12
 * bytes without padding.
 */
using System.Runtime.InteropServices;

namespace PenSoft
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct JOBCONTROL
	{
		public short wFieldJC;
		public byte byRetention;
		public byte byPinEncryption;
		public byte byDocumentFiling;
		public byte byJobType;
		public short nDocFilingFolder;
		public int dwReserved1;
	}
}
