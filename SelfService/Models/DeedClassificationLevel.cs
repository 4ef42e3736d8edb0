/*
 * Describes one classification level; its oldCode is an int, unlike the string old codes in the
 * other models.
 */
using System;

namespace SelfService.Models
{
  public class DeedClassificationLevel
  {
    public string id           { get; set; }
    public DateTime startDate  { get; set; }
    public string code         { get; set; }
    public string description  { get; set; }
    public int oldCode         { get; set; }
  }
}
