/*
 * An ApplicationException subclass whose constructors forward a message and an optional inner
 * exception to the base unchanged.
 */
using System;

namespace MelviTec.Services.Framework48.Exceptions
{
    public class HardwareOperationException : ApplicationException
    {
        public HardwareOperationException(string message) : base(message)
        {
        }

        public HardwareOperationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
