/*
 * Describes one communication channel by its code, name, registry code, ordering position and an
 * int exOfficio flag.
 */
using System;

namespace SelfService.Models
{
  public class CommunicationChannel
  {
    public string id           { get; set; }
    public DateTime startDate  { get; set; }
    public string code         { get; set; }
    public string name         { get; set; }
    public string registryCode { get; set; }
    public int ordering        { get; set; }
    public int exOfficio       { get; set; }
  }
}
