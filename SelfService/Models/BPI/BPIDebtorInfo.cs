/*
 * Models a list result of debtor application entries: BPIDebtorPerson pairs metadata with a list
 * of rows, and each BPIDebtorInfo row holds one application's numbers, dates, state and applicant.
 */
using System.Collections.Generic;

namespace SelfService.Models.BPI
{
  public class BPIDebtorPerson
  {
    public Metadata metadata { get; set; }
    public List<BPIDebtorInfo> data { get; set; }
  }

  public class BPIDebtorInfo
  {
    public string applicationId { get; set; }
    public string organisation { get; set; }
    public string sourceOrganizationId { get; set; }
    public int inputNumberOrct { get; set; }
    /// <summary>
    /// The input dates are kept as raw strings, so no date parsing happens when a row is read.
    /// </summary>
    public string inputDateOrct { get; set; }
    public int inputNumberIxridex { get; set; }
    public string inputDateIxridex { get; set; }
    /// <summary>
    /// This member is typed object, so any JSON shape is accepted and callers must inspect it at
    /// runtime.
    /// </summary>
    public object currentUser { get; set; }
    public string state { get; set; }
    public string applicantName { get; set; }
    public int externalNumber { get; set; }
    public string applicationTypeName { get; set; }
    public string supplyRegimeMnemonic { get; set; }
    public string applicantEmailId { get; set; }

  }
}
