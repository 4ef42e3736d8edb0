// A stand-in for the signature pad SDK's COM interop (Florentis) and the OLE font type (stdole):
// the members the pad wrapper calls, and Marshal.GetTypeFromCLSID for the COM registration of these
// classes (same CLSIDs). It acts as a connected 800 x 480 pad; the SDK's licence check stays in force: the
// wizard refuses to display with any licence, since this stand-in holds no valid one.
using System.Runtime.InteropServices;

namespace stdole
{
    public interface IFontDisp
    {
        string Name { get; set; }

        decimal Size { get; set; }
    }

    [Guid("0BE35203-8F91-11CE-9DE3-00AA004BB851")]
    public class StdFont : IFontDisp
    {
        public string Name { get; set; }

        public decimal Size { get; set; }
    }
}

namespace Florentis
{
    /// <summary>The classes registered by this stand-in, found by their CLSID.</summary>
    public static class Marshal
    {
        public static Type GetTypeFromCLSID(Guid clsid) => typeof(Marshal).Assembly.GetTypes().FirstOrDefault(t => t.GUID == clsid);
    }

    public enum ObjectType { ObjectType_Text, ObjectType_Button, ObjectType_Signature }

    [Flags]
    public enum RBFlags { RenderOutputFilename = 0x1, RenderColor24BPP = 0x1000, RenderEncodeData = 0x400000 }

    public class SigObj
    {
        public bool IsCaptured { get; private set; }

        public void set_ExtraData(string key, object value) { }

        /// <summary>Nothing is captured while the wizard cannot display, so there is no image to render.</summary>
        public void RenderBitmap(string path, int width, int height, string mimeType, float inkWidth, int inkColor, int backgroundColor,
            int paddingX, int paddingY, RBFlags flags) => throw new InvalidOperationException("No signature captured.");
    }

    [Guid("963B1D81-38B8-492E-ACBE-74801D009E9E")]
    public class SigCtl
    {
        public object Signature { get; set; } = new SigObj();
    }

    public class WizardCallback
    {
        public Action<object, object, object> EventHandler { get; set; }
    }

    [Guid("7AA34BD8-C52E-4F8B-A890-B478A209071E")]
    public class WizCtl
    {
        private bool connected;

        public string Licence { get; set; }

        public stdole.IFontDisp Font { get; set; }

        public int PadWidth => connected ? 800 : 0;

        public int PadHeight => connected ? 480 : 0;

        public bool PadConnect() => connected = true;

        public void PadDisconnect() => connected = false;

        public void Reset() { }

        /// <summary>Shows the wizard's objects on the pad: the licensed work, refused for every licence here.</summary>
        public void Display()
            => throw new COMException($"Signature SDK licence refused: \"{Licence}\" is not a valid licence.", unchecked((int)0x80004005));

        public void SetEventHandler(WizardCallback callback) { }

        public void AddObject(ObjectType type, string id, object x, object y, object data, object options) { }
    }
}
