/*
 * Four fill levels numbered 0 to 3; Unknown is first, so it is the default.
 */
namespace MelviTec.Domain.Enums
{
    public enum FillStatus
    {
        Unknown,
        Normal,
        Almost,
        Full
    }
}
