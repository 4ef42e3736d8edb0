/*
 * Reads amount and currency from the native request held by BaseRequestCs, casting it to
 * BillPaymentRequest. When there is no native request, both getters return 0.
 */
using System;

namespace soldetec
{
    public class BillPaymentRequestCs : BaseRequestCs
    {
        public unsafe long getAmount()
        {
            long result;
            if (this.request != null)
            {
                result = Module1.BillPaymentRequest_getAmount((BillPaymentRequest*)this.request);
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
                result = 0L;
            }
            return result;
        }

        public unsafe uint getCurrency()
        {
            uint result;
            if (this.request != null)
            {
                result = Module1.BillPaymentRequest_getCurrency((BillPaymentRequest*)this.request);
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
                // This matches what a native currency of 0 would return, so 0 alone does not show
                // that a request was present.
                result = 0u;
            }
            return result;
        }
    }
}
