namespace HardwareAccess.Services.Scanner
{
    public enum ScanType
    {
        /// <summary>
        /// Invalid is 0, so an unset ScanType reads as Invalid.
        /// </summary>
        Invalid,
        Document,
        IdentityCard
    }
}
