namespace MelviTec.Domain.Entities.Scan
{
	/// <summary>
	/// What is read from the front of a new identity card; the front is returned without OCR.
	/// </summary>
	public class NewCIFrontResponse
	{
	}
}
