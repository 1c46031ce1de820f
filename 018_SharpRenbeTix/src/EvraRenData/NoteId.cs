using System;

using Sharp.RenbeTix.EvraRenUtility;

namespace Sharp.RenbeTix.EvraRenData
{
/// <summary>
/// Identity of a note.
/// </summary>
[Serializable]
public class NoteId : ID
{
    public NoteId() : base() { }
    public NoteId(string noteId) : base(noteId) { }
}

}
