/*
 * ApplicationException subtype; the two-argument constructor keeps the causing exception as
 * InnerException.
 */
using System;

namespace HardwareAccess.Exceptions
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
