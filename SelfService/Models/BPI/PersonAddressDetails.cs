/*
 * Holds one address of a person: its street parts, contact details and postal code, a prebuilt
 * full address, country, county and locality as id and name pairs, an address type by id, name and
 * mnemonic, and the person's identification code.
 */
namespace SelfService.Models.BPI
{
    public class PersonAddressDetails
    {
        public string id { get; set; }
        public string partAddressId { get; set; }
        public string street { get; set; }
        public string number { get; set; }
        public string building { get; set; }
        public string apartment { get; set; }
        public string floor { get; set; }
        public string stair { get; set; }
        public string otherDetails { get; set; }
        public string phone { get; set; }
        public string fax { get; set; }
        public string email { get; set; }
        public string postalCode { get; set; }
        /// <summary>
        /// fullAddress is stored beside the separate parts and is not built from them in this type,
        /// so the two can diverge.
        /// </summary>
        public string fullAddress { get; set; }
        public string countryId { get; set; }
        public string countryName { get; set; }
        public string countyId { get; set; }
        public string countyName { get; set; }
        public string localityId { get; set; }
        public string localityName { get; set; }
        public string typeId { get; set; }
        public string typeName { get; set; }
        public string typeMnemonic { get; set; }
        public string partIdentificationCode { get; set; }
        public string sirutaCode { get; set; }
  }
}
