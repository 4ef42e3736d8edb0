/*
 * Exposes a native completion request's amount and currency by calling into Module1 with the
 * request pointer inherited from BaseRequestCs.
 */
using System;

namespace soldetec
{
    /// <summary>
    /// The request pointer is cast to CompletionRequest without any check; both getters return 0
    /// when no request is attached.
    /// </summary>
    public class CompletionRequestCs : BaseRequestCs
    {
        public unsafe long getAmount()
        {
            long result;
            if (this.request != null)
            {
                result = Module1.CompletionRequest_getAmount((CompletionRequest*)this.request);
                // Placed after the native call so this wrapper stays reachable until the call has
                // returned.
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
                result = 0L;
            }
            return result;
        }

        /// <summary>
        /// The currency comes back as the native side's unsigned value, with no conversion or range
        /// check here.
        /// </summary>
        public unsafe uint getCurrency()
        {
            uint result;
            if (this.request != null)
            {
                result = Module1.CompletionRequest_getCurrency((CompletionRequest*)this.request);
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
                result = 0u;
            }
            return result;
        }
    }
}
