/*
 * Form model read by the IXRIDEXRequestObject and IXRIDEXApplicantObject constructors that take
 * it; Reason is the only property here with a validation attribute.
 */
using SelfService.Services;
using System.ComponentModel.DataAnnotations;
namespace SelfService.Models
{
    public class RBRProvidingInfo
    {
        public string RequestType { get; set; }
        public string Organization { get; set; }
        public string RequestSubType { get; set; }
        public int OfficeRequest { get; set; }
        public string ResponseMethod { get; set; }
        public string DepositMethod { get; set; }

        /// <summary>
        /// RequiredAttribute rejects null and, by default, empty or whitespace-only strings,
        /// reporting this message during model validation.
        /// </summary>
        [Required(ErrorMessage = "Va rugam sa selectati un motiv")]
        public string Reason { get; set; }

        public bool IsPersonalData { get; set; }
        public bool IsExempted { get; set; }
        /// <summary>
        /// Person must be set before the applicant payload is built, since its OtherNames and
        /// FamilyName are read.
        /// </summary>
        public IdData Person { get; set; }
        public string Country { get; set; }
        public string County { get; set; }
        public string Locality { get; set; }
        public int? ApplicantType { get; set; }
        public string RequesterTypeId { get; set; }
        public string ResolutionCompetence { get; set; }
        public bool PublicMeeting { get; set; }
        /// <summary>
        /// IXRIDEXRequestObject compares this against the exact strings "daySituation" and
        /// "historicReport"; any other value sets neither flag.
        /// </summary>
        public string DaySituationOrHistoricReport { get; set; }

    }


}
