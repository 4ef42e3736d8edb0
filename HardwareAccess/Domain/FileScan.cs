/*
 * Holds a scanned file's name and raw bytes.
 */
using System.IO;

namespace HardwareAccess.Domain
{
    public class FileScan
    {
        public string FileName { get; set; }
        public byte[] Content { get; set; }
        /// <summary>
        /// Null when FileName is null; "scan.pdf" gives ".pdf".
        /// </summary>
        public string FileExtension => FileName == null ? null : new FileInfo(FileName).Extension;
    }
}
