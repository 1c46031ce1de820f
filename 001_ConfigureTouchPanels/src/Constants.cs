/*
 * Limits on how many screens may be ticked as touch panels.
 */
namespace ConfigureTouchPanels
{
    internal static class Constants
    {
        internal static readonly int MaxNoOfBoardsInTokoroten = 3;
        internal static readonly int MinNoOfBoardsInTokoroten = 2;
    }
}
