namespace Sharp.RenbeTix.EvraRenDataAccess.Types
{
	/// <summary>
	/// Dispose is zero and the default value.
	/// </summary>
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
