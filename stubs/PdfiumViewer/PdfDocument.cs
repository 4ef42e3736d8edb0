// A stand-in for PdfiumViewer (not served): the members the print wrapper calls. It counts the
// pages of the PDF; rendering a page is not here yet (the printing issue hands it to a served PDF
// package).
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;

namespace PdfiumViewer;

public enum PdfRenderFlags { None = 0 }

public class PdfDocument : IDisposable
{
    private PdfDocument(int pageCount) => PageCount = pageCount;

    public int PageCount { get; }

    /// <summary>Counts the page objects ("/Type /Page", not "/Pages") in the file.</summary>
    public static PdfDocument Load(string path) =>
        new(Regex.Matches(Encoding.Latin1.GetString(File.ReadAllBytes(path)), @"/Type\s*/Page(?![a-zA-Z])").Count);

    public Image Render(int page, int width, int height, float dpiX, float dpiY, PdfRenderFlags flags) =>
        throw new NotSupportedException("Page rendering is not in the stand-in yet.");

    public void Dispose() { }
}
