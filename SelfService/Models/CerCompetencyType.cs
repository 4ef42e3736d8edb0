/*
 * Describes one competency type by identifier, start date, code, description and old code.
 */
using System;

namespace SelfService.Models
{
  public class CerCompetencyType
  {
    public string id           { get; set; }
    public DateTime startDate  { get; set; }
    public string code         { get; set; }
    public string description  { get; set; }
    public string oldCode      { get; set; }
  }
}
