namespace SelfService.Models.BPI
{
  /// <summary>
  /// Paging metadata of a BPI list envelope; no member is read.
  /// </summary>
  public class Metadata
  {
  }
}
