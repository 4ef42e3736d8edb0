/*
 * Gathers a requester's identification and person data with the request subtype, the response and
 * deposit methods, supply regime, language, channel, document type, receive form and applicant
 * type; every member except the first two is a string.
 */
using SelfService.Services;

namespace SelfService.Models.BPI
{
	public class BPIRqDetails
	{
    public IdData IdPerson { get; set; }
    public BPIPerson Person { get; set; }
    public string VirtualAddressType { get; set; }
    public string RequestSubtype { get; set; }
    public string ResponseMethod { get; set; }
    public string DepositMethod { get; set; }
    public string SupplyRegime { get; set; }
    public string Language { get; set; }
    public string CommunicationChannel { get; set; }
    public string DocumentType { get; set; }
    public string ReceiveFormId { get; set; }
    public string ApplicantType { get; set; }
	}
}
