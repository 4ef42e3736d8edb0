/*
 * Id-only reference that IXRIDEXRequestObject fills from each form's ResolutionCompetence.
 */
namespace SelfService.Models
{
	public class IXRIDEXCerCompetencyType
	{
		public string id { get; set; }

	}
}
