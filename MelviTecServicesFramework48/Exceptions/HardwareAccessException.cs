/*
 * An ApplicationException subclass whose two constructors only pass a message, and optionally an
 * inner exception, to the base.
 */
using System;

namespace MelviTec.Services.Framework48.Exceptions
{
    public class HardwareAccessException : ApplicationException
    {
        public HardwareAccessException(string message) : base(message)
        {
        }
        public HardwareAccessException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
