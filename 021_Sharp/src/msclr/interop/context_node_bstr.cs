/*
 * Converts a managed string to a BSTR, hands the native pointer to the caller through a char**
 * slot, and owns that BSTR until disposal frees it.
 */
namespace msclr.interop
{
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    internal class context_node_bstr : context_node_base, IDisposable
    {
        private void FreeBstr()
        {
            if (_ip != IntPtr.Zero)
            {
                Marshal.FreeBSTR( _ip );
                // Resetting the field to IntPtr.Zero makes any later call skip the free, so
                // repeated disposal frees the BSTR once.
                _ip = IntPtr.Zero;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                FreeBstr();
            }
            else
            {
                FreeBstr();
            }
        }

        public void Dispose() 
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The pointer written to *_to_object is valid only until this node is disposed.
        /// </summary>
        public unsafe context_node_bstr( char** _to_object, string from)
        {
            IntPtr temp = Marshal.StringToBSTR(from);

            _ip = temp;

            *_to_object = (char*)((void*)_ip);
        }

        private IntPtr _ip;
    }
}
