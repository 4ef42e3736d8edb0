/*
 * Pairs a scanned file's name with its bytes; FileExtension comes from the name, so "a.pdf" gives
 * ".pdf".
 */
namespace MelviTec.Domain.Entities.Scan
{
	public class FileScan
	{
		public string FileName { get; set; }

		public byte[] Content { get; set; }

		public string FileExtension
		{
			get
			{
				// FileInfo throws on a null path.
				if (FileName == null)
					return null;

				return new System.IO.FileInfo(FileName).Extension;
			}
		}
	}
}
