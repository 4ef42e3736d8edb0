/*
 * Plain record for a profile type; applicantType is int?, like the ApplicantType fields on the
 * form models.
 */
namespace SelfService.Models
{
    public class ProfileType
    {
        public int? applicantType { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string id { get; set; }
    }
}
