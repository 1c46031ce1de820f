using System;

namespace Sharp.CustomDialog.ZenriZa
{
    /// <summary>
    /// One task queued on the request thread, with its request number.
    /// </summary>
    internal class NotifyMessage
    {
        public enum Kind
        {
            TASK,
        }

        private readonly Action action;

        public int Request { get; private set; }

        public Kind MessageKind { get; private set; }

        public NotifyMessage(Action action, int request = 0, Kind kind = Kind.TASK)
        {
            this.action = action;
            Request = request;
            MessageKind = kind;
        }

        public void Run()
        {
            action.Invoke();
        }
    }
}
