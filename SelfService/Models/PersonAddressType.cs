/*
 * Plain record for a person address type with code, mnemonic, observations and optional start and
 * stop dates.
 */
using System;
namespace SelfService.Models
{
    public class PersonAddressType
    {
        public string id { get; set; }
        public string code { get; set; }
        public string mnemonic { get; set; }
        public string observations { get; set; }
        public DateTime? startDate { get; set; }
        public DateTime? stopDate { get; set; }
    }
}
