using Sharp.RenbeTix.SHPenData.Types;

namespace Sharp.RenbeTix.SHPenObject
{
    /// <summary>
    /// Object kinds as stored in the object table's object_type column, for the ones the search
    /// index covers: ink (pen strokes) and typed text.
    /// </summary>
    internal static class NoteObject
    {
        public const int Ink = (int)ObjectTypes.Pen;
        public const int Text = (int)ObjectTypes.Text;
    }
}
