/*
 * Describes one document type by id, name and mnemonic, with optional term limits, an answer text
 * and an inOut string.
 */
namespace SelfService.Models.BPI
{
	public class DocumentType
	{
    public string id { get; set; }
    public string name { get; set; }
    public string mnemonic { get; set; }
    public int? maximumSettlementTerm { get; set; }
    public string answer { get; set; }
    public int? maximumTerm { get; set; }
    public string inOut { get; set; }
	}
}
