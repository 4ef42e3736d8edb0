/*
 * Holds one applicant's identifiers, name, identification code, county name and person type as
 * plain strings; none of the members carries a JSON attribute.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace SelfService.Models.BPI
{
  public class Applicant
  {
    public string referencePartId { get; set; }
    public string partId { get; set; }
    public string name { get; set; }
    public string identificationCode { get; set; }
    public string countyName { get; set; }
    public string personType { get; set; }
  }
}
