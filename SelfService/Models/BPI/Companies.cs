/*
 * Models a company list result: a metadata object plus CompanyDetails rows. Each row holds a
 * company's identifiers, legal form, registration data, county and locality, street address and
 * contact numbers. Newtonsoft JsonProperty attributes give most members their camelCase JSON keys.
 */
using Newtonsoft.Json;
using System.Text.Json.Serialization;
using System.Collections.Generic;

namespace SelfService.Models.BPI
{
  public class Companies
  {
    [JsonProperty("metadata")]
    public Metadata Metadata { get; set; }

    [JsonProperty("data")]
    public List<CompanyDetails> Data { get; set; }
  }

  public class CompanyDetails
  {
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("referencePartId")]
    public string ReferencePartId { get; set; }

    [JsonProperty("partId")]
    public string PartId { get; set; }

    [JsonProperty("rcCompanyId")]
    public string RcCompanyId { get; set; }

    [JsonProperty("legalFormId")]
    public string LegalFormId { get; set; }

    [JsonProperty("legalFormName")]
    public string LegalFormName { get; set; }

    /// <summary>
    /// Cui and IdentificationCode are ints, so they hold only whole numbers up to 2147483647; a
    /// non-numeric value cannot be read into them.
    /// </summary>
    [JsonProperty("cui")]
    public int Cui { get; set; }

    [JsonProperty("identificationCode")]
    public int IdentificationCode { get; set; }

    [JsonProperty("registryOfficeTypeName")]
    public string RegistryOfficeTypeName { get; set; }

    /// <summary>
    /// RegistrationNumber is a string, unlike Year and the numeric codes, so its text is kept
    /// exactly as received.
    /// </summary>
    [JsonProperty("registrationNumber")]
    public string RegistrationNumber { get; set; }

    [JsonProperty("year")]
    public int Year { get; set; }

    [JsonProperty("countyId")]
    public string CountyId { get; set; }

    [JsonProperty("countyName")]
    public string CountyName { get; set; }

    /// <summary>
    /// Location is given as both ids and names for the county and the locality, plus a numeric
    /// SirutaCode.
    /// </summary>
    [JsonProperty("localityId")]
    public string LocalityId { get; set; }

    [JsonProperty("locality")]
    public string Locality { get; set; }

    [JsonProperty("sirutaCode")]
    public int SirutaCode { get; set; }

    [JsonProperty("street")]
    public string Street { get; set; }

    [JsonProperty("number")]
    public string Number { get; set; }

    [JsonProperty("floor")]
    public string Floor { get; set; }

    /// <summary>
    /// Two phone slots and two fax slots sit side by side, and each of them may be null.
    /// </summary>
    [JsonProperty("telephone")]
    public string Telephone { get; set; }

    [JsonProperty("fax")]
    public string Fax { get; set; }

    [JsonProperty("telephone2")]
    public string Telephone2 { get; set; }

    [JsonProperty("fax2")]
    public string Fax2 { get; set; }

    [JsonProperty("postalCode")]
    public string PostalCode { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("recomCompanyId")]
    public string RecomCompanyId { get; set; }

        [JsonPropertyName("fullAddress")]
    public string FullAddress { get; set; }
  }
}
