namespace Sharp.RenbeTix.ElnoVo.MisaZo
{
    public class OutputControl
    {
    }
}
