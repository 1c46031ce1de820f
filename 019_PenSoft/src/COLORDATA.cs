/*
 * Color settings block marshalled with sequential layout, so fields go to native memory in
 * declaration order. Every short falls on an even offset, so there is no padding: one short,
 * sixteen bytes, eleven shorts and six bytes make 46 bytes. Reordering or retyping a field shifts
 * every later offset.
 */
using System.Runtime.InteropServices;

namespace PenSoft
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct COLORDATA
	{
		public short wFieldCD;
		public byte byDocType;
		public byte byColRender;
		public byte byUCRSelect;
		public byte byScreeningBmp;
		public byte byScreeningGraph;
		public byte byScreeningText;
		public byte byColMode;
		public byte byPrnMode;
		public byte bySpotColorMathing;
		public byte byInputProfile;
		public byte byOutputProfile;
		public byte byInkSimulation;
		public byte byIntentBmp;
		public byte byIntentGraph;
		public byte byIntentText;
		public byte byResolType;
		public short nBrightness;
		public short nContrast;
		public short nSaturation;
		public short nRedStrength;
		public short nGreenStrength;
		public short nBlueStrength;
		public short nGBRed;
		public short nGBGreen;
		public short nGBBlue;
		public short nScreenFreq;
		public short nScreenAng;
		public byte byInputProfileDevice;
		public byte byOutputProfileDevice;
		public byte byDensity;
		public byte byDitherID;
		public byte bySharpness;
		public byte by2Colors;
	}
}
