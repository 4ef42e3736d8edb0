/*
 * Shapes the JSON body for a new company: its name, identification and registration numbers, and
 * nested rank, juridic form and headquarters address objects. Every property carries a Newtonsoft
 * JsonProperty name, so the JSON keys stay camelCase while the C# names are PascalCase.
 */
using Newtonsoft.Json;

namespace SelfService.Models.BPI
{

  public class BPIInsertCompany
  {
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("identificationCode")]
    public string IdentificationCode { get; set; }

    /// <summary>
    /// The JSON key comes from the attribute, so this C# property can be renamed without changing
    /// the serialized field name.
    /// </summary>
    [JsonProperty("registrationNumber")]
    public string RegistationNumber { get; set; }

    /// <summary>
    /// The rank is sent by id only.
    /// </summary>
    [JsonProperty("companyRank")]
    public CompanyRank CompanyRank { get; set; }

    [JsonProperty("juridicForm")]
    public JuridicForm JuridicForm { get; set; }

    [JsonProperty("headquarterAddress")]
    public HeadquarterAddress HeadquarterAddress { get; set; }
  }

  public class CompanyRank
  {
    [JsonProperty("id")]
    public string Id { get; set; }
  }

  public class JuridicForm
  {
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }
  }

  public class HeadquarterAddress
  {
    [JsonProperty("street")]
    public string Street { get; set; }

    [JsonProperty("number")]
    public string Number { get; set; }

    [JsonProperty("postalCode")]
    public string PostalCode { get; set; }

    /// <summary>
    /// The address carries both the county id and the county name, but the locality only by id.
    /// </summary>
    [JsonProperty("countyId")]
    public string CountyId { get; set; }
    [JsonProperty("countyName")]
    public string CountyName { get; set; }

    [JsonProperty("localityId")]
    public string LocalityId { get; set; }
  }
}
