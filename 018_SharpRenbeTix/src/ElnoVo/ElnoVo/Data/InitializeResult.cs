/*
 * Wraps a single boolean result that only its constructor ever sets.
 */
namespace ElnoVo.ElnoVo.Data
{
    public class InitializeResult
    {
        public bool IsCreateNewDB { get; private set; }

        public InitializeResult(bool isCreateDB)
        {
            IsCreateNewDB = isCreateDB;
        }
    }
}
