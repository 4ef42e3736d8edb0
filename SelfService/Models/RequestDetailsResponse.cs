/*
 * Wraps a Request with two flags, markCurrentTaskAsNotCompleted and delete.
 */
namespace SelfService.Models
{
  public class RequestDetailsResponse
  {
    public Request request { get; set; }
    public bool markCurrentTaskAsNotCompleted { get; set; }
    public bool delete { get; set; }
  }
}
