/*
 * Backs the terminal payment classes with native objects. PosModuleCs creates a native POS module
 * from a connector, starts a transaction, and routes the native completion into a
 * ResponseCallbackCs. The partial classes supply the dispose bodies of the connector, request and
 * response wrappers. Each body deletes its native object only while the pointer is non-null, then
 * nulls it, so a second dispose does nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace soldetec
{
    /// <summary>
    /// Runs a terminal transaction over an open connector; the answer arrives through the
    /// ResponseCallbackCs passed to start.
    /// </summary>
    public class PosModuleCs : IDisposable
    {
        /// <summary>
        /// This pointer is null until the constructor sets it and again after Dispose.
        /// </summary>
        unsafe PosModule* posModule = null;

        public unsafe PosModuleCs(SOLNORIXConnectorCs connector)
        {
            posModule = Rallelin.PosModule.newCs(connector.getSolnoRixConnector());
        }

        /// <summary>
        /// Returns the execute result code; 0 means the request was sent.
        /// </summary>
        public unsafe int start(TLVContainerCs request, ResponseCallbackCs callback)
        {
            // Only the completion is adapted from a raw pointer into a TLVContainerCs. The error
            // and timer handlers are passed straight through as method groups.
            int result = Rallelin.PosModule.startCs(posModule, request.getTlvContainer(),
                response =>
                {
                    // The callback copies what it keeps, so the response is freed once it returns.
                    using TLVContainerCs container = new TLVContainerCs((TLVContainer*)response);
                    // The using declaration disposes the container when the lambda ends, after
                    // onComplete has returned.
                    callback.onComplete(container);
                },
                callback.onInternalError, callback.onTimerUpdate);
            // Keeps this wrapper from being collected while the native start call is still
            // running.
            GC.KeepAlive(this);
            return result;
        }

        public unsafe void Dispose()
        {
            // The null check and the reset below keep Dispose from deleting the native module
            // twice.
            if (posModule != null)
            {
                Rallelin.PosModule.deleteCs(posModule);
                posModule = null;
            }
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Receives the outcome of a PosModuleCs transaction.
    /// </summary>
    public abstract class ResponseCallbackCs : IDisposable
    {
        public abstract void onComplete(TLVContainerCs response);

        public abstract void onInternalError(int resultType, string message);

        public abstract void onTimerUpdate(int timeout);

        /// <summary>
        /// This only suppresses finalization; it releases nothing.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }

    public partial class SOLNORIXConnectorCs
    {
        public unsafe SOLNORIXConnectorCs(SOLNORIXConfigCs config)
        {
            solnoRixConnector = Rallelin.SOLNORIXConnector.newCs(config.getConfig());
        }

        private unsafe void Dispose_()
        {
            if (solnoRixConnector != null)
            {
                Rallelin.SOLNORIXConnector.deleteCs(solnoRixConnector);
                solnoRixConnector = null;
            }
        }
    }

    public abstract partial class BaseRequestCs
    {
        /// <summary>
        /// The request as a TLV container that the caller owns.
        /// </summary>
        public unsafe TLVContainerCs encode()
        {
            // The native container returned by encodeCs is wrapped as is. Disposing it is left to
            // the caller.
            TLVContainerCs container = new TLVContainerCs(Rallelin.BaseRequest.encodeCs(request));
            GC.KeepAlive(this);
            return container;
        }

        private unsafe void InternalDispose()
        {
            if (request != null)
            {
                Rallelin.BaseRequest.deleteCs(request);
                request = null;
            }
        }
    }

    public abstract partial class BaseResponseCs
    {
        private unsafe void InternalDispose()
        {
            if (response != null)
            {
                Rallelin.BaseResponse.deleteCs(response);
                response = null;
            }
        }
    }

    public abstract partial class TLVCallbackClientCs
    {
        private void Release_()
        {
        }
    }

    public abstract partial class TLVCallbackServerCs
    {
        private void Release_()
        {
        }
    }

    public abstract partial class SOLNORIXIoHandlerCs
    {
        /// <summary>
        /// This body is empty, so nothing is released here.
        /// </summary>
        private void InternalFinalize()
        {
        }
    }
}
