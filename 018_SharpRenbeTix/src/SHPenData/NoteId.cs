/*
 * Note identifier that adds nothing to ID except a distinct type.
 */
using System;

using Sharp.RenbeTix.SHPenUtility;

namespace Sharp.RenbeTix.SHPenData
{
[Serializable]
public class NoteId : ID
{
    public NoteId() : base() { }
    public NoteId(string noteId) : base(noteId) { }
}

}
