/*
 * Declares one internal method that maps a bool flag and an int to an index.
 */
namespace Sharp.RenbeTix.ElnoVo.Note
{
    internal interface IIndex
    {
        int GenerateIndex(bool fingerOrOther, int index);
    }
}
