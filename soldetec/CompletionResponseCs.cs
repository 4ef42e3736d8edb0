using System;

namespace soldetec
{
    /// <summary>
    /// The response pointer is cast to CompletionResponse without any check; the amount is 0 and
    /// the receipt null when no response is attached.
    /// </summary>
    public class CompletionResponseCs : BaseResponseCs
    {
        public unsafe long getAmount()
        {
            bool flag = this.response != null;
            long result;
            if (flag)
            {
                long num = Module1.CompletionResponse_getAmount((CompletionResponse*)this.response);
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
                std.basic_string* ptr = Module1.CompletionResponse_getReceipt((CompletionResponse*)this.response);
                // Same layout test as the base class: capacity at offset 20, and above 15 the text
                // is on the heap.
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
