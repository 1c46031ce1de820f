/*
 * Checks ObservableDictionary as used for board lists. Insertion order survives removing a key and
 * adding it back, each change raises one CollectionChanged with the matching action, and a removal
 * that fails raises none. Removing entries inside a foreach over the dictionary must not throw.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using PenSoft;
using Xunit;

namespace SHPenSoftware.Tests
{
    /// <summary>
    /// The board lists and page extras: order, change notices, copies.
    /// </summary>
    public class ObservableDictionaryTests
    {
        [Fact]
        public void KeepsOrderAndReportsEachChange()
        {
            var boards = new ObservableDictionary<int, string>();
            var actions = new List<NotifyCollectionChangedAction>();
            boards.CollectionChanged += (s, e) => actions.Add(e.Action);

            boards.Add(3, "c");
            boards.Add(1, "a");
            boards.Add(2, "b");
            // Removing key 1 and adding it again puts it at the end, so the order becomes 3, 2, 1
            // rather than key order; setting key 3 through the indexer replaces its value in place
            // without moving it.
            boards.Remove(1);
            boards.Add(1, "a2");
            boards[3] = "c2";

            // ElementAt(i) walks the boards in the order they were opened, also after a removal.
            Assert.Equal(new[] { 3, 2, 1 }, boards.Keys.ToArray());
            Assert.Equal("a2", boards.ElementAt(2).Value);
            Assert.Equal(new[] { "c2", "b", "a2" }, boards.Values.ToArray());

            boards.Clear();
            Assert.Equal(new[]
            {
                NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Add,
                NotifyCollectionChangedAction.Remove, NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Replace,
                NotifyCollectionChangedAction.Reset,
            }, actions.ToArray());
        }

        [Fact]
        public void RemovingAMissingKeyChangesNothing()
        {
            var boards = new ObservableDictionary<int, string> { { 1, "a" } };
            int notices = 0;
            boards.CollectionChanged += (s, e) => notices++;
            Assert.False(boards.Remove(5));
            // Removing a key/value pair requires the value to match as well: key 1 exists but
            // "other" differs, so nothing is removed and no notice fires.
            Assert.False(boards.Remove(new KeyValuePair<int, string>(1, "other")));
            Assert.Equal(0, notices);
            Assert.Single(boards);
        }

        [Fact]
        public void EnumeratingWhileClosingBoardsIsSafe()
        {
            // Boards remove themselves from the list while the program walks it to close them.
            var boards = new ObservableDictionary<int, string> { { 1, "a" }, { 2, "b" }, { 3, "c" } };
            // The test expects this loop to finish without an exception and to leave the
            // dictionary empty.
            foreach (var board in boards)
                boards.Remove(board.Key);
            Assert.Empty(boards);
        }
    }
}
