// A stand-in for PdfiumViewer (not served): the members the print wrapper calls. It hands reading
// the PDF and rendering its pages on to Docnet.Core (PDFium) and returns each page as a
// System.Drawing image.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Docnet.Core;
using Docnet.Core.Models;

namespace PdfiumViewer;

public enum PdfRenderFlags { None = 0 }

public class PdfDocument : IDisposable
{
    private readonly string path;

    /// <summary>A file that is not a PDF throws here, as it does in PdfiumViewer.</summary>
    private PdfDocument(string path)
    {
        this.path = path;
        using var reader = DocLib.Instance.GetDocReader(path, new PageDimensions(1));
        PageCount = reader.GetPageCount();
    }

    public int PageCount { get; }

    public static PdfDocument Load(string path) => new(path);

    /// <summary>Renders the page scaled to fit width x height pixels (32 bits BGRA, as PDFium gives it).</summary>
    public Image Render(int page, int width, int height, float dpiX, float dpiY, PdfRenderFlags flags)
    {
        using var reader = DocLib.Instance.GetDocReader(path, new PageDimensions(width, height));
        using var pageReader = reader.GetPageReader(page);
        var bitmap = new Bitmap(pageReader.GetPageWidth(), pageReader.GetPageHeight(), PixelFormat.Format32bppArgb);
        var pixels = pageReader.GetImage();
        var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
        Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
        bitmap.UnlockBits(data);
        return bitmap;
    }

    public void Dispose() { }
}
