/*
 * Request-details part of the payload built by IXRIDEXRequestObject, plus the answer-list item
 * type it holds.
 */
namespace SelfService.Models
{
    public class IXRIDEXRequest
    {
        public int office { get; set; }
        public IXRIDEXApplicationFormType applicationFormType { get; set; }
        public IXRIDEXApplicationFormSubtype applicationFormSubtype { get; set; }
        public IXRIDEXCommunicationChannel communicationChannel { get; set; }
        /// <summary>
        /// Each constructor puts exactly one entry here holding the response channel, while
        /// communicationChannel above holds the deposit channel.
        /// </summary>
        public List<IXRIDEXRequestAnswerList> requestAnswerList { get; set; }
        public bool publicMeeting { get; set; }
        public IXRIDEXCerCompetencyType cerCompetencyType { get; set; }
        /// <summary>
        /// Stays null unless the constructor sets it; only the RequestInfoProvision,
        /// RequestCopiesDocuments and RBRProvidingInfo constructors do.
        /// </summary>
        public IXRIDEXOptionsCcfil optionsCcfil { get; set; }

    }

    public class IXRIDEXRequestAnswerList
    {
        public IXRIDEXCommunicationChannel communicationChannel { get; set; }
    }
}
