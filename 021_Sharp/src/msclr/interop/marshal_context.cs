/*
 * When disposed, marshal_context walks _clean_up_list from first to last and disposes each item
 * that implements IDisposable, skipping the rest. The list is not emptied, so a second Dispose
 * visits the same items again.
 */
namespace msclr.interop
{
    using System;
    using System.Collections.Generic;

    internal class context_node_base
    {
        public static bool _Needs_Context = true;
    }

    internal class marshal_context : IDisposable
    {
        public marshal_context() 
        {
        }

        public class SkipConstruction
        {
            public SkipConstruction()
            {
            }
        }

        private void DisposeCleanUpList()
        {
            foreach (object item in _clean_up_list)
            {
                IDisposable disposable = item as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeCleanUpList();
            }
        }

        /// <summary>
        /// Other code fills this list through internal access. Items must tolerate repeated
        /// disposal, as context_node_bstr does.
        /// </summary>
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

        public void Dispose()  
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
