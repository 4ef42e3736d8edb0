/*
 * Form model read by IXRIDEXRequestObject and IXRIDEXApplicantObject; unlike RBRProvidingInfo it
 * has no reason, exemption, personal-data or report-choice fields.
 */
using SelfService.Services;

namespace SelfService.Models
{
    public class RBRRequestCopyDocument
    {
        public string RequestType { get; set; }
        public string Organization { get; set; }
        public string RequestSubType { get; set; }
        public int OfficeRequest { get; set; }
        public string ResponseMethod { get; set; }
        public string DepositMethod { get; set; }
        /// <summary>
        /// Person must be set before the applicant payload is built, since its name fields are
        /// read.
        /// </summary>
        public IdData Person { get; set; }
        public string Country { get; set; }
        public string County { get; set; }
        public string Locality { get; set; }
        public int? ApplicantType { get; set; }
        public string RequesterTypeId { get; set; }
        public string ResolutionCompetence { get; set; }
        public bool PublicMeeting { get; set; }
    }
}
