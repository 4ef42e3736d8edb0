namespace HardwareAccess.Services
{
    public enum MotorDestinations
    {
        /// <summary>
        /// Numbering starts at 1, so the default 0 is not a valid destination.
        /// </summary>
        START = 1,
        END = 2,
        MIDDLE = 3
    }
}
