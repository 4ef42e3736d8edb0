/*
 * Plain record for a locality; level and sirutaCode are nullable ints, so either may be absent.
 */
namespace SelfService.Models
{
    public class Locality
    {
        public string id { get; set; }
        public string name { get; set; }
        public int? level { get; set; }
        public string shortName { get; set; }
        public int? sirutaCode { get; set; }
    }
}
