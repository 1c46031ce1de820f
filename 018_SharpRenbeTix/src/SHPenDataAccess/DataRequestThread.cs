/*
 * Runs queued actions on dedicated background threads, one per role. GetInstance, GetTask and
 * WaitTask each lazily create and start a named worker, the last at below-normal priority.
 * SendMessage appends an action under a lock. The worker loop drains the queue every interval
 * milliseconds and reports exceptions through SHPenException.Get, so one failing action doesn't
 * stop the rest. Setting IsFinishing ends the loop after its current pass, and the worker then
 * clears its queue.
 */
using Sharp.RenbeTix.ElnoVo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Sharp.RenbeTix.SHPenDataAccess
{
    internal class DataRequestThread : IDisposable
    {
        private static DataRequestThread singleton;
        private static DataRequestThread temporary;
        private static DataRequestThread waitprocess;

        private Thread workerThread;

        /// <summary>
        /// Sleep in milliseconds between drains, so a newly queued action can wait about that long
        /// before it runs.
        /// </summary>
        private const int interval = 100;
        private bool finish = false;
        /// <summary>
        /// One-way latch: once true it can't be set back to false, so a finishing worker never
        /// resumes and SendMessage stops accepting actions.
        /// </summary>
        public bool IsFinishing { get { return finish; } set { if (!finish) { finish = value; } } }
        private string Name = string.Empty;

        Queue<Action> Queue = new Queue<Action>();
        object locker = new object();

        #region 作成/破棄 -----
        private DataRequestThread() { }
        #endregion

        /// <summary>
        /// Counts only waiting actions. The running action has already been dequeued, so this can
        /// be false while it still executes.
        /// </summary>
        public bool IsExecutingTask()
        {
            return (0 < this.Queue.Count);
        }

        #region スレッドを作成する
        public static DataRequestThread GetInstance()
        {
            if (DataRequestThread.singleton == null)
            {
                DataRequestThread.singleton = new DataRequestThread();
                DataRequestThread.singleton.Name = "singleton";
                DataRequestThread.singleton.Start();
            }
            return singleton;
        }

        public static DataRequestThread GetTask()
        {
            if (DataRequestThread.temporary == null)
            {
                DataRequestThread.temporary = new DataRequestThread();
                DataRequestThread.temporary.Name = "temporary";
                DataRequestThread.temporary.Start();
            }
            return temporary;
        }

        public static DataRequestThread WaitTask()
        {
            if (DataRequestThread.waitprocess == null)
            {
                DataRequestThread.waitprocess = new DataRequestThread();
                DataRequestThread.waitprocess.Name = "waitprocess";
                DataRequestThread.waitprocess.Start(ThreadPriority.BelowNormal);
            }
            return waitprocess;
        }
        #endregion

        #region スレッドを動かす
        private void Start(ThreadPriority priority = ThreadPriority.Normal)
        {
            this.workerThread = new Thread(new ThreadStart(DoWork));
            this.workerThread.IsBackground = true;
            this.workerThread.Priority = priority;
            this.workerThread.Start();
        }
        #endregion

        public void SendMessage(Action action)
        {
            // Actions sent once IsFinishing is true are dropped without notice.
            if (!this.IsFinishing)
            {
                lock (locker)
                {
                    this.Queue.Enqueue(action);
                }
            }
        }

        #region 動作中 ----
        private void DoWork()
        {
            // The flag is checked only between passes, so a pass that has started runs every
            // action queued during it before the loop can end.
            while (!this.IsFinishing)
            {
                Action action = null;

                // The queue is drained fully before sleeping. An action that throws is handed to
                // SHPenException.Get and the next action still runs.
                while (0 < this.Queue.Count)
                {
                    try
                    {
                        lock (locker)
                        {
                            action = this.Queue.Dequeue();
                        }
                        // The action runs outside the lock, so SendMessage can keep queuing
                        // meanwhile, even from inside the action.
                        action();
                    }
                    catch (Exception ex)
                    {
                        SHPenException.Get(ex);
                    }
                }

                Thread.Sleep(DataRequestThread.interval);
            }

            // Anything queued after the last drain is discarded here.
            this.Dispose();
        }
        #endregion

        #region on Delete Events
        public void Dispose()
        {
            this.Queue.Clear();
        }

        #endregion
    }
}
