/*
 * Routes modification messages to the data-access thread, holding them back per note while that
 * note is suspended. All per-note state lives in the static NoteStatuses dictionary, and every
 * public entry except Notification locks on it, so PostMessage, Suspend, Resume and Clear never
 * interleave. Suspend marks a note and sends a SuspendMessage; later PostMessage calls for that
 * note are queued instead of sent. Resume flushes that queue in arrival order to DataAccessThread
 * and only then marks the note Idle.
 */
using System.Collections.Generic;
using System.Linq;
using Sharp.RenbeTix.SHPenData;

namespace Sharp.RenbeTix.SHPenDataAccess
{
    /// <summary>
    /// 非同期でSQLを実行するクラス
    /// </summary>
    internal class AsyncDataController
    {
        #region Main Members -----------------------------------------------------------------------

        private enum StatusTypes
        {
            Idle = 0,
            Suspend = 1
        }
        /// <summary>
        /// Per-note state: a status flag plus a FIFO of messages held while suspended. Its queue is
        /// only touched from callers in this class that already hold the lock on NoteStatuses.
        /// </summary>
        private class NoteStatus
        {
            private StatusTypes status;
            public StatusTypes Status
            {
                get { return status; }
                set { this.status = value; }
            }

            public bool IsSuspend
            {
                get
                {
                    return (this.status == StatusTypes.Suspend) ? true : false;
                }
            }

            public bool IsEmptyQueue
            {
                get
                {
                    return (this.queue.Count <= 0) ? true : false;
                }
            }

            public NoteStatus(StatusTypes status)
            {
                this.status = status;
            }

            Queue<IDataMessage> queue = new Queue<IDataMessage>();
            public void PushQuery(IDataMessage message)
            {
                this.queue.Enqueue(message);
            }
            /// <summary>
            /// Drains first-in, first-out, so held messages reach DataAccessThread in the order
            /// they were posted; an empty queue sends nothing.
            /// </summary>
            public void SendPooledQuery()
            {
                if (!this.IsEmptyQueue)
                {
                    var synclock = DataAccessThread.GetInstance();
                    while (0 < this.queue.Count)
                    {
                        var query = this.queue.Dequeue();
                        synclock.SendMessage(query);
                    }
                }
            }
            public void ClearQuery()
            {
                this.queue.Clear();
            }
        }

        /// <summary>
        /// Keyed by note id. Entries are added lazily by GetNoteStatus or SetNoteStatus and removed
        /// only by Clear.
        /// </summary>
        private static Dictionary<string, NoteStatus> NoteStatuses = new Dictionary<string, NoteStatus>();


        public static void PostMessage(ModifyMessage message)
        {
            lock (AsyncDataController.NoteStatuses)
            {
                string noteId = message.NoteId;
                // A null, empty or whitespace note id can never be suspended, so such a message
                // goes straight through.
                if (string.IsNullOrWhiteSpace(noteId))
                {
                    AsyncDataController.SendMessage(message);
                    return;
                }
                // GetNoteStatus registers an unknown note as Idle, so the indexer on the next line
                // always finds the key.
                if (AsyncDataController.GetNoteStatus(noteId).IsSuspend)
                {
                    AsyncDataController.NoteStatuses[noteId].PushQuery(message);
                }
                else
                {
                    AsyncDataController.SendMessage(message);
                }
            }
        }

        public static void Suspend(string noteId, INotifiable notification)
        {
            lock (AsyncDataController.NoteStatuses)
            {
                // The status is set before the SuspendMessage is sent, both under the lock, so any
                // PostMessage for this note made after Suspend returns is queued rather than sent.
                AsyncDataController.SetNoteStatus(noteId, AsyncDataController.StatusTypes.Suspend);
                AsyncDataController.SendMessage(new SuspendMessage(noteId, notification));
            }
        }

        /// <summary>
        /// No lock and no note: the NotifyMessage is sent at once, even while notes are suspended.
        /// </summary>
        public static void Notification(System.Action action)
        {
            AsyncDataController.SendMessage(new NotifyMessage(action, 0));
        }

        public static void Resume(string noteId)
        {
            lock (AsyncDataController.NoteStatuses)
            {
                // Pooled messages are flushed before the status goes back to Idle, and the lock
                // keeps a new message for this note from slipping in between. Resuming a note that
                // was never suspended just registers it as Idle.
                AsyncDataController.GetNoteStatus(noteId).SendPooledQuery();
                AsyncDataController.SetNoteStatus(noteId, AsyncDataController.StatusTypes.Idle);
            }
        }

        private static void SendMessage(IDataMessage message)
        {
            var synclock = DataAccessThread.GetInstance();
            synclock.SendMessage(message);
        }

        /// <summary>
        /// Upsert: changes the status of an existing entry or adds one with an empty queue, then
        /// returns the stored entry. Every caller already holds the lock.
        /// </summary>
        private static NoteStatus SetNoteStatus(string noteId, StatusTypes type)
        {
            if (AsyncDataController.NoteStatuses.Keys.Contains(noteId))
            {
                AsyncDataController.NoteStatuses[noteId].Status = type;
            }
            else
            {
                AsyncDataController.NoteStatuses.Add(noteId, new NoteStatus(type));
            }
            return AsyncDataController.NoteStatuses[noteId];
        }
        private static NoteStatus GetNoteStatus(string noteId)
        {
            NoteStatus result = null;
            if (AsyncDataController.NoteStatuses.Keys.Contains(noteId))
            {
                result = AsyncDataController.NoteStatuses[noteId];
            }
            else
            {
                result = AsyncDataController.SetNoteStatus(noteId, StatusTypes.Idle);
            }
            return result;
        }
        #endregion

        /// <summary>
        /// This function must call when the program end.
        /// </summary>
        public static void Clear()
        {
            // Each queue is emptied before the dictionary is cleared, so messages still held for
            // suspended notes are dropped without being sent.
            lock (AsyncDataController.NoteStatuses)
            {
                var keys = AsyncDataController.NoteStatuses.Keys;
                foreach (var key in keys)
                {
                    NoteStatuses[key].ClearQuery();
                }
                AsyncDataController.NoteStatuses.Clear();
            }
        }
    }
}
