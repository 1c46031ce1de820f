/*
 * Declares an internal callback taking two handles, a count and a bit-order value, returning bool.
 */
using System;

namespace Sharp.RenbeTix.SHPenControl.External.Twain.ImageKit
{
	internal delegate bool IKAfterScanProc(IntPtr hDIB, IntPtr hORG, int nCount, short sBitOrder);
}
