using SelfService.Services;

namespace SelfService.Models
{
  /// <summary>
  /// Form state for an information-provision request, filled from user input.
  /// </summary>
  public class RequestInfoProvision
  {
    public string RequestType { get; set; }
    public string Organization { get; set; }
    public string RequestSubType { get; set; }
    public int OfficeRequest { get; set; }
    public string ResponseMethod { get; set; } //Metoda de raspuns
    public string DepositMethod { get; set; } //Modalitate de depunere
    public string Reason { get; set; } //Motivarea scutirii
    /// <summary>
    /// True for personal data, false for public data.
    /// </summary>
    public bool IsPersonalData { get; set; } //20383- date personale sau publice
    public bool IsExempted { get; set; } //20385 scutit de plata
    /// <summary>
    /// IdData comes from SelfService.Services and carries the CUI or CNP.
    /// </summary>
    public IdData Person { get; set; } //20390 - CUI/CNP

       // party address data
    public string Country {get; set; }
    public string County {get; set; } 
    public string Locality {get; set; }
    /// <summary>
    /// Nullable, so "not chosen" is distinguishable from any value.
    /// </summary>
    public int? ApplicantType{get; set;}
    public string RequesterTypeId { get; set; }
    public string ResolutionCompetence {get; set;}
  }
}
