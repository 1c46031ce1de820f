/*
 * Declares the internal undo and redo pair, each taking an UndoData record.
 */
using Sharp.RenbeTix.SHPenData;

namespace Sharp.RenbeTix.SHPenControl
{
	internal interface IUndoable
	{
		void Undo(UndoData ud);
		void Redo(UndoData ud);
	}
}
