/*
 * Five sticky note colours with fixed values 0 to 4; Yellow, at 0, is the default.
 */
namespace PenSoft.StickyNotes.ModelService
{
    public enum StickyNoteColor
    {
        Yellow = 0,
        Red = 1,
        Blue = 2,
        Green = 3,
        White = 4
    };
}
