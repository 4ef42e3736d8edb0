using MelviTec.Domain.Entities.Scan;
using MelviTec.Domain.Enums;

namespace MelviTec.AplicationCore.Contracts;

/// <summary>
/// Scans documents and identity cards through the scan server.
/// </summary>
public interface IScannersService
{
    Task<FileScan[]> ScanFromDeviceAsync(ScanType scanType);
}
