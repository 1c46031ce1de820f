namespace Sharp.RenbeTix.SHPenControl
{
    internal partial class Page
    {
    }
}
