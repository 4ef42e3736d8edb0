/*
 * Reads the amount and receipt of a balance result from the native response held by
 * BaseResponseCs. For each call it casts that pointer to BalanceResponse, and when the pointer is
 * null it returns 0 or null without calling native code.
 */
using System;

namespace soldetec
{
    public class BalanceResponseCs : BaseResponseCs
    {
        public unsafe long getAmount()
        {
            long result;
            if (this.response != null)
            {
                result = Module1.BalanceResponse_getAmount((BalanceResponse*)this.response);
                GC.KeepAlive(this);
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
            if (this.response != null)
            {
                std.basic_string* ptr = Module1.BalanceResponse_getReceipt((BalanceResponse*)this.response);
                // The 32-bit value at byte offset 20 of the string object decides where the
                // characters are. Above 15, the first field is a pointer to them; otherwise they
                // start inline at the object's first byte.
                bool hasLongString = *(uint*)((byte*)ptr + 20) > 15u;
                sbyte* chars;
                if (hasLongString)
                {
                    chars = *(sbyte**)ptr;
                }
                else
                {
                    chars = (sbyte*)ptr;
                }
                if (chars != null)
                {
                    GC.KeepAlive(this);
                    return new string(chars);
                }
            }
            return null;
        }
    }
}
