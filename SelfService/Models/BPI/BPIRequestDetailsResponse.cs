/*
 * Holds the full details of one application: registration numbers and dates, state, transmission
 * types, language, urgency, document data, supply regime and representative. TransmissionType
 * gives each transmission by id, name and mnemonic.
 */
using System;
using System.Collections.Generic;

namespace SelfService.Models.BPI
{
	public class BPIRequestDetailsResponse
	{
    public string applicationId { get; set; }
    public string organisation { get; set; }
    public int inputNumberOrct { get; set; }
    /// <summary>
    /// These dates are DateTime values, unlike the string dates in BPIDebtorInfo; if the payload
    /// leaves one out, it stays at DateTime.MinValue.
    /// </summary>
    public DateTime inputDateOrct { get; set; }
    public int inputNumberIxridex { get; set; }
    public DateTime inputDateIxridex { get; set; }
    public string state { get; set; }
    public List<TransmissionType> transmissionTypes { get; set; }
    public string workTerm { get; set; }
    public string language { get; set; }
    public string languageId { get; set; }
    public string urgency { get; set; }
    public string documentNumber { get; set; }
    /// <summary>
    /// The document date stays a string, so its format is whatever the payload sends.
    /// </summary>
    public string documentDate { get; set; }
    public string documentTypeId { get; set; }
    public string documentTypeName { get; set; }
    public string receiveFormId { get; set; }
    public string supplyRegime { get; set; }
    public string applicantDetails { get; set; }
    public string representativeName { get; set; }
    public string representativeCif { get; set; }
    /// <summary>
    /// externalNumber is a string here but an int in BPIDebtorInfo, so comparing the two needs a
    /// conversion.
    /// </summary>
    public string externalNumber { get; set; }
    public string applicantEmailId { get; set; }
  }

  public class TransmissionType
  {
    public string id { get; set; }
    public string name { get; set; }
    public string mnemonic { get; set; }
  }
}
