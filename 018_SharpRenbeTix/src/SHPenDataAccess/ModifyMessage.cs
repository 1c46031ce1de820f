/*
 * Carries a batch of insert, update and delete requests for one SQLite file. When the worker takes
 * it off the queue, Adjust folds every other queued ModifyMessage for the same path into this
 * batch, so those writes share one connection and one Commit. Run then executes the requests in
 * order and afterwards notifies each request that has a notification.
 */
namespace Sharp.RenbeTix.SHPenDataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Sharp.RenbeTix.SHPenDataAccess.Types;
    using System.IO;

    internal class ModifyMessage : IDataMessage
    {
        private string noteid;
        public String NoteId
        {
            get
            {
                return noteid;
            }
        }

        protected string path;
        private Collection<RequestQuery> requests;

        public ModifyMessage(string noteid, string path, RequestQuery request)
        {
            this.noteid = noteid;
            this.path = path;
            // The single request is wrapped in a new collection so that Adjust can append merged
            // requests to it.
            this.requests = new Collection<RequestQuery>();
            this.requests.Add(request);
        }

        public ModifyMessage(string noteid, string path, Collection<RequestQuery> requests)
        {
            this.noteid = noteid;
            this.path = path;
            // The caller's collection is stored by reference, so requests merged in by Adjust are
            // appended to that same collection.
            this.requests = requests;
        }

        /// <summary>
        /// Example: after this message for path A is dequeued, the rest of the queue is [M(A1),
        /// Final, M(B), M(A2)]. The requests of A1 and then A2 are appended here, and [Final, M(B)]
        /// is returned in its original order. The A2 writes therefore run before M(B). Paths are
        /// compared with case-sensitive string Equals, and note ids are not compared.
        /// </summary>
        public Queue<IDataMessage> Adjust(Queue<IDataMessage> queue)
        {
            var removal = new Queue<IDataMessage>();
            while (queue.Count > 0)
            {
                ModifyMessage message = null;
                var dequeued = queue.Dequeue();
                if (dequeued is ModifyMessage) {
                    message = dequeued as ModifyMessage;
                }
                if (message != null && path.Equals(message.path))
                {
                    foreach (var request in message.requests)
                    {
                        requests.Add(request);
                    }
                }
                else
                {
                    removal.Enqueue(dequeued);
                }
            }
            return removal;
        }

        public void Run()
        {
            // If the database file is missing, the whole batch, merged requests included, is
            // dropped and no notification fires.
            if (!File.Exists(path))
            {
                return;
            }
            using (var access = new SQLiteAccess(path))
            {
                foreach (var request in requests)
                {
                    // A command other than these three is skipped without error.
                    switch (request.Command)
                    {
                        case CommandTypes.Insert:
                            access.Insert(request.Query, request.Parameters,request.Condition);
                            break;
                        case CommandTypes.Update:
                            access.Update(request.Query, request.Parameters,request.Condition);
                            break;
                        case CommandTypes.Delete:
                            access.Delete(request.Query, request.Condition);
                            break;
                    }
                }

                access.Commit();
                // Notifications fire only after the whole batch has been committed.
                foreach (var request in requests)
                {
                    if (request.Notification != null)
                    {
                        request.Notification.Notify();
                    }
                }
            }
        }
    }
}
