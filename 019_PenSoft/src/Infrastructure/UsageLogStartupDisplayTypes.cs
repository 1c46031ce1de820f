namespace PenSoft
{
    /// <summary>
    /// How the program was asked to start, as the usage log tells them apart; the values are
    /// flags of the parsed command line (CommandLineArgumentHandler.CommandLineArguments).
    /// </summary>
    public static class UsageLogStartupDisplayTypes
    {
        /// <summary>
        /// Only multi-board mode: a running copy is asked to open the board list as well.
        /// </summary>
        public const CommandLineCommands MultiBoardModeOnly = (CommandLineCommands)0x80;
    }
}
