namespace Sharp.RenbeTix.SHPenControl
{
    internal class UndoManager
    {
    }
}
