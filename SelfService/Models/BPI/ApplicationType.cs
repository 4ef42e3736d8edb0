/*
 * Describes one application type by identifier, start date, activation flag, name and mnemonic.
 */
using System;

namespace SelfService.Models.BPI
{
  public class ApplicationType
  {
    public string id { get; set; }
    public DateTime startDate { get; set; }
    public bool activated { get; set; }
    public string name { get; set; }
    public string mnemonic { get; set; }
  }
}
