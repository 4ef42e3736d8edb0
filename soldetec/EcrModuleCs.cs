/*
 * Wraps a native ECR module pointer and forwards open, connection check, close, busy flag,
 * incoming handler and request calls to the Rallelin.EcrModule functions. Each call checks the
 * pointer first and, when it is null, does nothing or returns a fixed default. GC.KeepAlive(this)
 * at the end of each call keeps the wrapper reachable until the native call has returned.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace soldetec
{
    public partial class EcrModuleCs : IDisposable
    {
        unsafe EcrModule* ecrModule = null;

        /// <summary>
        /// Returns 1 when there is no native module, unlike SOLNORIXConnectorCs.open, which returns
        /// -1.
        /// </summary>
        public unsafe int open()
        {
            // The field is read once, so the null check and the native call use the same pointer.
            EcrModule* module = ecrModule;
            if (IntPtr.Zero != (IntPtr)module)
            {
                int result = Rallelin.EcrModule.openCs(module);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return 1;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool isConnected()
        {
            EcrModule* module = ecrModule;
            if (IntPtr.Zero != (IntPtr)module)
            {
                bool connected = Rallelin.EcrModule.isConnectedCs(module);
                GC.KeepAlive(this);
                return connected;
            }
            GC.KeepAlive(this);
            return false;
        }

        public unsafe void close()
        {
            EcrModule* module = ecrModule;
            if (IntPtr.Zero != (IntPtr)module)
            {
                Rallelin.EcrModule.closeCs(module);
            }
            GC.KeepAlive(this);
        }

        public unsafe void setBusy([MarshalAs(UnmanagedType.U1)] bool busy)
        {
            EcrModule* module = ecrModule;
            if (IntPtr.Zero != (IntPtr)module)
            {
                Rallelin.EcrModule.setBusyCs(module, busy);
            }
            GC.KeepAlive(this);
        }

        public unsafe void setIncomingHandler(IncommingHandlerCs handler)
        {
            if (IntPtr.Zero != (IntPtr)ecrModule)
            {
                // handler is dereferenced only when a module exists, so a null handler throws only
                // in that case.
                Rallelin.EcrModule.setIncomingHandlerCs(ecrModule, handler.getIncommingHandler());
            }
            GC.KeepAlive(this);
        }

        public unsafe void request(TLVContainerCs request, int timeout)
        {
            if (IntPtr.Zero != (IntPtr)ecrModule)
            {
                // The request's native container and the timeout go to the module unchanged. As
                // with the handler, a null request throws only when a module exists.
                Rallelin.EcrModule.requestCs(ecrModule, request.getTlvContainer(), timeout);
            }
            GC.KeepAlive(this);
        }


        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Calls Dispose_ whether disposing is true or false.
            this.Dispose_();
        }

        public void Dispose()
        {
            this.Dispose(disposing: true);
            // Stops the runtime from also finalizing this object after the explicit release.
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
