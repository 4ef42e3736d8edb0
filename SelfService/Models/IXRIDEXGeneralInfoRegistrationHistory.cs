/*
 * Registration history part of the general-info payload; facilities and hasIncorporationDocument
 * are ints, and the three references carry only ids.
 */
namespace SelfService.Models
{
    public class IXRIDEXGeneralInfoRegistrationHistory
    {
        public int facilities { get; set; }
        public int hasIncorporationDocument { get; set; }
        public IXRIDEXGeneralInfoRequest request { get; set; }
        public IXRIDEXGeneralInfoRequest liquidationMode { get; set; }
        public IXRIDEXGeneralInfoRequest firmOrigin { get; set; }
    }
}
