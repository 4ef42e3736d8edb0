/*
 * Describes one requester type by code, id and name.
 */
namespace SelfService.Models
{
  public class RequesterType
  {
    public string code { get; set; }
    public string id { get; set; }
    public string name { get; set; }
  }

}
