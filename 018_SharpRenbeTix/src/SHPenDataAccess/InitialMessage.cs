/*
 * Supplies a data-queue message that does nothing when processed: Adjust passes the queue back
 * unchanged and Run is empty, so it only marks a position in the queue.
 */
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.ElnoVo;
using System.Collections.Generic;
using Sharp.RenbeTix.SHPenDataAccess;


namespace Sharp.RenbeTix.SHPenDataAccess
{
    /// <summary>
    /// このインスタンスが生成された段階で、最後に実行した Query が完了しているメッセージ
    /// </summary>
    class InitialMessage : IDataMessage
    {
        public InitialMessage()
        {
        }

        #region IDataMessage

        /// <summary>
        /// Returning the same queue leaves the pending messages as they are.
        /// </summary>
        public Queue<IDataMessage> Adjust(Queue<IDataMessage> queue)
        {
            return queue;
        }

        public void Run()
        {
        }

        #endregion
    }
}
