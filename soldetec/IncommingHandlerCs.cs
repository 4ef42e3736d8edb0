/*
 * Lets a derived class answer requests from the terminal by implementing onRequest and onCancel.
 * The native side enters through callOnRequest and callOnCancel, which reach the overrides only
 * while the native handler pointer is set.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace soldetec
{
    public abstract partial class IncommingHandlerCs : IDisposable
    {
        /// <summary>
        /// Handler for requests that arrive from the terminal through
        /// EcrModuleCs.setIncomingHandler.
        /// </summary>
        unsafe IncomingHandler* incommingHandler = null;

        private void Dispose_()
        {
            this.Release_();
        }

        public abstract int onRequest(TLVContainerCs request);

        public abstract void onCancel();

        internal unsafe IncomingHandler* getIncommingHandler()
        {
            return incommingHandler;
        }

        /// <summary>
        /// Returns 2 once the native handler pointer is null; otherwise the result from onRequest.
        /// </summary>
        internal unsafe int callOnRequest(TLVContainer* request)
        {
            if (IntPtr.Zero == (IntPtr)incommingHandler)
            {
                return 2;
            }
            // Each request gets a fresh TLVContainerCs over the native pointer, and onRequest's
            // result is returned unchanged.
            return onRequest(new TLVContainerCs(request));
        }

        internal unsafe void callOnCancel()
        {
            if (IntPtr.Zero == (IntPtr)incommingHandler)
            {
                return;
            }
            onCancel();
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Dispose_();
                return;
            }
            this.Release_();
        }

        public void Dispose()
        {
            this.Dispose(disposing: true);
            GC.SuppressFinalize(this);
            // KeepAlive keeps the object reachable until Dispose has finished releasing it.
            GC.KeepAlive(this);
        }
    }
}
