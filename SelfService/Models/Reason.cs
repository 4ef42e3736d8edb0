/*
 * Plain record for a reason option with id, code and description.
 */
namespace SelfService.Models
{
    public class Reason
    {
        public string id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
    }
}
