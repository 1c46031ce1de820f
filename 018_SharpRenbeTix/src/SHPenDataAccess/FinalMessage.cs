/*
 * When run, marks the shared worker as finishing. It leaves the queue unchanged, so messages
 * already queued behind it still run.
 */
namespace Sharp.RenbeTix.SHPenDataAccess
{
    using Sharp.RenbeTix.ElnoVo;
    using System.Collections.Generic;

    internal class FinalMessage : Sharp.RenbeTix.SHPenDataAccess.IDataMessage
    {
        public FinalMessage()
        {
        }

        public Queue<IDataMessage> Adjust(Queue<IDataMessage> queue)
        {
            return queue;
        }

        public void Run()
        {
            DataAccessThread.GetInstance().IsFinishing = true;
        }
    }
}
