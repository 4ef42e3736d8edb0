/*
 * Base wrapper over a native BaseResponse pointer that exposes the fields common to the response
 * classes: CRN, response code, message text and numeric result. Each getter forwards to a Module1
 * function when the pointer is set, and otherwise returns 0 or null. The string getters copy the
 * characters of the returned std::basic_string into a new managed string. Subclasses cast the same
 * pointer to their own response type.
 */
using System;
using System.Runtime.InteropServices;

namespace soldetec
{
    public abstract partial class BaseResponseCs : IDisposable
    {
        /// <summary>
        /// Every getter checks this for null before any native call.
        /// </summary>
        protected unsafe BaseResponse* response;

        public unsafe long getCrn()
        {
            long result;
            if (this.response != null)
            {
                result = Module1.BaseResponse_getCrn(this.response);
                // KeepAlive after the call keeps this object reachable until the native call has
                // returned and the pointer is no longer in use.
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
                result = 0L;
            }
            return result;
        }
        public unsafe string getRespCode()
        {
            if (this.response != null)
            {
                std.basic_string* ptr = Module1.BaseResponse_getRespCode(this.response);
                // Same layout test as in the other string getters: a 32-bit value above 15 at byte
                // offset 20 means the first field points to the characters, otherwise they are
                // stored inline at the start.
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
                // A null character pointer falls through to the final return, so the caller gets
                // null rather than an empty string.
                if (chars != null)
                {
                    GC.KeepAlive(this);
                    return new string(chars);
                }
            }
            return null;
        }
        public unsafe string getMessage()
        {
            if (this.response != null)
            {
                // getMessage reads the native text field through BaseResponse_getText.
                std.basic_string* ptr = Module1.BaseResponse_getText(this.response);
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
        public unsafe uint getResult()
        {
            uint result;
            if (this.response != null)
            {
                result = Module1.BaseResponse_getResult(this.response);
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
                // 0 is returned both for a missing response and for a native result of 0, so
                // callers cannot tell the two apart here.
                result = 0u;
            }
            return result;
        }
        internal BaseResponseCs()
        {
        }
        /// <summary>
        /// A call with disposing false does nothing, so native state is released only through the
        /// public Dispose.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.InternalDispose();
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
