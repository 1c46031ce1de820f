/*
 * Runs queued IDataMessage objects one at a time on a single background thread of below-normal
 * priority, which the first GetInstance call creates. SendMessage adds to the queue under a lock.
 * The worker checks every 50 ms, takes one message and lets its Adjust replace the rest of the
 * queue, then runs it. An exception from one message goes to SHPenException.Get and the loop
 * carries on.
 */
namespace Sharp.RenbeTix.SHPenDataAccess
{
    using Sharp.RenbeTix.ElnoVo;
    using System;
    using System.Collections.Generic;
    using System.Threading;

    internal class DataAccessThread : IDisposable
    {
        private static DataAccessThread singleton;
        private Thread workerThread;
        private const int interval = 50;

        bool finish = false;
        /// <summary>
        /// One-way flag: once it is true it cannot be set back, and from then on SendMessage drops
        /// new messages.
        /// </summary>
        public bool IsFinishing
        {
            get
            {
                return finish;
            }
            set
            {
                if (!finish)
                {
                    finish = value;
                }
            }
        }

        Queue<IDataMessage> Queue = new Queue<IDataMessage>();
        Object locker = new Object();

        private DataAccessThread() { }
        
        public static DataAccessThread GetInstance()
        {
            if (DataAccessThread.singleton == null)
            {
                DataAccessThread.singleton = new DataAccessThread();
                DataAccessThread.singleton.Start();
            }
            return DataAccessThread.singleton;
        }

        private void Start()
        {
            this.workerThread = new Thread(DoWork);
            this.workerThread.IsBackground = true;
            this.workerThread.Priority = ThreadPriority.BelowNormal;
            this.workerThread.Start();
        }

        public void SendMessage(IDataMessage message)
        {
            if (!IsFinishing)
            {
                lock (locker)
                {
                    Queue.Enqueue(message);
                }
            }
        }
        private void DoWork()
        {
            while (!IsFinishing)
            {
                // This inner loop does not check IsFinishing, so messages already queued behind a
                // FinalMessage still run before the thread stops.
                while (Queue.Count > 0)
                {
                    try
                    {
                        IDataMessage message;
                        lock (locker)
                        {
                            message = Queue.Dequeue();
                            // This runs under the lock because Adjust may return a new queue
                            // object, and SendMessage must add to that object.
                            Queue = message.Adjust(Queue);
                        }
                        // Run happens outside the lock, so senders are not held up while a message
                        // does database work.
                        message.Run();
                    }
                    catch (Exception e)
                    {
                        SHPenException.Get(e);
                    }
                }

                Thread.Sleep(interval);
            }

            Dispose();
        }

        public void Dispose()
        {
            Queue.Clear();
        }
    }
}
