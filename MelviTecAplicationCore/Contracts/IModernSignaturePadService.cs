using MelviTec.Domain.Entities.Scan;

namespace MelviTec.AplicationCore.Contracts;

/// <summary>
/// Captures a signature on the pad as an image file.
/// </summary>
public interface IModernSignaturePadService
{
    Task<FileScan> ReadSignatureAsync();
}
