/*
 * Lists the top-level function categories, numbered from zero in declaration order.
 */
namespace PenSoft
{
    /// <summary>
    /// Framework
    /// </summary>
    public enum AllFunctionCategoryTitles
    {
        PenEraser,
        InsertObject,
        Select,
        Open,
        Save,
        Print,
        Others,
        Settings
    }
}
