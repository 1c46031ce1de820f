using System;

namespace PenSoft
{
	[Flags]
	public enum CommandLineCommands
	{
		/// <summary>
		/// None is 1, not 0, so it is a real flag bit that can be combined with the others and
		/// tested with HasFlag.
		/// </summary>
		None = 1,
		Maximized = 2,
		Normal = 4,
		Location = 8,
		Transparent = 0x10,
		Writing = 0x20,
		/// <summary>
		/// The file given is an XML file of objects (pen tool plus) to create on the board.
		/// </summary>
		CustomToolsFilePath = 0x40
	}
}
