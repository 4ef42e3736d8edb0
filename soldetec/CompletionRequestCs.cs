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
            bool flag = this.request != null;
            long result;
            if (flag)
            {
                long num = Module1.CompletionRequest_getAmount((CompletionRequest*)this.request);
                GC.KeepAlive(this);
                result = num;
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
            bool flag = this.request != null;
            uint result;
            if (flag)
            {
                uint num = Module1.CompletionRequest_getCurrency((CompletionRequest*)this.request);
                GC.KeepAlive(this);
                result = num;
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
