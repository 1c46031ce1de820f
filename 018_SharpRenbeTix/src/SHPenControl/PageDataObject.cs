namespace Sharp.RenbeTix.SHPenControl
{
    [System.Serializable]
    public class PageDataObject
    {
    }
}
