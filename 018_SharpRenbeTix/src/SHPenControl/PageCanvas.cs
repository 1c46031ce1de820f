namespace Sharp.RenbeTix.SHPenControl
{
    internal class PageCanvas : System.Windows.Controls.Canvas
    {
    }
}
