/*
 * Driver info holding only the driver name, marshalled as a string pointer.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
internal struct DRIVER_INFO_1
{
	[MarshalAs(UnmanagedType.LPTStr)]
	public string pName;
}
