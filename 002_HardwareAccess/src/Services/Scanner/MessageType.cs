namespace HardwareAccess.Services.Scanner
{
    public enum MessageType
    {
        /// <summary>
        /// Order sets the numeric values; add members only at the end.
        /// </summary>
        Unknown,
        ScanFinished,
        PageScanned,
        StartScan,
        ScanError,
        StartScanCI,
        StartScanCanon,
        FeederEmptyError,
    }

}
