/*
 * Wraps one native connector pointer. Every method copies the pointer and forwards to the matching
 * Rallelin.SOLNORIXConnector call when it is not null. Otherwise it returns a fixed fallback: -1
 * from open, synchronous execute and setTLVCallback, false from isConnected, and 0 from getStatus
 * and close. GC.KeepAlive(this) after each native call keeps the wrapper reachable until that call
 * returns, so the object holding the pointer is not collected while native code uses it.
 * Dispose(false) does nothing; only the disposing path releases, through Dispose_.
 */
using System;
using System.Runtime.InteropServices;

namespace soldetec
{
    public partial class SOLNORIXConnectorCs : IDisposable
    {
        unsafe SOLNORIXConnector* solnoRixConnector = null;

        /// <summary>
        /// Returns -1 when no native connector exists; otherwise the native result.
        /// </summary>
        public unsafe int open()
        {
            SOLNORIXConnector* connector = this.solnoRixConnector;
            if (IntPtr.Zero != (IntPtr)connector)
            {
                int result = Rallelin.SOLNORIXConnector.openCs(connector);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return -1;
        }

        /// <summary>
        /// Asynchronous form: the outcome arrives through callback, and nothing is reported when no
        /// connector exists.
        /// </summary>
        public unsafe void execute(TLVContainerCs request, TLVCallbackClientCs callback, int channelId, int timeout)
        {
            SOLNORIXConnector* connector = this.solnoRixConnector;
            if (IntPtr.Zero != (IntPtr)connector)
            {
                // Only this wrapper is kept alive here, not request or callback, so the caller
                // must keep callback reachable until its result arrives. When a connector exists,
                // a null request or callback throws NullReferenceException before the native call.
                Rallelin.SOLNORIXConnector.executeCs(connector, request.getTlvContainer(), callback.getTlvCallbackClient(), channelId, timeout);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Synchronous form that fills response; returns -1 when no connector exists.
        /// </summary>
        public unsafe int execute(TLVContainerCs request, TLVContainerCs response, int channelId, int timeout)
        {
            SOLNORIXConnector* connector = solnoRixConnector;
            if (IntPtr.Zero != (IntPtr)connector)
            {
                int result = Rallelin.SOLNORIXConnector.executeCs(this.solnoRixConnector, request.getTlvContainer(), response.getTlvContainer(), channelId, timeout);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return -1;
        }

        public unsafe int setTLVCallback(TLVCallbackClientCs callback, int channelId)
        {
            SOLNORIXConnector* connector = solnoRixConnector;
            if (IntPtr.Zero != (IntPtr)connector)
            {
                // The client and server overloads register through the same native function name
                // for channelId, and this wrapper keeps no reference to the callback object.
                int result = Rallelin.SOLNORIXConnector.setTLVCallbackCs(connector, callback.getTlvCallbackClient(), channelId);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return -1;
        }

        public unsafe int setTLVCallback(TLVCallbackServerCs callback, int channelId)
        {
            SOLNORIXConnector* connector = this.solnoRixConnector;
            if (IntPtr.Zero != (IntPtr)connector)
            {
                int result = Rallelin.SOLNORIXConnector.setTLVCallbackCs(connector, callback.getTlvCallbackServer(), channelId);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return -1;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool isConnected()
        {
            SOLNORIXConnector* connector = solnoRixConnector;
            if (IntPtr.Zero != (IntPtr)connector)
            {
                bool connected = Rallelin.SOLNORIXConnector.isConnectedCs(connector);
                GC.KeepAlive(this);
                return connected;
            }
            GC.KeepAlive(this);
            return false;
        }

        public unsafe int getStatus()
        {
            SOLNORIXConnector* connector = this.solnoRixConnector;
            if (IntPtr.Zero != (IntPtr)connector)
            {
                // A result of 0 can mean either no connector or a native status of 0, so a caller
                // cannot tell these apart from the value alone.
                int status = Rallelin.SOLNORIXConnector.getStatusCs(connector);
                GC.KeepAlive(this);
                return status;
            }
            GC.KeepAlive(this);
            return 0;
        }

        /// <summary>
        /// Returns 0 when no connector exists, the same value getStatus uses.
        /// </summary>
        public unsafe int close()
        {
            SOLNORIXConnector* connector = this.solnoRixConnector;
            if (IntPtr.Zero != (IntPtr)connector)
            {
                int result = Rallelin.SOLNORIXConnector.closeCs(connector);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return 0;
        }

        /// <summary>
        /// The wrapper holds no reference to keepAliveCfg, so the caller must keep it undisposed
        /// for as long as the connector may use it.
        /// </summary>
        public unsafe void setKeepAliveConfig(SOLNORIXKeepAliveCs keepAliveCfg)
        {
            SOLNORIXConnector* connector = solnoRixConnector;
            if (IntPtr.Zero != (IntPtr)connector)
            {
                // keepAliveCfg is read only when a connector exists, so with none the call returns
                // silently and even a null config raises nothing.
                Rallelin.SOLNORIXConnector.setKeepAliveConfigCs(connector, keepAliveCfg.getConfig());
            }
        }

        internal unsafe SOLNORIXConnector* getSolnoRixConnector()
        {
            return solnoRixConnector;
        }


        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.Dispose_();
            }
            return;
        }
        public void Dispose()
        {
            this.Dispose(disposing: true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
