namespace Sharp.RenbeTix.SHPenControl
{
    /// <summary>
    /// An object that brackets a manipulation (move, rotate, rescale…) between a start and an end.
    /// </summary>
    internal interface IOperatable
    {
        void StartOperation();
        void EndOperation();
    }
}
