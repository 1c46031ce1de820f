/*
 * When run, it only calls the stored notification. Its Adjust returns the queue unchanged, so
 * messages behind it keep their order. A ModifyMessage ahead of it may still pull in writes queued
 * behind it.
 */
namespace Sharp.RenbeTix.SHPenDataAccess
{
    using System.Collections.Generic;

    internal class SuspendMessage : IDataMessage
    {
        string noteId;
        INotifiable notification;
        public SuspendMessage(string noteId,INotifiable notifySuspend)
        {
            this.notification = notifySuspend;
            this.noteId = noteId;
        }
        public Queue<IDataMessage> Adjust(Queue<IDataMessage> queue)
        {
            return queue;
        }
        public void Run()
        {
           notification.Notify();
        }
    }
}
