/*
 * Context menu actions: clipboard, grouping, rotation, z-order, property panels for each object
 * kind, duplicate, text, trimming and web search. None is 0.
 */
namespace PenSoft
{
	public enum ContextMenuMode
	{
		None,
		CutMode,
		CopyMode,
		PasteMode,
		DeleteMode,
		GroupMode,
		UnGroupMode,
		RotateRight,
		RotateLeft,
		Rotate180Degrees,
		RotateInsertDegrees,
		BringtoFront,
		SendtoBack,
		BringForward,
		SendBackward,
		Properties,
		PropertiesPen,
		PropertiesShape,
		PropertiesText,
		PropertiesLine,
		PropertiesImage,
		UnloadProperty,
		Duplicate,
		CreateText,
		Trimming,
		WebSearch
	}
}
