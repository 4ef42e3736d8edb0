/*
 * Derives straight from Exception, not ApplicationException, and takes a message only.
 */
using System;

namespace HardwareAccess.Exceptions
{
    public class ValidationException : Exception
    {
        public ValidationException(string message) : base(message)
        {
        }
    }
}
