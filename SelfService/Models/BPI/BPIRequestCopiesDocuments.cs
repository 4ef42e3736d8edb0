/*
 * Carries the choices made for a request for document copies, all as strings: the selected
 * company, channel, applicant type, contact email, language, supply regime, receive form, address
 * and document type.
 */
namespace SelfService.Models.BPI
{
	public class BPIRequestCopiesDocuments
	{
    public string SelectedCompany { get; set; }
    public string CommunicationChannel { get; set; }
    public string ApplicantType { get; set; }
    public string ReferencePartId { get; set; }
    public string  Email { get; set; }
    public string  EmailId { get; set; }
    public string Language { get; set; }
    public string SupplyRegime { get; set; }
    public string ReceiveFormId { get; set; }
    public string AddressId { get; set; }

    public string DocumentType { get; set; }
	}
}
