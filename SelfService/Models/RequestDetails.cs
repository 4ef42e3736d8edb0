/*
 * Form model that feeds four payloads, more than any other form shown: request details, applicant,
 * general info and invoice.
 */
using SelfService.Services;

namespace SelfService.Models
{
    public class RequestDetails
    {
        public string RequestType { get; set; }
        public string RequestSubtype { get; set; }
        public string Organization { get; set; }
        public int OfficeRequest { get; set; }
        public string DepositMethod { get; set; }
        public string ResolutionCompetence { get; set; }
        public bool PublicMeeting { get; set; }
        public string ResponseMethod { get; set; }
        public IdData Person { get; set; }
        /// <summary>
        /// An int, copied unchanged into registrationHistory.facilities by
        /// IXRIDEXGeneralInfoObject.
        /// </summary>
        public int IsBeneficiary { get; set; }
        public int? ApplicantType { get; set; }
        public string RequesterTypeId { get; set; }
        /// <summary>
        /// FirmOriginId and LiquidationModeId are read only by IXRIDEXGeneralInfoObject.
        /// </summary>
        public string FirmOriginId { get; set; }
        public string LiquidationModeId { get; set; }
        public string Country { get; set; }
        public string County { get; set; }
        public string Locality { get; set; }
        /// <summary>
        /// Read only by IXRIDEXInvoiceObject, where it becomes the billing address type id.
        /// </summary>
        public string AddressTypeId { get; set; }
    }
}
