namespace MelviTec.Domain.Enums
{
    public enum MotorDestinations
    {
        /// <summary>
        /// Numbering starts at 1, so the default 0 is not a valid destination.
        /// </summary>
        START = 1,
        END = 2,
        MIDDLE = 3,
        // The names the board services use: home, open, and the far end for deposit or full
        // opening; TurnOff stops the motor where it stands.
        Normal = START,
        Open = MIDDLE,
        Deposit = END,
        MaxOpen = END,
        TurnOff = 4
    }
}
