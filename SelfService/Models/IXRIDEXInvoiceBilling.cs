/*
 * Billing entry for the invoicing step, together with the Address and AddressType types its
 * address is built from.
 */
namespace SelfService.Models
{
    public class IXRIDEXInvoiceBilling
    {
        /// <summary>
        /// IXRIDEXInvoiceObject fills name as lastName followed by firstName, joined without a
        /// separator.
        /// </summary>
        public string name { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public int personType { get; set; }
        public string code { get; set; }
        public string email { get; set; }
        public Address address { get; set; }
    }

    /// <summary>
    /// Unlike IXRIDEXAddressHistoryList, its place references use IXRIDEXInvoiceInfoRequest, and it
    /// adds an address type and a sector.
    /// </summary>
    public class Address
    {
        public AddressType addressType { get; set; }
        public IXRIDEXInvoiceInfoRequest country { get; set; }
        public IXRIDEXInvoiceInfoRequest county { get; set; }
        public IXRIDEXInvoiceInfoRequest locality { get; set; }
        public string city { get; set; }
        public string streetCodeMF { get; set; }
        public string streetCode { get; set; }
        public string sector { get; set; }
    }
    public class AddressType
    {
        public string id { get; set; }
    }
}
