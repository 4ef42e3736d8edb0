using MelviTec.Domain.Entities;

namespace MelviTec.AplicationCore.Contracts;

/// <summary>
/// Reads the holder's data from an old or a new identity card image.
/// </summary>
public interface IIdentityCardOcrService
{
    Task<IdentityCardData> OcrOldIC(string base64Image);

    Task<IdentityCardData> OcrNewIC(string base64Image);
}
