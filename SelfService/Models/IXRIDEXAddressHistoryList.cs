/*
 * One address entry whose country, county and locality are id-only references;
 * IXRIDEXApplicantObject fills those three and sets city and both street codes to empty strings.
 */
namespace SelfService.Models
{
    public class IXRIDEXAddressHistoryList
    {
        public IXRIDEXGeneralInfoRequest country { get; set; }
        public IXRIDEXGeneralInfoRequest county { get; set; }
        public IXRIDEXGeneralInfoRequest locality { get; set; }
        public string city { get; set; }
        public string streetCodeMF { get; set; }
        public string streetCode { get; set; }
    }
}
