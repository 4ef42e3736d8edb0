/*
 * Managed wrapper that owns one native TLVContainer. Each constructor that allocates takes 4 bytes
 * from Module1.@new and constructs the container in place, either default-built or copied from
 * another container; Dispose destructs and frees it. The add overloads store tag/value pairs, and
 * some unsigned overloads reinterpret their value as the signed type of the same width. get
 * returns the raw bytes, and getString, getInt32 and getInt64 decode them. Every method skips the
 * native call when the pointer is null, so after a null allocation or Dispose, adds and clear do
 * nothing and reads return null.
 */
using System;
using System.Runtime.InteropServices;

namespace soldetec
{
    public class TLVContainerCs : IDisposable
    {
        /// <summary>
        /// Null after Dispose or when the allocation returned null.
        /// </summary>
        private unsafe TLVContainer* tlvContainer;
        internal unsafe TLVContainerCs(ref TLVContainer other)
        {
            // If TLVContainer_construct throws, constructed stays false and the finally block frees
            // the raw allocation, so nothing leaks when construction fails.
            TLVContainer* ptr = (TLVContainer*)Module1.@new(4u);
            bool constructed = false;
            TLVContainer* container;
            try
            {
                if (ptr != null)
                {
                    container = Module1.TLVContainer_construct(ptr, ref other);
                }
                else
                {
                    container = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(ptr, 4u);
                }
            }
            this.tlvContainer = container;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adopts the given pointer without copying it. InternalDispose later destructs and frees
        /// it with delete, so the caller must not free it as well.
        /// </summary>
        internal unsafe TLVContainerCs(TLVContainer* container)
        {
            this.tlvContainer = container;
        }

        /// <summary>
        /// Builds a separate native container from the other wrapper's native object, so each
        /// wrapper frees only its own allocation.
        /// </summary>
        public unsafe TLVContainerCs(TLVContainerCs tlvContainer)
        {
            TLVContainer* ptr = (TLVContainer*)Module1.@new(4u);
            bool constructed = false;
            TLVContainer* container;
            try
            {
                if (ptr != null)
                {
                    container = Module1.TLVContainer_construct(ptr, ref *tlvContainer.tlvContainer);
                }
                else
                {
                    container = null;
                }
                // constructed is set even when the allocation returned null, so the finally block
                // only calls delete when construction threw.
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(ptr, 4u);
                }
            }
            this.tlvContainer = container;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Default-constructs the native container in a fresh 4-byte allocation, using the same
        /// cleanup-on-throw pattern as the other constructors.
        /// </summary>
        public unsafe TLVContainerCs()
        {
            TLVContainer* ptr = (TLVContainer*)Module1.@new(4u);
            bool constructed = false;
            TLVContainer* container;
            try
            {
                if (ptr != null)
                {
                    container = Module1.TLVContainer_construct(ptr);
                }
                else
                {
                    container = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(ptr, 4u);
                }
            }
            this.tlvContainer = container;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Destructs and then frees the native object. The pointer is reset afterwards, so a
        /// second Dispose does nothing.
        /// </summary>
        private unsafe void InternalDispose()
        {
            TLVContainer* ptr = this.tlvContainer;
            if (ptr != null)
            {
                Module1.TLVContainer_destruct(ptr);
                Module1.delete(ptr, 4u);
                this.tlvContainer = null;
            }
            GC.KeepAlive(this);
        }

        public unsafe void add(ushort tag, long value)
        {
            TLVContainer* ptr = this.tlvContainer;
            if (ptr != null)
            {
                Module1.TLVContainer_add(ptr, tag, value);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// In the default unchecked context the bits are kept as they are: 4294967295 reaches
        /// native code as -1.
        /// </summary>
        public unsafe void add(ushort tag, uint value)
        {
            TLVContainer* ptr = this.tlvContainer;
            if (ptr != null)
            {
                Module1.TLVContainer_add(ptr, tag, (int)value);
            }
            GC.KeepAlive(this);
        }

        public unsafe void add(ushort tag, int value)
        {
            TLVContainer* ptr = this.tlvContainer;
            if (ptr != null)
            {
                Module1.TLVContainer_add(ptr, tag, value);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// As with uint, the bits are kept: 65535 is passed as (short)-1.
        /// </summary>
        public unsafe void add(ushort tag, ushort value)
        {
            TLVContainer* ptr = this.tlvContainer;
            if (ptr != null)
            {
                Module1.TLVContainer_add(ptr, tag, (short)value);
            }
            GC.KeepAlive(this);
        }

        public unsafe void add(ushort tag, short value)
        {
            TLVContainer* ptr = this.tlvContainer;
            if (ptr != null)
            {
                Module1.TLVContainer_add(ptr, tag, value);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 200 is passed as (sbyte)-56, with the bit pattern kept.
        /// </summary>
        public unsafe void add(ushort tag, byte value)
        {
            TLVContainer* ptr = this.tlvContainer;
            if (ptr != null)
            {
                Module1.TLVContainer_add(ptr, tag, (sbyte)value);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The raw value bytes of tag, or null when the container lacks it.
        /// </summary>
        public unsafe byte[] get(ushort tag)
        {
            TLVContainer* ptr = this.tlvContainer;
            // A missing native container also gives null, so null does not tell an absent tag from
            // a disposed wrapper.
            byte[] value = ptr != null ? Module1.TLVContainer_get(ptr, tag) : null;
            GC.KeepAlive(this);
            return value;
        }

        public string getString(ushort tag)
        {
            byte[] value = this.get(tag);
            // Decodes the bytes as UTF-8. An empty value gives an empty string, not null.
            return value != null ? System.Text.Encoding.UTF8.GetString(value) : null;
        }

        /// <summary>
        /// The value read as a big-endian number; null when the tag is absent.
        /// </summary>
        public int? getInt32(ushort tag)
        {
            long? value = this.getInt64(tag);
            // The cast keeps the low 32 bits. Bytes 01 00 00 00 00 give 4294967296 from getInt64
            // but 0 here.
            return value.HasValue ? (int)value.Value : null;
        }

        public long? getInt64(ushort tag)
        {
            byte[] value = this.get(tag);
            if (value == null)
            {
                return null;
            }
            // Bytes 01 02 give (1 << 8) | 2 = 258. An empty array yields 0. Past eight bytes, the
            // earliest bytes are shifted out of the 64-bit result, and an eight-byte value
            // starting with 0x80 or above comes out negative.
            long number = 0;
            foreach (byte b in value)
            {
                number = (number << 8) | b;
            }
            return number;
        }

        public unsafe void clear()
        {
            TLVContainer* ptr = this.tlvContainer;
            if (ptr != null)
            {
                Module1.TLVContainer_clear(ptr);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The pointer becomes invalid once InternalDispose has freed it, so callers must not keep
        /// it past this wrapper's Dispose.
        /// </summary>
        internal unsafe TLVContainer* getTlvContainer()
        {
            return this.tlvContainer;
        }

        /// <summary>
        /// disposing false does nothing, so the native container is freed only through the public
        /// Dispose.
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
