/*
 * Enumerates internal data command kinds and search sources, all numbered from zero.
 */
namespace Sharp.RenbeTix.SHPenDataAccess.Types
{
	internal enum CommandTypes
	{
		Dispose,
		Insert,
		Update,
		Delete,
		Reader
	}

	internal enum SearchTypes
	{
		None,
		NoteTitle,
		TextInput,
		InkAnalysis
	}
}
