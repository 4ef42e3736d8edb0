/*
 * Owns a native keep-alive block of size 8 that holds an interval and an inactivity timeout.
 * op_Assign copies both values from another instance into a newly allocated block. getInterval and
 * getInactivityTimeout read the values back, or return 0 when there is no block, and Dispose
 * destroys and frees the block.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace soldetec
{
    public class SOLNORIXKeepAliveCs : IDisposable
    {
        /// <summary>
        /// The static constructor sets this to 4000 and DEFAULT_INTERVAL to 2000. Both are public
        /// mutable fields that no code in this class reads.
        /// </summary>
        public static int DEFAULT_INACTIVITY_TIMEOUT;
        public static int DEFAULT_INTERVAL;
        unsafe SOLNORIXKeepAlive* config = null;

        [SpecialName]
        public unsafe SOLNORIXKeepAliveCs op_Assign(SOLNORIXKeepAliveCs other)
        {
            SOLNORIXKeepAlive* configured;
            // Read before the old block is freed, since other may be this object.
            int interval = other.getInterval(), inactivityTimeout = other.getInactivityTimeout();
            SOLNORIXKeepAlive* old = config;
            // The old block is destroyed and freed before the new one is allocated.
            if (old != null)
            {
                Rallelin.SOLNORIXKeepAlive.destructCs(old);
                Rallelin.SOLNORIXKeepAlive.deleteCs(old, 8u);
            }
            SOLNORIXKeepAlive* block = (SOLNORIXKeepAlive*)Rallelin.SOLNORIXKeepAlive.newCs(8u);
            bool created = false;
            try
            {
                if (block != null)
                {
                    configured = Rallelin.SOLNORIXKeepAlive.configCs(block, interval, inactivityTimeout);
                    created = true;
                }
                else
                {
                    // If newCs returned null, config ends up null and both getters return 0.
                    configured = null;
                    created = true;
                }
            }
            finally
            {
                // created stays false only if configCs threw, and then the new block is freed here
                // before config is assigned.
                if (!created)
                {
                    Rallelin.SOLNORIXKeepAlive.deleteCs(block, 8u);
                }
            }
            // The field is replaced only after the try, once configCs has finished.
            config = configured;
            GC.KeepAlive(this);
            // Returning this lets assignments be chained.
            return this;
        }

        private unsafe void Dispose_()
        {
            SOLNORIXKeepAlive* block = config;
            if (block != null)
            {
                Rallelin.SOLNORIXKeepAlive.destructCs(block);
                Rallelin.SOLNORIXKeepAlive.deleteCs(block, 8u);
                // Setting the field to null makes the getters return 0 and makes a second disposal
                // harmless.
                config = null;
            }
        }

        public unsafe int getInterval()
        {
            // The local shadows the field, so the check and the native call use a single read of
            // it.
            SOLNORIXKeepAlive* config = this.config;
            int interval;
            if (config != null)
            {
                interval = Rallelin.SOLNORIXKeepAlive.getIntervalCs(config);
            }
            else
            {
                interval = 0;
            }
            GC.KeepAlive(this);
            return interval;
        }

        public unsafe int getInactivityTimeout()
        {
            SOLNORIXKeepAlive* config = this.config;
            int inactivityTimeout;
            if (config != null)
            {
                inactivityTimeout = Rallelin.SOLNORIXKeepAlive.getInactivityTimeoutCs(config);
            }
            else
            {
                inactivityTimeout = 0;
            }
            GC.KeepAlive(this);
            return inactivityTimeout;
        }

        /// <summary>
        /// Valid only until Dispose_ or op_Assign frees the block it points to.
        /// </summary>
        internal unsafe SOLNORIXKeepAlive* getConfig()
        {
            return this.config;
        }


        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.Dispose_();
            }
            return;
        }

        public void Dispose()
        {
            this.Dispose(disposing: true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        static SOLNORIXKeepAliveCs()
        {
            DEFAULT_INTERVAL = 2000;
            DEFAULT_INACTIVITY_TIMEOUT = 4000;
        }
    }
}
