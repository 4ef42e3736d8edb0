/*
 * An ApplicationException subclass with two constructors: one takes a message alone, the other
 * also wraps an inner exception as the cause.
 */
namespace MelviTec.Infrastructure.Exceptions
{
    public class HardwareAccessException : ApplicationException
    {
        /// <inheritdoc/>
        public HardwareAccessException(string message)
            : base(message)
        {
        }

        /// <inheritdoc/>
        public HardwareAccessException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
