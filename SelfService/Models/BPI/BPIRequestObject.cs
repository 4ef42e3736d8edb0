/*
 * Body for creating an application. It holds the organization, application type, receive form,
 * transmission type ids, person type, representative and user role, and nests the applicant as
 * ApplicantDetails. UserRole carries only an id, so the role is referenced rather than described.
 */
using System.Collections.Generic;

namespace SelfService.Models.BPI
{
	public class BPIRequestObject
	{
    public string applicantEmailId { get; set; }
    public string supplyRegime { get; set; }
    public string language { get; set; }
    public string organizationId { get; set; }
    public string applicationTypeId { get; set; }
    public string receiveFormId { get; set; }
    public List<string> transmissionTypeIds { get; set; }
    public string applicationPersonType { get; set; }
    public ApplicantDetails applicant { get; set; }
    public string representativeName { get; set; }
    public string representativeCif { get; set; }
    public UserRole userRole { get; set; }
	}

  public class UserRole
  {
    public string id { get; set; }

  }

  public class ApplicantDetails
  {
    public string referencePartId { get; set; }
    public string applicantTypeId { get; set; }
    public List<string> addresses { get; set; }
    /// <summary>
    /// Representatives are untyped objects, so each entry is serialized in whatever shape it is
    /// given.
    /// </summary>
    public List<object> representatives { get; set; }
    public string qualityTypeId { get; set; }
  }
}
