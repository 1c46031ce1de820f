using Sharp.RenbeTix.SHPenData.Types;

namespace Sharp.RenbeTix.SHPenControl
{
    /// <summary>
    /// Page kinds as the canvas names them. A sticky note emulates a paper note on top of a page.
    /// </summary>
    internal static class PageControl
    {
        public enum PageType
        {
            Normal = PageTypes.Normal,
            Emulation = PageTypes.StickyNote
        }
    }
}
