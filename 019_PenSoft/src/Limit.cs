using Sharp.RenbeTix.SHPenData;

namespace PenSoft
{
    /// <summary>
    /// Shared compile-time limits; values are baked into callers at build time, so changing one
    /// needs every referencing assembly rebuilt.
    /// </summary>
    class Limit
    {
        //Maximum page count
        internal const int BASIC_INFO_MAX_PAGE_COUNT = 1000;
        /// <summary>
        /// Object and image caps are separate, so a page can reach the object limit while holding
        /// at most 50 images.
        /// </summary>
        internal const int BASIC_INFO_MAX_OBJECT_COUNT = 2000;
        internal const int BASIC_INFO_MAX_IMAGE_OBJECT_COUNT = 50;
        internal const int BASIC_INFO_MAX_UNDO = 50;

        // size of the thumbnail image
        internal const int THUMBNAIL_SIZE = 260;

        //Minimum size of the object that can be resized
        internal const double MIN_OBJECT_SIZE = 20;

        //Minimum font size
        internal const int MIN_FONT_SIZE = 8;

        //Maximum size of the page
        internal const int MAX_PAGE_WIDTH = 3840;
        /// <summary>
        /// Page size is bounded to 768..3840 wide and 768..2160 high.
        /// </summary>
        internal const int MAX_PAGE_HEIGHT = 2160;
        internal const int MIN_PAGE_WIDTH = 768;
        internal const int MIN_PAGE_HEIGHT = 768;

        //Maximum number of gookmarks
        internal const int MAX_NO_OF_BOOKMARKS = 10;

        //Height and width of the sticky note
        internal const int STICKY_NOTE_HEIGHT = 340;
        internal const int STICKY_NOTE_WIDTH = 300;

        // Maximum number of sticky notes per page.
        internal const int MAX_STICKY_NOTE_LIMIT_PER_PAGE = 20;

        // Window Actions Numbers.
        public const int WD_ACTIVATE = 300;
        public const int WD_MINIMIZE = 301;

        internal const int StickynoteCanvasType = 1;

        // Maximum number of sticky notes per sheet.
        internal const int MAX_STICKY_NOTE_LIMIT_PER_SHEET = 300;

    }
}
