// A stand-in for the signature pad SDK's COM interop (Florentis) and the OLE font type (stdole):
// the members the pad wrapper calls. No pad is attached here and the SDK's licence check stays in
// force: PadConnect refuses every licence, since this stand-in holds no valid one.
namespace stdole
{
    public interface IFontDisp
    {
        string Name { get; set; }

        decimal Size { get; set; }
    }
}

namespace Florentis
{
    public enum ObjectType { ObjectType_Text, ObjectType_Button, ObjectType_Signature }

    [Flags]
    public enum RBFlags { RenderOutputFilename = 0x1, RenderColor24BPP = 0x1000, RenderEncodeData = 0x400000 }

    public class SigObj
    {
        public bool IsCaptured { get; private set; }

        public void set_ExtraData(string key, object value) { }

        /// <summary>Nothing is captured without a pad, so there is no image to render.</summary>
        public void RenderBitmap(string path, int width, int height, string mimeType, float inkWidth, int inkColor, int backgroundColor,
            int paddingX, int paddingY, RBFlags flags) => throw new InvalidOperationException("No signature captured.");
    }

    public class SigCtl
    {
        public object Signature { get; set; } = new SigObj();
    }

    public class WizardCallback
    {
        public Action<object, object, object> EventHandler { get; set; }
    }

    public class WizCtl
    {
        public string Licence { get; set; }

        public stdole.IFontDisp Font { get; set; }

        public int PadWidth { get; private set; }

        public int PadHeight { get; private set; }

        /// <summary>Refuses: the licence is not valid for this stand-in.</summary>
        public bool PadConnect() => false;

        public void PadDisconnect() { }

        public void Reset() { }

        public void Display() { }

        public void SetEventHandler(WizardCallback callback) { }

        public void AddObject(ObjectType type, string id, object x, object y, object data, object options) { }
    }
}
