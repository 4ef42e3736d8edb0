namespace MelviTec.Infrastructure.EventArgs
{
    /// <summary>
    /// Provides data for a message received event.
    /// </summary>
    public class MessageReceivedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Gets or sets the message content received.
        /// </summary>
        public string MessageString { get; set; } = string.Empty;
    }
}
