/*
 * Builds the invoicing step payload: billing identity comes from an InvoiceDataViewModel and the
 * address ids from the RequestDetails form, combined into one billing entry under a request
 * reference.
 */
using SelfService.Services;
using System.ComponentModel.DataAnnotations;

namespace SelfService.Models
{
    public class IXRIDEXInvoiceObject
    {
        public IXRIDEXInvoiceInfoRequest request { get; set; }

        public string currentTaskName { get; set; }
        public string currentFlowName { get; set; }
        public List<IXRIDEXInvoiceBilling> billingDateList { get; set; }

        /// <summary>
        /// invoice and details must both be non-null; the name, identifier and email come only from
        /// invoice, the address type and place ids only from details.
        /// </summary>
        public IXRIDEXInvoiceObject(RequestDetails details, InvoiceDataViewModel invoice, string requestId)
        {
            request = new IXRIDEXInvoiceInfoRequest()
            {
                id = requestId
            };
            // The list always holds one billing entry; personType is fixed at 0, and city,
            // streetCodeMF, streetCode and sector are empty strings.
            billingDateList = new List<IXRIDEXInvoiceBilling>
            {
                new IXRIDEXInvoiceBilling()
                {
                    // Name and OtherNames are concatenated directly: Name "A" and OtherNames "B"
                    // give "AB". A null part counts as empty in string concatenation, so a null
                    // OtherNames gives just "A".
                    name = invoice.Name+invoice.OtherNames,
                    firstName = invoice.OtherNames,
                    lastName = invoice.Name,
                    code = invoice.Identifier,
                    email = invoice.Email,
                    personType=0,
                    address = new Address()
                    {
                        addressType = new AddressType() { id = details.AddressTypeId },
                        country = new IXRIDEXInvoiceInfoRequest() { id= details.Country },
                        county = new IXRIDEXInvoiceInfoRequest() { id= details.County },
                        locality = new IXRIDEXInvoiceInfoRequest() { id= details.Locality },
                        city = "",
                        streetCodeMF = "",
                        streetCode = "",
                        sector = ""
                    }
                }
            };
            // The flow name matches the other payloads built from RequestDetails.
            currentFlowName = "cerereInmatric";
            currentTaskName = "dateFacturare";
        }
    }
}
