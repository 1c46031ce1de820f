using Sharp.RenbeTix.ElnoVo.Note;

namespace PenSoft
{
    /// <summary>
    /// An object of the page kept by the window together with its on-canvas control; entries are
    /// looked up by the object's id (cc.Id).
    /// </summary>
    public class ObjectCollection
    {
        public ObjectInfoData cc;
    }
}
