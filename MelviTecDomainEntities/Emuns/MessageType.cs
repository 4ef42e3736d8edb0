namespace MelviTec.Domain.Emuns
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
        // The names the scanning service uses, equal to the values above.
        None = Unknown,
        scanFinished = ScanFinished,
        pageScanned = PageScanned,
        scanDocument = StartScan,
        error = ScanError,
        scanIDCardFront = StartScanCI,
        feederEmptyError = FeederEmptyError,
    }

}
