/*
 * Id-only reference to an application form subtype, filled by IXRIDEXRequestObject from each
 * form's subtype property.
 */
namespace SelfService.Models
{
	public class IXRIDEXApplicationFormSubtype
	{
		public string id { get; set; }
	}
}
