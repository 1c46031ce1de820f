namespace PensoftCLITool
{
    /// <summary>
    /// This Limit class are used to limit items / variables.
    /// </summary>
    public class Limit
    {
        /// <summary>
        /// Constant for maximum number of pages(sheets).
        /// </summary>
        internal const int BASIC_INFO_MAX_PAGE_COUNT = 1000;
        /// <summary>
        /// Constant for maximum shape object count of a single page.
        /// </summary>
        internal const int BASIC_INFO_MAX_OBJECT_COUNT = 2000;
        /// <summary>
        /// Constant for maximum image object count of a single page.
        /// </summary>
        internal const int BASIC_INFO_MAX_IMAGE_OBJECT_COUNT = 50;
        /// <summary>
        /// Constant for max count of Undo in each Page.
        /// </summary>
        internal const int BASIC_INFO_MAX_UNDO = 50;
        /// <summary>
        /// Constant for maximum number of sticky notes per sheet (as in the pen program).
        /// </summary>
        internal const int MAX_STICKY_NOTE_LIMIT_PER_SHEET = 300;
        /// <summary>
        /// Contant for thumbnail page width and height.
        /// </summary>
        internal const int THUMBNAIL_SIZE = 260;
        /// <summary>
        /// Constant for minimum value of width and height of object. 
        /// </summary>
        internal const double MIN_OBJECT_SIZE = 20;
        /// <summary>
        /// Constant for minimum font size.
        /// </summary>
        internal const int MIN_FONT_SIZE = 8;
        /// <summary>
        /// Constant for maximum page width.
        /// </summary>
        internal const int MAX_PAGE_WIDTH = 3840;
        /// <summary>
        /// Constant for maximum page height.
        /// </summary>
        internal const int MAX_PAGE_HEIGHT = 2160;
        /// <summary>
        /// Contant for minimum page width.
        /// </summary>
        internal const int MIN_PAGE_WIDTH = 768;
        /// <summary>
        /// Constant for minimum page height.
        /// </summary>
        internal const int MIN_PAGE_HEIGHT = 768;
    }
}
