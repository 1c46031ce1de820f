/*
 * Wraps a callback as a data-queue message: Adjust leaves the queue unchanged, and Run invokes the
 * stored action on whatever thread processes the queue.
 */
using System;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.ElnoVo;
using System.Collections.Generic;

namespace Sharp.RenbeTix.SHPenDataAccess
{
    /// <summary>
    /// 通知処理
    /// </summary>
    class NotifyMessage : IDataMessage
    {
        Action action;
        int request = 0;

        public NotifyMessage(Action action, int request = 0)
        {
            this.action = action;
            this.request = request;
        }

        public Queue<IDataMessage> Adjust(Queue<IDataMessage> queue)
        {
            return queue;
        }

        public void Run()
        {
            // There is no catch here, so an exception thrown by the action reaches the caller of
            // Run.
            action.Invoke();
        }
    }
}
