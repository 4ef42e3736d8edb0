/*
 * An Exception subclass whose single constructor passes only a message to the base.
 */
namespace MelviTec.Infrastructure.Exceptions
{
    public class DeviceTimeoutException : Exception
    {
        /// <inheritdoc/>
        public DeviceTimeoutException(string message)
            : base(message)
        {
        }
    }
}
