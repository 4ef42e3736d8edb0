/*
 * Abstract base for TLV callback servers. It mirrors TLVCallbackClientCs but passes both the
 * request and response containers to onResponse. The internal call methods forward to the abstract
 * handlers only while the native server pointer is non-null.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace soldetec
{
    public abstract partial class TLVCallbackServerCs : IDisposable
    {
        unsafe TLVCallbackServer* tlvCallbackServer = null;


        private void Dispose_()
        {
            this.Release_();
        }
        public abstract void onResponse(TLVContainerCs request, TLVContainerCs response, int channelId);
        public abstract void onError(int errCode);

        internal unsafe TLVCallbackServer* getTlvCallbackServer()
        {
            return this.tlvCallbackServer;
        }

        internal unsafe void callOnError(int errCode)
        {
            if ((IntPtr)tlvCallbackServer == IntPtr.Zero)
            {
                return;
            }
            this.onError(errCode);
        }

        internal unsafe void callOnResponse(TLVContainer* request, TLVContainer* response, int channelId)
        {
            if ((IntPtr)tlvCallbackServer == IntPtr.Zero)
            {
                return;
            }
            // The request and response are each wrapped in a new TLVContainerCs, in the same order
            // as the native arguments.
            this.onResponse(new TLVContainerCs(request), new TLVContainerCs(response), channelId);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // When disposing is true the call goes through Dispose_, which calls Release_. When it
            // is false, Release_ is called directly, so both paths release the native object.
            if (disposing)
            {
                this.Dispose_();
                return;
            }
            this.Release_();
        }

        public void Dispose()
        {
            this.Dispose(disposing: true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
