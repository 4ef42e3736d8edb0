/*
 * Id-only reference used by the invoice payload and its address.
 */
namespace SelfService.Models
{
    public class IXRIDEXInvoiceInfoRequest
    {
        public string id { get; set; }

    }
}
