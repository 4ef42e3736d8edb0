/*
 * Marshalling helpers. marshal_context keeps a list of cleanup objects and, when disposed,
 * disposes each one that implements IDisposable. The node classes each own one native string
 * buffer. context_node_char frees a char array with Module1.delete_array. context_node_wchar
 * copies a managed string into unmanaged UTF-16 memory with Marshal.StringToHGlobalUni, writes the
 * address to the caller's pointer, and frees it with FreeHGlobal.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace msclr.interop
{
    internal class context_node_base
    {
        public context_node_base()
        {
        }

        public static bool _Needs_Context = true;
    }

    internal class marshal_context : IDisposable
    {
        /// <summary>
        /// Holds objects of any type; at dispose time, items that do not implement IDisposable are
        /// skipped.
        /// </summary>
        internal readonly System.Collections.Generic.LinkedList<object> _clean_up_list =
            new System.Collections.Generic.LinkedList<object>();

        public marshal_context()
        {
        }

        private void InternalDispose()
        {
            // Items are disposed in list order. The list is not emptied, so a second Dispose
            // disposes each item again.
            foreach (var item in _clean_up_list)
            {
                var disposable = item as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            GC.KeepAlive(this);
        }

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

    internal class context_node_char : context_node_base, IDisposable
    {
        private unsafe sbyte* _ptr;

        private unsafe void InternalDispose()
        {
            Module1.delete_array(_ptr);
            GC.KeepAlive(this);
        }

        private unsafe void InternalFinalize()
        {
            Module1.delete_array(_ptr);
            GC.KeepAlive(this);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches free _ptr with delete_array; the explicit path does it inline instead
            // of calling InternalDispose.
            if (disposing)
            {
                Module1.delete_array(_ptr);
                GC.KeepAlive(this);
            }
            else
            {
                this.InternalFinalize();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    internal class context_node_wchar : context_node_base, IDisposable
    {
        readonly System.IntPtr _ip;

        public unsafe context_node_wchar(char** _to_object, String _from_object)
        {
            // For a null string, StringToHGlobalUni returns IntPtr.Zero, so *_to_object is set to
            // null and nothing is allocated.
            this._ip = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(_from_object);
            *_to_object = (char*)this._ip.ToPointer();
            GC.KeepAlive(this);
        }

        private void InternalDispose()
        {
            this.InternalFinalize();
        }

        private void InternalFinalize()
        {
            // Skips FreeHGlobal for the IntPtr.Zero that a null source string produces.
            if (this._ip != System.IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(this._ip);
            }
            GC.KeepAlive(this);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Explicit and finaliser-style calls free the buffer in the same way, through
            // InternalFinalize.
            if (disposing)
            {
                this.InternalFinalize();
            }
            else
            {
                this.InternalFinalize();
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
