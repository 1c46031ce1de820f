/*
 * Sequential-layout block of three shorts followed by six bytes, 12 bytes in all with no padding.
 */
using System.Runtime.InteropServices;

namespace PenSoft
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct PCFAXINFO
	{
		public short wColorMode;
		public short wCompType;
		public short wRotate;
		public byte byWovenIndex;
		public byte byLayoutPrint;
		public byte byDuplexStyle;
		public byte wReserved1;
		public byte wReserved2;
		public byte wReserved3;
	}
}
