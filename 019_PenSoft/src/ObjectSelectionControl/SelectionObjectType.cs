/*
 * Kinds of selectable item: object, text, sheet or line, numbered 0–3.
 */
namespace ObjectSelectionControl
{
	public enum SelectionObjectType
	{
		Object,
		Text,
		Sheet,
		Line
	}
}
