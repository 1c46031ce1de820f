/*
 * Keeps one process-wide stack of cleanup handlers and runs them when the application domain
 * unloads or the process exits. The static constructor creates the single instance, and that
 * constructor hooks its own unload method to both events. AddHandler pushes handlers onto the
 * stack, and the unload method walks the stack calling each one. Both methods take the same static
 * lock, so a push cannot interleave with a run.
 */
namespace CrtImplementationDetails
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.ConstrainedExecution;
    using System.Security;
    using System.Threading;

    internal class ModuleUninitializer : Stack
    {
        // Methods
        [System.Security.SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                Monitor.Enter(ModuleUninitializer.@lock, ref lockTaken);
                // PrepareDelegate readies the handler's code ahead of time for use inside a
                // constrained execution region.
                RuntimeHelpers.PrepareDelegate(handler);
                this.Push(handler);
            }
            finally
            {
                // lockTaken is true only when Monitor.Enter really acquired the lock, so Exit is
                // never called on a lock this thread does not hold.
                if (lockTaken)
                {
                    Monitor.Exit(ModuleUninitializer.@lock);
                }
            }
        }

        [System.Security.SecurityCritical]
        static ModuleUninitializer()
        {
            ModuleUninitializer._ModuleUninitializer = new ModuleUninitializer();
        }
        [System.Security.SecuritySafeCritical]
        private ModuleUninitializer()
        {
            EventHandler handler = new EventHandler(this.SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }
        [PrePrepareMethod, System.Security.SecurityCritical]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                Monitor.Enter(ModuleUninitializer.@lock, ref lockTaken);
                // Stack enumeration starts at the top, so the handler added last runs first; e.g.
                // pushing A then B calls B, then A.
                foreach (EventHandler handler in this)
                {
                    handler(source, arguments);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(ModuleUninitializer.@lock);
                }
            }
        }

        // Fields
        private static object @lock = new object();
        internal static ModuleUninitializer _ModuleUninitializer;
    }
}
