/*
 * Plain settable record for an application form phase: identifiers, descriptions, a start date and
 * an integer level.
 */
namespace SelfService.Models
{
	public class ApplicationFormPhase
	{
		public string? id { get; set; }

		public DateTime startDate { get; set; }

		public string? code { get; set; }

		public string? description { get; set; }

		public string? scmIdentifier { get; set; }

		public int level { get; set; }

		public string? ptlDescription { get; set; }
	}
}
