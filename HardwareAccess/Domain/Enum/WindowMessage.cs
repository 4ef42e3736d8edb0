/*
 * Events a window can report; Undefined is 0, the default value.
 */
namespace HardwareAccess.Domain.Enum
{
    public enum WindowMessage
    {
        Undefined,
        CloseWindow,
        ButtonOk,
        ButtonCancel
    }
}
