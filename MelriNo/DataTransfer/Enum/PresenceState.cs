/*
 * Three presence states; Undefined comes first, so it is the default zero value.
 */
namespace MelriNo.DataTransfer.Enum
{
    public enum PresenceState
    {
        Undefined,
        Present,
        Absent
    }
}
