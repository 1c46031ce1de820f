/*
 * Three sticky note states; Create is the default since values start at 0.
 */
namespace PenSoft.StickyNotes.ModelService
{
    public enum StickyNoteState
    {
        Create,
        Open,
        Duplicate
    };
}
