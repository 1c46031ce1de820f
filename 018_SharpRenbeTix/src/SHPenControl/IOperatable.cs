namespace Sharp.RenbeTix.SHPenControl
{
    internal interface IOperatable
    {
    }
}
