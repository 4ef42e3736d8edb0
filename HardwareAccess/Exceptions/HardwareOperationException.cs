/*
 * An ApplicationException type unrelated to HardwareAccessException, so a catch for one does not
 * catch the other.
 */
using System;

namespace HardwareAccess.Exceptions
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
