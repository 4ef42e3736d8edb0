/*
 * Applicant details within an applicant history entry; applicantType is int?, so an unset form
 * value stays null.
 */
namespace SelfService.Models
{
    public class IXRIDEXPersonApplicantHistory
    {
        public IXRIDEXGeneralInfoRequest requesterType { get; set; }
        public int? applicantType { get; set; }
        public string otherRole { get; set; }
        public IXRIDEXPersonHistory personHistory { get; set; }
        public bool otherPerson { get; set; }
    }
}
