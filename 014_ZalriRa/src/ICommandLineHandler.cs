/*
 * Contract App uses to run the command-line arguments, so the handler can be swapped.
 */
namespace ZalriRa
{
    public interface ICommandLineHandler
    {
        void Execute(string[] commandLineArgs);
    }
}
