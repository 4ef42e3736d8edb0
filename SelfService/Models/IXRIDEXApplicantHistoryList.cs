/*
 * Wraps one IXRIDEXPersonApplicantHistory; IXRIDEXApplicantObject always puts exactly one such
 * wrapper in its list.
 */
namespace SelfService.Models
{
    public class IXRIDEXApplicantHistoryList
    {
        public IXRIDEXPersonApplicantHistory personApplicantHistory { get; set; }

    }
}
