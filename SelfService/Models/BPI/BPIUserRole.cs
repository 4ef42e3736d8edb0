/*
 * Describes a user as returned with their roles: audit fields, auth and external identifiers,
 * current organization, email and status, a nested person with a position, and a list of role
 * assignments. Each BPIRole row ties one role to a department, an organization and an application,
 * and has its own isDefault flag.
 */
using System;
using System.Collections.Generic;

namespace SelfService.Models.BPI
{
	public class BPIUserRole
	{
    public string id { get; set; }
    public string createdBy { get; set; }
    public DateTime createdAt { get; set; }
    public DateTime startDate { get; set; }
    public string modifiedBy { get; set; }
    public DateTime modifiedAt { get; set; }
    public string authId { get; set; }
    public string currentOrganizationId { get; set; }
    public string username { get; set; }
    public string externalUserId { get; set; }
    public string email { get; set; }
    public BPIAuthPerson person { get; set; }
    /// <summary>
    /// The role list is not keyed, so finding the role for one organization means searching it, for
    /// example by idOrganization.
    /// </summary>
    public List<BPIRole> roles { get; set; }
    public string status { get; set; }
	}

  public class BPIAuthPerson
  {
    public string id { get; set; }
    public DateTime startDate { get; set; }
    public string modifiedBy { get; set; }
    public DateTime modifiedAt { get; set; }
    public string firstname { get; set; }
    public string lastname { get; set; }
    /// <summary>
    /// The position is nested one level down, under the person rather than the user.
    /// </summary>
    public BPIPosition position { get; set; }
  }

  public class BPIPosition
  {
    public string id { get; set; }
    public string createdBy { get; set; }
    public DateTime createdAt { get; set; }
    public DateTime startDate { get; set; }
    public string name { get; set; }
  }

  public class BPIRole
  {
    public string id { get; set; }
    public string idRole { get; set; }
    public string roleName { get; set; }
    public string idDepartment { get; set; }
    public string departmentName { get; set; }
    public string idOrganization { get; set; }
    public string organizationName { get; set; }
    public string organizationCode { get; set; }
    public string idApplication { get; set; }
    public string applicationName { get; set; }
    public string applicationInitials { get; set; }
    /// <summary>
    /// This flag is set on each role row; nothing in this type limits how many rows may have it
    /// set.
    /// </summary>
    public bool isDefault { get; set; }
  }
}
