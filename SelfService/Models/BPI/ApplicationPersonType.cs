/*
 * Describes a person type by identifier, start date, activation flag, name and mnemonic;
 * ApplicantType nests it.
 */
using System;

namespace SelfService.Models.BPI
{
  public class ApplicationPersonType
  {
    public string id { get; set; }
    public DateTime startDate { get; set; }
    public bool activated { get; set; }
    public string name { get; set; }        // BENEFICIAR
    public string mnemonic { get; set; }  // 5
  }
}
