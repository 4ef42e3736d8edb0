/*
 * Exposes only the receipt of a card verification response. It reads a native std::basic_string
 * through the BaseResponseCs pointer and returns null when that pointer is null.
 */
using System;

namespace soldetec
{
    public class CardVerificationResponseCs : BaseResponseCs
    {
        public unsafe string getReceipt()
        {
            if (this.response != null)
            {
                std.basic_string* ptr = Module1.CardVerificationResponse_getReceipt((CardVerificationResponse*)this.response);
                // Chooses between a heap pointer and inline storage, using the 32-bit value at
                // byte offset 20 against 15.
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
