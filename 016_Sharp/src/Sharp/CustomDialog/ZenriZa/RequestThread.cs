/*
 * A lazily created singleton runs queued actions one at a time on one background thread. Callers
 * enqueue actions through SendMessage, and each is tagged with a rising request number. The worker
 * empties the queue and ignores any exception an action throws, then sleeps 100 ms before checking
 * again. Setting IsFinishing or disposing ends the loop and drops pending work.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Sharp.CustomDialog.ZenriZa
{
    internal class RequestThread : IDisposable
    {
        private RequestThread()
        {
        }

        private static RequestThread requestThread;
        private string Name = string.Empty;
        private Thread workerThread;
        private int RequestNo = 0;
        private Queue<NotifyMessage> Queue = new Queue<NotifyMessage>();
        private volatile bool finish = false ;
        private object locker = new object();

        private const int interval = 100;
        public bool _isFinished = false;

        public bool IsFinished
        {
            get { return _isFinished; }
        }

        public bool IsFinishing
        {
            get { return finish; }
            // Only the first change takes effect: once finish is true, any later set, even to
            // false, is ignored. The queue is emptied at that moment.
            set {
                if(!finish)
                {
                    finish = value;
                    Queue.Clear();
                }
            }
        }        

        /// <summary>
        /// The first call creates the instance and starts its worker, and later calls return that
        /// same instance.
        /// </summary>
        public static RequestThread GetInstance()
        {
            if (requestThread == null)
            {
                requestThread = new RequestThread();
                requestThread.Name = "CFD_Requst";
                requestThread.Start();
            }
            return requestThread;
        }

        private void Start() 
        {
            workerThread = new Thread(DoWork);
            // The worker uses a single-threaded apartment, and as a background thread it does not
            // keep the process alive.
            workerThread.SetApartmentState(ApartmentState.STA);
            workerThread.Name = Name;
            workerThread.IsBackground = true;
            workerThread.Start();
        }

        /// <summary>
        /// Requests are silently dropped once finishing has begun. Three sends into a fresh queue
        /// get numbers 1, 2 and 3.
        /// </summary>
        public void SendMessage(Action action, NotifyMessage.Kind kind = NotifyMessage.Kind.TASK)
        {
            if (!IsFinishing)
            {
                lock (locker)
                {
                    RequestNo += 1;
                    Queue.Enqueue(new NotifyMessage(action, RequestNo, kind));
                }
            }
        }

        public void Clear()
        {
            lock (locker)
            {
                Queue.Clear();
            }
        }

        private void DoWork()
        {
            while (!IsFinishing)
            {
                // Everything queued is drained before the thread rests. IsFinishing is checked
                // again before each message, so a stop takes effect between actions.
                while (Queue.Count > 0)
                {
                    if (IsFinishing)
                    { break; }

                    NotifyMessage message = null;

                    try
                    {
                        lock (locker)
                        {
                            message = Queue.Dequeue();
                        }

                        message.Run();
                    }
                    catch (Exception)
                    {
                    }
                }
                // Numbering restarts after each drain, so the next batch begins at 1 again.
                RequestNo = 0;
                Thread.Sleep(interval);
            }
            _isFinished = true;
        }

        #region "Dispose"

        public void Dispose()
        {
            Queue.Clear();
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Both flags are set directly, bypassing the IsFinishing setter, so the worker loop
            // exits at its next check.
            finish = true;
            _isFinished = true;

            if (disposing)
            {
                if (workerThread != null)
                {
                    workerThread = null;
                }
                // Clearing the static field lets a later GetInstance call create a new instance
                // and thread.
                if (requestThread != null)
                {
                    requestThread = null;
                }
            }
        }

        ~RequestThread()
        {
            Dispose(false);
        }
        #endregion
    }
}
