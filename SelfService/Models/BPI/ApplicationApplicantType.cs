/*
 * Links one applicant type to one application type, with its own identifier, start date and
 * activation flag.
 */
using System;

namespace SelfService.Models.BPI
{
	public class ApplicationApplicantType
	{
		public string id { get; set; }
		public DateTime startDate { get; set; }
		public bool activated { get; set; }
		public ApplicantType applicantType { get; set; }
		public ApplicationType applicationType { get; set; }
	}
}
