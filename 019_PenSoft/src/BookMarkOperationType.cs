/*
 * Bookmark operation kinds: none (0) or exporting bookmarks (1).
 */
namespace PenSoft
{
	public enum BookMarkOperationType
	{
		None,
		ExportBookMark
	}
}
