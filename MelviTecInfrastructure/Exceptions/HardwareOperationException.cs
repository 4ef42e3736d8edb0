/*
 * An ApplicationException subclass with message-only and message-plus-inner-exception
 * constructors; the machine identification helpers throw it when a board serial or CPU ID cannot
 * be read.
 */
namespace MelviTec.Infrastructure.Exceptions
{
    public class HardwareOperationException : ApplicationException
    {
        /// <inheritdoc/>
        public HardwareOperationException(string message)
            : base(message)
        {
        }

        /// <inheritdoc/>
        public HardwareOperationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
