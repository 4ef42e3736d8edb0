using SelfService.Models.BPI;

namespace SelfService.Models.Dtos
{
    /// <summary>
    /// BPI persons found by identification code.
    /// </summary>
    public class SearchPerson
    {
        public List<SearchPersonItem> data { get; set; }
    }

    public class SearchPersonItem
    {
        public string id { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string identificationCode { get; set; }
        public HeadquarterAddress headquarterAddress { get; set; }
    }

    /// <summary>
    /// The addresses BPI holds for a person.
    /// </summary>
    public class PersonAddress
    {
        public List<PersonAddressDetails> Data { get; set; }
    }
}
