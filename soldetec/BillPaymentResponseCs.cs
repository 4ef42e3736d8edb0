/*
 * Reads the amount and receipt of a bill payment result by casting the BaseResponseCs pointer to
 * BillPaymentResponse. A null pointer gives 0 for the amount and null for the receipt.
 */
using System;

namespace soldetec
{
    public class BillPaymentResponseCs : BaseResponseCs
    {
        public unsafe long getAmount()
        {
            long result;
            if (this.response != null)
            {
                result = Module1.BillPaymentResponse_getAmount((BillPaymentResponse*)this.response);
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
                std.basic_string* ptr = Module1.BillPaymentResponse_getReceipt((BillPaymentResponse*)this.response);
                // Above 15 at byte offset 20 means the first field points to the characters;
                // otherwise they sit inline from the first byte of the string object.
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
            // Reached both when there is no response and when the character pointer is null.
            return null;
        }
    }
}
