using System.Collections.Generic;
using Sharp.RenbeTix.SHPenData;

namespace Sharp.RenbeTix.SHPenControl
{
    /// <summary>
    /// Undo history of the open notes: one UndoStack per note. Changes pushed between
    /// StartOperation and EndOperation become one undo step (an UndoCollection); with undo by
    /// stroke every pushed change is a step of its own. A limit of zero or less disables undo.
    /// </summary>
    internal class UndoManager
    {
        private static UndoManager page;

        private readonly int limit;
        private readonly bool byStroke;
        private readonly Dictionary<ID, UndoStack> stacks = new Dictionary<ID, UndoStack>();
        private readonly object locker = new object();

        private UndoCollection current;
        private int depth;
        private bool ignored;
        private int paused;

        private UndoManager(int limit, bool byStroke)
        {
            this.limit = limit;
            this.byStroke = byStroke;
        }

        /// <summary>Creates the page undo manager with the step limit and the by-stroke mode.</summary>
        public static UndoManager InitialPage(int limit, bool byStroke)
        {
            page = new UndoManager(limit, byStroke);
            return page;
        }

        /// <summary>The page undo manager; a disabled one until InitialPage runs.</summary>
        public static UndoManager Page()
        {
            if (page == null)
            {
                page = new UndoManager(0, false);
            }
            return page;
        }

        public bool IsDisabled { get { return limit <= 0; } }

        /// <summary>
        /// Starts an operation of the note. Nested starts join the outer operation. With ignore set,
        /// nothing the operation pushes is recorded.
        /// </summary>
        public void StartOperation(ID owner, bool ignore)
        {
            lock (locker)
            {
                if (depth == 0)
                {
                    current = new UndoCollection(owner);
                    ignored = ignore;
                }
                depth++;
            }
        }

        /// <summary>Ends an operation; the outermost end stores the collected changes as one step.</summary>
        public void EndOperation()
        {
            lock (locker)
            {
                if (depth == 0)
                {
                    return;
                }
                depth--;
                if (depth == 0)
                {
                    if (!ignored && current != null && current.Count > 0)
                    {
                        Store(current);
                    }
                    current = null;
                    ignored = false;
                }
            }
        }

        /// <summary>Drops the operation in progress and everything it collected.</summary>
        public void CancelOperation()
        {
            lock (locker)
            {
                depth = 0;
                current = null;
                ignored = false;
            }
        }

        public void PauseOperation()
        {
            lock (locker) { paused++; }
        }

        public void ResumeOperation()
        {
            lock (locker) { if (paused > 0) paused--; }
        }

        /// <summary>Records one change. Outside an operation the change is a step of its own.</summary>
        public void PushOperation(UndoData data)
        {
            lock (locker)
            {
                if (IsDisabled || paused > 0 || data == null)
                {
                    return;
                }
                if (depth > 0 && !byStroke)
                {
                    if (!ignored)
                    {
                        current.Add(data);
                    }
                    return;
                }
                if (depth > 0 && ignored)
                {
                    return;
                }
                var step = new UndoCollection(data.Owner);
                step.Add(data);
                Store(step);
            }
        }

        public UndoCollection PopUndo(ID owner)
        {
            lock (locker)
            {
                UndoStack stack;
                return stacks.TryGetValue(owner, out stack) ? stack.GetUndoData() : null;
            }
        }

        public UndoCollection PopRedo(ID owner)
        {
            lock (locker)
            {
                UndoStack stack;
                return stacks.TryGetValue(owner, out stack) ? stack.GetRedoData() : null;
            }
        }

        public bool IsUndoable(ID owner)
        {
            lock (locker)
            {
                UndoStack stack;
                return stacks.TryGetValue(owner, out stack) && stack.IsUndoable();
            }
        }

        public bool IsRedoable(ID owner)
        {
            lock (locker)
            {
                UndoStack stack;
                return stacks.TryGetValue(owner, out stack) && stack.IsRedoable();
            }
        }

        public bool IsEmpty(ID owner)
        {
            lock (locker)
            {
                UndoStack stack;
                return !stacks.TryGetValue(owner, out stack) || stack.IsEmpty();
            }
        }

        /// <summary>Removes every step of the note that touches the target (a page or an object).</summary>
        public void DeleteTargetStack(ID owner, ID target)
        {
            lock (locker)
            {
                UndoStack stack;
                if (stacks.TryGetValue(owner, out stack))
                {
                    stack.DeleteTarget(target);
                }
            }
        }

        /// <summary>Forgets the history of one note.</summary>
        public void Clear(ID owner)
        {
            lock (locker)
            {
                UndoStack stack;
                if (stacks.TryGetValue(owner, out stack))
                {
                    stack.Clear();
                    stacks.Remove(owner);
                }
            }
        }

        /// <summary>Forgets all history; called when the note layer shuts down.</summary>
        public void Finish()
        {
            lock (locker)
            {
                foreach (var stack in stacks.Values)
                {
                    stack.Clear();
                }
                stacks.Clear();
                CancelOperation();
                paused = 0;
            }
        }

        private void Store(UndoCollection step)
        {
            UndoStack stack;
            if (!stacks.TryGetValue(step.Owner, out stack))
            {
                stack = new UndoStack(limit);
                stacks.Add(step.Owner, stack);
            }
            stack.PushUndoData(step);
        }
    }
}
