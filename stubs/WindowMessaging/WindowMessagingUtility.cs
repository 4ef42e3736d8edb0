// A stand-in for HardwareAccess's WindowMessagingUtility, whose user32 calls (FindWindow, SendMessage) have no
// Linux form: there are no Win32 top-level windows here, so no title is ever found, which the
// original reports as "Window not found".
using HardwareAccess.Domain.Enum;
using MelviTec.Domain.Exceptions;

namespace HardwareAccess.Utility
{
    public static class WindowMessagingUtility
    {
        public static void SendWindowMessage(string windowTitle, WindowMessage message)
        {
            throw new SoftwareOperationException("Window not found");
        }
    }
}
