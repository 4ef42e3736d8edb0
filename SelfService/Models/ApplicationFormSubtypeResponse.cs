/*
 * Plain record for an application form subtype; isImplicit is typed as an int rather than a bool.
 */
namespace SelfService.Models
{
	public class ApplicationFormSubtypeResponse
	{
		public string? id { get; set; }

		public DateTime startDate { get; set; }

		public string? code { get; set; }

		public string? description { get; set; }

		public string? registryCode { get; set; }

		public int isImplicit { get; set; }
	}
}
