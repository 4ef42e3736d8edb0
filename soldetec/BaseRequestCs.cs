/*
 * Base wrapper that holds a pointer to a native BaseRequest, exposes its CRN and releases native
 * state through Dispose. The internal constructor leaves the pointer null, and getCrn returns 0
 * for as long as it stays null.
 */
using System;
using System.Runtime.InteropServices;

namespace soldetec
{
    public abstract partial class BaseRequestCs : IDisposable
    {
        public unsafe long getCrn()
        {
            long result;
            if (this.request != null)
            {
                result = Module1.BaseRequest_getCrn(this.request);
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
                result = 0L;
            }
            return result;
        }

        internal unsafe BaseRequestCs()
        {
            this.request = null;
        }

        /// <summary>
        /// Only the explicit path (disposing true) reaches InternalDispose; a call with false does
        /// nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.InternalDispose();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        protected unsafe BaseRequest* request;
    }
}
