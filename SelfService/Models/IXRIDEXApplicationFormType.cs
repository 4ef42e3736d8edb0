/*
 * Id-only reference to an application form type, filled by IXRIDEXRequestObject from each form's
 * RequestType.
 */
namespace SelfService.Models
{
	public class IXRIDEXApplicationFormType
	{
		public string id { get; set; }
	}
}
