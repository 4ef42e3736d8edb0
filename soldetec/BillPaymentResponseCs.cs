using System;

namespace soldetec
{
    /// <summary>
    /// The response pointer is cast to BillPaymentResponse without any check. The receipt is null
    /// when no response is attached.
    /// </summary>
    public class BillPaymentResponseCs : BaseResponseCs
    {
        public unsafe long getAmount()
        {
            bool flag = this.response != null;
            long result;
            if (flag)
            {
                long num = Module1.BillPaymentResponse_getAmount((BillPaymentResponse*)this.response);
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

        public unsafe string getReceipt()
        {
            bool flag = this.response != null;
            string result;
            if (flag)
            {
                std.basic_string* ptr = Module1.BillPaymentResponse_getReceipt((BillPaymentResponse*)this.response);
                // Same layout test as the base class: capacity at offset 20, and above 15 the
                // characters are on the heap.
                bool flag2 = *(uint*)((byte*)ptr + 20) > 15u;
                sbyte* chars;
                if (flag2)
                {
                    chars = *(sbyte**)ptr;
                }
                else
                {
                    chars = (sbyte*)ptr;
                }
                sbyte* text = chars;
                bool flag3 = text != null;
                if (flag3)
                {
                    GC.KeepAlive(this);
                    result = new string(text);
                    return result;
                }
            }
            result = null;
            return result;
        }
    }
}
