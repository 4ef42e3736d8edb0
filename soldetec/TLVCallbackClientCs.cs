/*
 * Abstract base for TLV callback clients. Subclasses implement onResponse and onError. The
 * internal callOnError and callOnResponse entry points forward to them only while the native
 * client pointer is set. Both Dispose paths end in Release_.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace soldetec
{
    public abstract partial class TLVCallbackClientCs : IDisposable
    {
        unsafe TLVCallbackClient* tlvCallbackClient = null;


        private void Dispose_()
        {
            this.Release_();
        }
        public abstract void onResponse(TLVContainerCs response, int channelId);
        public abstract void onError(int errCode);

        internal unsafe TLVCallbackClient* getTlvCallbackClient()
        {
            return tlvCallbackClient;
        }

        internal unsafe void callOnError(int errCode)
        {
            if ((IntPtr)tlvCallbackClient == IntPtr.Zero)
            {
                return;
            }
            this.onError(errCode);
        }

        /// <summary>
        /// Returns without calling onResponse when there is no native client, so callbacks that
        /// arrive then are dropped.
        /// </summary>
        internal unsafe void callOnResponse(TLVContainer* response, int channelId)
        {
            if ((IntPtr)tlvCallbackClient == IntPtr.Zero)
            {
                return;
            }
            // Wraps the native response in a new TLVContainerCs on each call before passing it on.
            this.onResponse(new TLVContainerCs(response), channelId);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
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
