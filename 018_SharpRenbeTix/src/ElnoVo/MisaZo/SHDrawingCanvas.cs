namespace Sharp.RenbeTix.ElnoVo.MisaZo
{
    public partial class SHDrawingCanvas : System.Windows.Controls.Canvas
    {
    }
}
