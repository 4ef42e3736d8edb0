/*
 * Abstract transport whose subclasses implement connecting, sending, receiving, closing and state
 * queries. The class also holds a native SOLNORIXIoHandler pointer that getTransport hands to
 * other code in the assembly. Dispose(true) and Dispose(false) both end in InternalFinalize, so
 * the same cleanup runs on either path.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace soldetec
{
    public abstract partial class SOLNORIXIoHandlerCs : IDisposable
    {
        private void InternalDispose()
        {
            this.InternalFinalize();
        }

        /// <summary>
        /// Returns the stored field as it is, with no check or copy.
        /// </summary>
        internal unsafe SOLNORIXIoHandler* getTransport()
        {
            return this.m_handler;
        }

        /// <summary>
        /// This attribute lets the method handle corrupted-state exceptions raised during native
        /// cleanup on .NET Framework.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.InternalDispose();
            }
            else
            {
                this.InternalFinalize();
            }
        }

        /// <summary>
        /// connect takes serial-style settings (speed, data bits, parity, stop bits) alongside a
        /// host. What the int result means is left to the implementation.
        /// </summary>
        public abstract int connect(string host, int port_speed, int databits, sbyte parity, int stopbits);

        /// <summary>
        /// The array is passed by ref, so an implementation may replace the caller's array as well
        /// as read it.
        /// </summary>
        public abstract int sendData(ref byte[] send);

        /// <summary>
        /// data is passed by ref, so an implementation may hand back a different array; recvlen and
        /// timeout_msec are passed through to it as given.
        /// </summary>
        public abstract int receiveData(ref byte[] data, uint recvlen, uint timeout_msec);

        public abstract void close();

        public abstract int getLastError();

        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool isOpened();

        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool isConnected();

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        private unsafe SOLNORIXIoHandler* m_handler;
    }
}
