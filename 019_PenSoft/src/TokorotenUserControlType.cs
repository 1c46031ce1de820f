/*
 * User control kinds; SheetListEvent is 0, so it is the default, not None.
 */
namespace PenSoft
{
    internal enum TokorotenUserControlType
    {
        SheetListEvent,
        None
    }
}
