/*
 * Keeps a bounded history of UndoCollection entries with a cursor, undoIndex, that splits it into
 * undoable entries before the cursor and redoable entries at or after it. Pushing drops the redo
 * tail, appends the entry, trims the oldest entries past the limit and moves the cursor to the
 * end. GetUndoData steps the cursor back and returns the entry it lands on, and GetRedoData
 * returns the entry at the cursor and then steps forward, so the two calls mirror each other.
 * DeleteTarget removes every entry that touches a note, page or object, or anything below it, and
 * moves the cursor so that it keeps its place among the entries that remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sharp.RenbeTix.SHPenUtility;
using Sharp.RenbeTix.SHPenData.Types;

namespace Sharp.RenbeTix.SHPenData
{
    internal class UndoStack 
    {
        #region construct
        /// <summary>
        /// construct
        /// </summary>
        /// <param name="limit">size of the stack</param>
        public UndoStack(int limit) 
        {
            // With a limit of 0, each push is trimmed away at once, so the stack stays empty and
            // nothing can be undone.
            undoLimit = limit;
            stack = new List<UndoCollection>();
            undoIndex = 0;
        }

        #endregion

        #region public method

        /// <summary>
        /// push undo data
        /// </summary>
        /// <param name="uc">undo data</param>
        public void PushUndoData(UndoCollection uc) 
        {
            if(stack == null) return;
            
            // Drops any entries the user undid but did not redo; for example, with 5 entries and
            // undoIndex 3, entries 3 and 4 are removed before the new entry is added.
            stack.RemoveRange(undoIndex, stack.Count() - undoIndex);

            stack.Add(uc);
            
            int count = stack.Count();
            if(count > undoLimit){
                // Removes the oldest entries from the front; for example, a limit of 3 and a count
                // of 4 removes index 0.
                stack.RemoveRange(0, count - undoLimit);
            }
            
            // After a push the cursor is past the last entry, so nothing is redoable.
            undoIndex = stack.Count();
        }

        /// <summary>
        /// get undo data
        /// </summary>
        /// <returns>undo data</returns>
        public UndoCollection GetUndoData() 
        {
            UndoCollection returnUndo = null;
            // Returns null when there is nothing to undo, and the cursor does not move.
            if(stack.Count() == 0 || undoIndex == 0) 
            {
                returnUndo = null;
            }
            else 
            {
                // The cursor is decremented before it is read; with undoIndex 2 this returns
                // stack[1] and leaves the cursor at 1, which is also the entry the next redo
                // returns.
                undoIndex--;
                returnUndo = stack[undoIndex];
            }
            
            return returnUndo;
        }

        /// <summary>
        /// get redo data
        /// </summary>
        public UndoCollection GetRedoData() 
        {
            UndoCollection returnRedo = null;
            // Returns null when the cursor is already at the end.
            if((stack.Count() == 0 || stack.Count() <= undoIndex)) 
            {
                returnRedo = null;
            } 
            else 
            {
                // Reads at the cursor and then advances, so undo followed by redo returns the same
                // entry.
                returnRedo = stack[undoIndex];
                undoIndex++;
            }
            return returnRedo;
        }

        /// <summary>
        /// Clear 
        /// </summary>
        public void Clear() 
        {
            undoIndex = 0;
            stack.Clear();
        }

        /// <summary>
        /// Delete target with all its children.
        /// </summary>
        /// <param name="target">instance of ID class.</param>
        public void DeleteTarget(ID target) 
        {
            // in reverse order, delete all operations on the target.
            for(int i = stack.Count()-1; i >= 0; i--)
            {
                // The loop runs backwards so that RemoveAt only shifts entries that have already
                // been checked.
                UndoCollection col = stack.ElementAt(i);
                bool flag = false;
                foreach(UndoData data in col)
                {
                    ID comp = null;
                    // Lifts each entry's target to the same level as the target being deleted: for
                    // a note, a page target is replaced by its parent and an object target by its
                    // grandparent.
                    if(target is NoteId)
                    {
                        if(data.Target is NoteId)
                        {
                            comp = data.Target as NoteId;
                        }
                        else if(data.Target is PageId)
                        {
                            comp = (data.Target as PageId).ParentId;
                        }
                        else if(data.Target is ObjectId)
                        {
                            comp = (data.Target as ObjectId).ParentId.ParentId;
                        }
                    }
                    else if(target is PageId)
                    {
                        if(data.Target is PageId)
                        {
                            comp = data.Target as PageId;
                        }
                        else if(data.Target is ObjectId)
                        {
                            comp = (data.Target as ObjectId).ParentId;
                        }
                    }
                    else if(target is ObjectId)
                    {
                       if(data.Target is ObjectId)
                       {
                           comp = data.Target as ObjectId;
                       }
                    }
                    // One matching item is enough to mark the whole collection for removal.
                    if(comp != null && target.Equals(comp))
                    {
                        flag = true;
                    }
                }
                if(flag)
                {
                    stack.RemoveAt(i);
                    // When an entry before the cursor is removed, the cursor moves back by one;
                    // for [A,B,C] with undoIndex 2, removing A gives [B,C] with undoIndex 1, so C
                    // is still next to redo.
                    if(i < undoIndex)
                    {
                        undoIndex--;
                    }
                }
            }
        }

        /// <summary>
        /// check if the stack is empty
        /// </summary>
        public bool IsEmpty()
        {
            // Returns false if the list is null, as well as when it holds entries.
            if (stack != null && stack.Count == 0) 
            {
                return true;
            }
            return false;
        }

        public bool IsUndoable() 
        {
            // Checks only the cursor; a cursor above 0 means at least one entry lies before it.
            if (undoIndex == 0) 
            {
                return false;
            }
            return true;
        }

        public bool IsRedoable() 
        {
            if(stack != null && undoIndex < stack.Count) 
            {
                return true;
            }
            return false;
        }

        #endregion

        #region private field

        /// <summary>
        /// stock row datas in undo operation.
        /// </summary>
        private List<UndoCollection> stack = null;

        /// <summary>
        /// indicate the oridinal position
        /// </summary>
        private int undoIndex = 0;

        /// <summary>
        /// size of stock stack.
        /// </summary>
        private int undoLimit = 0;

        #endregion
    }
}
