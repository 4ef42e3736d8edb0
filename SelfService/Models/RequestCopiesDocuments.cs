/*
 * Form model read by the IXRIDEXRequestObject and IXRIDEXApplicantObject constructors that take
 * it; Reason, IsExempted and IsPersonalData feed optionsCcfil.
 */
using SelfService.Services;

namespace SelfService.Models
{
    public class RequestCopiesDocuments
    {
        public string RequestType { get; set; }
        public string Organization { get; set; }
        public string RequestSubType { get; set; }
        public int OfficeRequest { get; set; }
        public string ResponseMethod { get; set; }
        /// <summary>
        /// Unlike RBRProvidingInfo.Reason, this property carries no Required attribute.
        /// </summary>
        public string Reason { get; set; }
        public bool IsPersonalData { get; set; }
        public bool IsExempted { get; set; }
        public string ResolutionCompetence { get; set; }
        /// <summary>
        /// Person must be non-null when the applicant payload is built.
        /// </summary>
        public IdData Person { get; set; }
        public string Country { get; set; }
        public string County { get; set; }
        public string Locality { get; set; }
        public int? ApplicantType { get; set; }
        public string RequesterTypeId { get; set; }
        public string? DepositMethod { get; set; }
    }
}
