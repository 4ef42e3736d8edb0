namespace MelviTec.Infrastructure.Enums
{
    /// <summary>
    /// Undefined is the default value, so it is what a field holds before presence is checked.
    /// </summary>
    public enum PresenceState
    {
        /// <summary>
        /// Not defined
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Physical presence of the customer has been confirmed
        /// </summary>
        Present = 1,

        /// <summary>
        /// Physical presence of the customer has not been confirmed
        /// </summary>
        Absent = 2,

        // The names the sensor route uses, equal to the values above.
        NonPresent = Absent,
        Unknown = Undefined
    }
}
