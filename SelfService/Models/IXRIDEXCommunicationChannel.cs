/*
 * Id-only reference; IXRIDEXRequestObject fills one from DepositMethod and another from
 * ResponseMethod.
 */
namespace SelfService.Models
{
	public class IXRIDEXCommunicationChannel
	{
		public string id { get; set; }
	}
}
