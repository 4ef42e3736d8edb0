/*
 * Exception subtype with message-only and message-plus-cause constructors.
 */
using System;

namespace MelviTec.Domain.Exceptions
{
    public class SoftwareOperationException : Exception
    {
        public SoftwareOperationException(string message) : base(message) { }
        public SoftwareOperationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
