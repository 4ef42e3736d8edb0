/*
 * Collects the inputs for a mention request: request details and identification, then applicant
 * type, requester, firm origin and liquidation mode, and a party address given by country, county,
 * locality and address type.
 */
using SelfService.Services;

namespace SelfService.Models
{
  public class RequestMentionDetails
  {
    public string RequestType { get; set; }
    public string RequestSubtype { get; set; }
    public string Organization { get; set; }
    public int OfficeRequest { get; set; }
    public string DepositMethod { get; set; }
    public string ResolutionCompetence { get; set; }
    public bool PublicMeeting { get; set; }
    public string ResponseMethod { get; set; } //Metoda de raspuns
    public IdData Person { get; set; }  //CUI/CNP

    // BPI
    public int IsBeneficiary  { get; set; }
    /// <summary>
    /// ApplicantType is a nullable int, so it can be left null, while IsBeneficiary is a plain int
    /// that defaults to 0.
    /// </summary>
    public int? ApplicantType { get; set; }
    public string RequesterTypeId { get; set; }
    public string FirmOriginId { get; set; }
    public string LiquidationModeId { get; set; }

       // party address data
    public string Country {get; set; }
    public string County {get; set; } 
    public string Locality {get; set; }
    public string AddressTypeId {get; set; }
    }
}
