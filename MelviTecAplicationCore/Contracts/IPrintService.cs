using Microsoft.AspNetCore.Http;

namespace MelviTec.AplicationCore.Contracts;

/// <summary>
/// Prints a PDF; the result holds the page count and the final print status.
/// </summary>
public interface IPrintService
{
    Task<KeyValuePair<int, string>> PrintPdfAsync(IFormFile formFile, string printerName, CancellationToken token);
}
