/*
 * Checks UndoStack's capacity limit and its redo handling. Pushing past the limit drops the oldest
 * entry, undo makes entries available to redo, and a new push clears redo.
 */
using Sharp.RenbeTix.SHPenData;
using Xunit;

namespace ElnoVo.Tests
{
    public class UndoStackTests
    {
        [Fact]
        public void OldestEntriesDropPastTheLimit()
        {
            var owner = new NoteId();
            var stack = new UndoStack(3);
            var entries = new UndoCollection[4];
            // Four entries go into a stack of three, so entry 0 is dropped; undo then returns
            // entries 3, 2 and 1, and after that null.
            for (int i = 0; i < 4; i++)
            {
                entries[i] = new UndoCollection(owner);
                stack.PushUndoData(entries[i]);
            }

            Assert.Same(entries[3], stack.GetUndoData());
            Assert.Same(entries[2], stack.GetUndoData());
            Assert.Same(entries[1], stack.GetUndoData());
            Assert.Null(stack.GetUndoData());
            Assert.False(stack.IsUndoable());
            // The last entry undone, entries[1], is the first one redo returns.
            Assert.Same(entries[1], stack.GetRedoData());
        }

        [Fact]
        public void NewPushDiscardsRedo()
        {
            var stack = new UndoStack(5);
            var owner = new NoteId();
            stack.PushUndoData(new UndoCollection(owner));
            stack.PushUndoData(new UndoCollection(owner));
            stack.GetUndoData();
            Assert.True(stack.IsRedoable());
            stack.PushUndoData(new UndoCollection(owner));
            Assert.False(stack.IsRedoable());
        }
    }
}
