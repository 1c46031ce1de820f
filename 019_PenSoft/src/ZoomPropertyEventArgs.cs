using System;

namespace PenSoft
{
	/// <summary>
	/// Events for Zoom Text Box
	/// </summary>
	public class ZoomPropertyEventArgs : EventArgs
	{
		/// <summary>
		/// The latest slider value; the same instance is overwritten on each change.
		/// </summary>
		public double Value { get; set; }
	}
}
