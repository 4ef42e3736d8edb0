using System;

namespace soldetec
{
    /// <summary>
    /// The response pointer is cast to BalanceResponse, so it must actually point to one; the cast
    /// is not checked.
    /// </summary>
    public class BalanceResponseCs : BaseResponseCs
    {
        public unsafe long getAmount()
        {
            bool flag = this.response != null;
            long result;
            if (flag)
            {
                long num = Module1.BalanceResponse_getAmount((BalanceResponse*)this.response);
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
                std.basic_string* ptr = Module1.BalanceResponse_getReceipt((BalanceResponse*)this.response);
                // Uses the same inline-versus-heap test as BaseResponseCs: a capacity above 15
                // means the text is in a separate buffer.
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
