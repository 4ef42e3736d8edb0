/*
 * Plain record for a firm origin option with code, description, id and an integer reorganized
 * value.
 */
namespace SelfService.Models
{
    public class FirmOrigin
    {
        public string code { get; set; }
        public string description { get; set; }
        public string id { get; set; }
        public int reorganized { get; set; }
    }
}
