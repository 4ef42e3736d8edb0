/*
 * Pairs a scanned file with the information read from it, typed by T.
 */
namespace MelviTec.Domain.Entities.Scan
{
	public class ScanAndReadResult<T>
	{
		public FileScan FileScan { get; set; }

		public T ReadInformation { get; set; }
	}
}
