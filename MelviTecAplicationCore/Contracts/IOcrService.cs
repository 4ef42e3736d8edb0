using MelviTec.Domain.Entities;
using MelviTec.Domain.Enums;
using Tesseract;

namespace MelviTec.AplicationCore.Contracts;

/// <summary>
/// The OCR steps: text lines from an image, and card data from those lines.
/// </summary>
public interface IOcrService
{
    Task<IdentityCardData> ParseText(string? nameLine, string? cnpLine);

    Task<List<string>> ProcessByOrientation(string base64Image, bool back, ScanType scanType, TesseractEngine? engine, EventHandler<string>? logMessageEvent);
}
