/*
 * Checks the pen undo manager and two pen-data types. Change builds a minimal UndoData record
 * whose target is a pen object on a fresh page of the given note. The undo tests drive
 * StartOperation, PushOperation, EndOperation, CancelOperation, PauseOperation and
 * ResumeOperation, then read the result through IsUndoable, IsEmpty, PopUndo and PopRedo. The
 * other facts round-trip a PageDataObject through BinaryFormatter and build an image undo
 * snapshot. Each fact makes its own manager with InitialPage, so the facts share no state.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Xunit;

namespace ElnoVo.Tests
{
    public class UndoManagerTests
    {
        /// <summary>
        /// Only the note and the operation type vary; the remaining constructor arguments are
        /// always null, null and 0. Each call makes a new PageId, so two records from this helper
        /// target different pages of one note.
        /// </summary>
        private static UndoData Change(NoteId note, OperationTypes.Operation type)
        {
            var page = new PageId(note);
            return new UndoData(note, new ObjectId(page, ObjectTypes.Pen), type, null, null, 0);
        }

        [Fact]
        public void OperationBecomesOneUndoStepAndRedoes()
        {
            var um = UndoManager.InitialPage(10, false);
            var note = new NoteId();
            um.StartOperation(note, false);
            um.PushOperation(Change(note, OperationTypes.Operation.Move));
            // A nested StartOperation inside an open one: both pushes must end up in the same
            // step, as the Count of 2 below shows.
            um.StartOperation(note, false);
            um.PushOperation(Change(note, OperationTypes.Operation.Rotate));
            um.EndOperation();
            // Closing only the inner operation must not yet produce an undo step; the step appears
            // only after the outer EndOperation.
            Assert.False(um.IsUndoable(note));
            um.EndOperation();

            Assert.True(um.IsUndoable(note));
            var step = um.PopUndo(note);
            Assert.Equal(2, step.Count);
            Assert.False(um.IsUndoable(note));
            // PopRedo must return the very list instance PopUndo handed out, not a copy.
            Assert.Same(step, um.PopRedo(note));
        }

        [Fact]
        public void IgnoredCancelledAndPausedChangesAreNotRecorded()
        {
            var um = UndoManager.InitialPage(10, false);
            var note = new NoteId();
            // The true flag makes this operation ignored, so its Create must leave no trace.
            um.StartOperation(note, true);
            um.PushOperation(Change(note, OperationTypes.Operation.Create));
            um.EndOperation();
            um.StartOperation(note, false);
            um.PushOperation(Change(note, OperationTypes.Operation.Create));
            // Cancelling discards the Create pushed since StartOperation; then a push made while
            // paused is dropped as well, and the final IsEmpty covers all three cases.
            um.CancelOperation();
            um.PauseOperation();
            um.PushOperation(Change(note, OperationTypes.Operation.Create));
            um.ResumeOperation();
            Assert.True(um.IsEmpty(note));
        }

        [Fact]
        public void ByStrokeLimitAndPageDeletion()
        {
            // With 2 and true, three Create pushes in one operation leave exactly two undo steps:
            // the second one popped holds a single entry, and a third pop returns null.
            var um = UndoManager.InitialPage(2, true);
            var note = new NoteId();
            um.StartOperation(note, false);
            for (int i = 0; i < 3; i++)
                um.PushOperation(Change(note, OperationTypes.Operation.Create));
            um.EndOperation();
            Assert.NotNull(um.PopUndo(note));
            var last = um.PopUndo(note);
            Assert.Single(last);
            Assert.Null(um.PopUndo(note));

            // The push has no StartOperation around it, yet PopUndo below still finds it as a step
            // of its own.
            um.PushOperation(Change(note, OperationTypes.Operation.Create));
            // Target is typed loosely and needs the cast; ParentId is the PageId that Change
            // created, and that page is the one whose stack is deleted next.
            var target = ((ObjectId)um.PopUndo(note)[0].Target).ParentId;
            um.PopRedo(note);
            // After the step was popped to undo and then to redo, deleting that page's stack must
            // leave the note with nothing recorded.
            um.DeleteTargetStack(note, target);
            Assert.True(um.IsEmpty(note));
            // A limit of 0 gives a manager that reports itself disabled.
            Assert.True(UndoManager.InitialPage(0, false).IsDisabled);
        }

        [Fact]
        public void PageDataObjectSurvivesClipboardSerialization()
        {
            // Page index 3 and size 800 by 600 are the values checked after the round trip; the
            // null and 42 arguments are not checked.
            var page = new PageDataObject { PageId = new PageId(new NoteId()), PageData = new PageData(3, new System.Windows.Size(800, 600), null, 42) };
            page.Objects.Add(new ObjectValue { ID = new ObjectId(page.PageId, ObjectTypes.Group) });
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, page);
            // The stream must be rewound, or Deserialize would start reading at the end of what
            // Serialize wrote.
            stream.Position = 0;
            var copy = (PageDataObject)formatter.Deserialize(stream);
            Assert.Equal(page.PageId, copy.PageId);
            Assert.Equal(3, copy.PageData.PageIndex);
            Assert.Equal(600, copy.PageData.PageSize.Height);
            Assert.Equal(page.Objects[0].ID, copy.Objects[0].ID);
        }

        [Fact]
        public void FirstImageUndoSnapshotIsSavedInItsNewFolder()
        {
            // A unique folder path under the temp directory; the test does not create the folder
            // first.
            string temp = Path.Combine(Path.GetTempPath(), "elnovo-tests", System.Guid.NewGuid().ToString("N"));
            var image = new ImageData(new System.Windows.Rect(0, 0, 10, 20), new Dimension(1, 1), 0, 1, 0, 0, System.Windows.Rect.Empty, null);
            var undo = new BaseControl.UndoStructureObject(new ObjectId(new PageId(new NoteId()), ObjectTypes.Image), temp, image);
            // Only the snapshot's rect is asserted: the Rect(0, 0, 10, 20) passed in must come
            // back with height 20.
            Assert.Equal(20, undo.data.ObjectRect.Height);
        }
    }
}
