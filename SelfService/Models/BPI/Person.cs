/*
 * Holds one person's record, every member a string: ids, names, identification code, person type,
 * gender, citizenship, country, county, locality and birth date. The JsonPropertyName attributes
 * come from System.Text.Json, so they set the JSON keys only when that serializer is used;
 * Newtonsoft does not read them.
 */
namespace SelfService.Models.BPI
{
  public class Person
  {
    /// <summary>
    /// ReferencePartId has the same name as the referencePartId in Applicant and CompanyDetails,
    /// and it is kept separate from Id.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("id")]
    public string Id { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("referencePartId")]
    public string ReferencePartId { get; set; }

    /// <summary>
    /// FullName is stored next to FirstName and LastName, and nothing here builds it from them, so
    /// the values can disagree if each is set separately.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("fullName")]
    public string FullName { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("fatherFirstNameLetter")]
    public string FatherFirstNameLetter { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("formerName")]
    public string FormerName { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("identificationCode")]
    public string IdentificationCode { get; set; }

    /// <summary>
    /// Each coded value comes as a name and id pair; the pairs cover person type, gender and sex,
    /// citizenship, country, county and locality.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("personTypeName")]
    public string PersonTypeName { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("personTypeId")]
    public string PersonTypeId { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("firstName")]
    public string FirstName { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("lastName")]
    public string LastName { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("genderName")]
    public string GenderName { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("sexId")]
    public string SexId { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("citizenshipName")]
    public string CitizenshipName { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("citizenshipId")]
    public string CitizenshipId { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("countryName")]
    public string CountryName { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("countryId")]
    public string CountryId { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("countyName")]
    public string CountyName { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("countyId")]
    public string CountyId { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("localityName")]
    public string LocalityName { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("localityId")]
    public string LocalityId { get; set; }

    /// <summary>
    /// BirthDate is a string, so no date parsing or format check happens when the record is read.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("birthDate")]
    public string BirthDate { get; set; }
  }
}
