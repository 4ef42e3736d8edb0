/*
 * Pairs a FileScan with a value of type T; both start unset, and nullable warnings are turned off
 * for them.
 */
using HardwareAccess.Domain;

namespace MelviTec.DataTransfer
{
    public class ScanAndReadResult<T>
    {
        #nullable disable
        public FileScan FileScan { get; set; }
        public T ReadInformation { get; set; }
        #nullable restore
    }
}
