/*
 * Wraps a metadata object together with a list of application-applicant type links.
 */
using System.Collections.Generic;

namespace SelfService.Models.BPI
{
	public class ApplicationApplicantTypeData
	{
    public Metadata metadata { get; set; }
    public List<ApplicationApplicantType> data { get; set; }
	}
}
