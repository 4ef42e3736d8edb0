namespace SelfService.Models.BPI
{
  /// <summary>
  /// The person a BPI request is made for, with the ids BPI gave its e-mail and address.
  /// </summary>
  public class BPIPerson
  {
    public string Email { get; set; }
    public string EmailId { get; set; }
    public string AddressId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string CNP { get; set; }
    public string ReferencePartId { get; set; }
  }
}
