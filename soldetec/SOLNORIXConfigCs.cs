/*
 * Builds and owns a native SOLNORIX configuration for one of three transports: a caller-supplied
 * IO handler, a serial port given by name and line settings, or a host and port with a mode. Each
 * constructor copies its strings to unmanaged ANSI memory, gets a block of size 48 from newCs and
 * builds the configuration in it with configCs. If construction throws, the constructor frees the
 * block again. The getters read through the native pointer and return 0 or null once it is null.
 * Dispose destroys and frees the block.
 */
using System;
using System.Runtime.InteropServices;

namespace soldetec
{
    public class SOLNORIXConfigCs : IDisposable
    {
        /// <summary>
        /// Null when newCs returned null or after Dispose_, and every getter checks it first.
        /// </summary>
        unsafe SOLNORIXConfig* config = null;

        public unsafe SOLNORIXConfigCs(int uuid, SOLNORIXIoHandlerCs transport)
        {
            string logFileName = "ecr.log";
            IntPtr logFilePtr = Marshal.StringToHGlobalAnsi(logFileName);
            sbyte* logFileAnsi = (sbyte*)logFilePtr.ToPointer();
            SOLNORIXConfig* memory = (SOLNORIXConfig*)Rallelin.SOLNORIX.newCs(48u);
            bool created = false;
            try
            {
                // With a null block, configCs is skipped and config stays null, so the object
                // exists but every getter returns its default. If transport is null, getTransport
                // throws here inside the try, created stays false, and finally frees the block.
                config = memory != null ? Rallelin.SOLNORIX.configCs(memory, uuid, transport.getTransport(), logFileAnsi, 5) : null;
                created = true;
            }
            finally
            {
                if (!created)
                {
                    Rallelin.SOLNORIX.deleteCs(memory, 48u);
                }
            }
        }

        /// <summary>
        /// Fills in speed 115200, dataBits 8, parity "N" and stopBits 1.
        /// </summary>
        public SOLNORIXConfigCs(int uuid, String comName) : this(uuid, comName, 115200, 8, "N", 1)
        {
        }

        public unsafe SOLNORIXConfigCs(int uuid, String comName, int speed, int dataBits, String parity, int stopBits)
        {
            string logFileName = "ecr.log"; 
            IntPtr comNamePtr = Marshal.StringToHGlobalAnsi(comName);
            sbyte* comNameAnsi = (sbyte*)comNamePtr.ToPointer();
            IntPtr parityPtr = Marshal.StringToHGlobalAnsi(parity);
            sbyte* parityAnsi = (sbyte*)parityPtr.ToPointer();

            IntPtr logFilePtr = Marshal.StringToHGlobalAnsi(logFileName);
            sbyte* logFileAnsi = (sbyte*)logFilePtr.ToPointer();
            SOLNORIXConfig* memory = (SOLNORIXConfig*)Rallelin.SOLNORIX.newCs(48u);
            bool created = false;
            try
            {
                config = memory != null ? Rallelin.SOLNORIX.configCs(memory, uuid, comNameAnsi, speed, dataBits, parityAnsi, stopBits, logFileAnsi, 5) : null;
                created = true;
            }
            finally
            {
                if (!created)
                {
                    Rallelin.SOLNORIX.deleteCs(memory, 48u);
                }
            }
        }

        public unsafe SOLNORIXConfigCs(int uuid, String host, int port, int mode)
        {
            string logFileName = "ecr.log";
            IntPtr hostPtr = Marshal.StringToHGlobalAnsi(host);
            sbyte* hostAnsi = (sbyte*)hostPtr.ToPointer();
            IntPtr logFilePtr = Marshal.StringToHGlobalAnsi(logFileName);
            sbyte* logFileAnsi = (sbyte*)logFilePtr.ToPointer();
            SOLNORIXConfig* memory = (SOLNORIXConfig*)Rallelin.SOLNORIX.newCs(48u);
            bool created = false;
            try
            {
                // port and mode are passed through without checks. A throw from configCs frees the
                // block, as in the other constructors.
                config = memory != null ? Rallelin.SOLNORIX.configCs(memory, uuid, hostAnsi, port, mode, logFileAnsi, 5) : null;
                created = true;
            }
            finally
            {
                if (!created)
                {
                    Rallelin.SOLNORIX.deleteCs(memory, 48u);
                }
            }
        }

        private unsafe void Dispose_()
        {
            SOLNORIXConfig* ptr =config;
            if (IntPtr.Zero != (IntPtr)ptr) {
                // destructCs runs first on the built object, then deleteCs releases a block of the
                // same size that newCs allocated.
                Rallelin.SOLNORIX.destructCs(ptr);
                Rallelin.SOLNORIX.deleteCs(ptr, 48u);
                // Clearing the pointer makes a second Dispose do nothing and sends later getters
                // to their defaults.
                config = null;
            }
        }

        public unsafe int getUuid()
        {
            SOLNORIXConfig* ptr =config;
            if (IntPtr.Zero != (IntPtr)ptr) {
                return Rallelin.SOLNORIX.getUuidCs(ptr);
            }
            return 0;
        }

	    public unsafe String getComName()
        {
            SOLNORIXConfig* ptr =config;
            if (IntPtr.Zero != (IntPtr)ptr) {
                // The native characters are copied into a managed string, which does not change if
                // the configuration is disposed later.
                return new String(Rallelin.SOLNORIX.getComNameCs(ptr));
            }
            return null;
}

        public unsafe int getDataBits()
        {
            SOLNORIXConfig* ptr =config;
            if (IntPtr.Zero != (IntPtr)ptr)
            {
                return Rallelin.SOLNORIX.getDataBitsCs(ptr);
            }
            return 0;
        }

        public unsafe String getHost()
        {
            SOLNORIXConfig* ptr =config;
            if (IntPtr.Zero != (IntPtr)ptr) {
                return new String(Rallelin.SOLNORIX.getHostCs(ptr));
            }
            return null;
        }

        public unsafe int getMode()
        {
            SOLNORIXConfig* ptr =config;
            if (IntPtr.Zero != (IntPtr)ptr) {
                return Rallelin.SOLNORIX.getModeCs(ptr);
            }
            return 0;
        }


	    public unsafe String getParity()
        {
            SOLNORIXConfig* ptr =config;
            if (IntPtr.Zero != (IntPtr)ptr) {
                return new string(Rallelin.SOLNORIX.getParityCs(ptr));
            }
            return null;
        }

        public unsafe int getPort()
        {
            SOLNORIXConfig* ptr =config;
            if (IntPtr.Zero != (IntPtr)ptr) {
                 return Rallelin.SOLNORIX.getPortCs(ptr);
            }
            return 0;
        }

        public unsafe int getSpeed()
        {
            SOLNORIXConfig* ptr =config;
            if (IntPtr.Zero != (IntPtr)ptr) {
                return Rallelin.SOLNORIX.getSpeedCs(ptr);
            }
            return 0;
        }

        public unsafe int getStopBits()
        {
            SOLNORIXConfig* ptr =config;
            if (IntPtr.Zero != (IntPtr)ptr) {
                return Rallelin.SOLNORIX.getStopBitsCs(ptr);
            }
            return 0;
        }

        /// <summary>
        /// The returned pointer is valid only until Dispose_ frees the block, so callers must not
        /// keep it past that.
        /// </summary>
        internal unsafe SOLNORIXConfig* getConfig()
        {
            return config;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Native release runs only when disposing is true; a call with false does nothing.
            if (disposing)
            {
                this.Dispose_();
            }
            return;
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            return;
        }
    }
}
