/*
 * Describes one applicant type by its activation and payable flags, name and mnemonic, and nests
 * the application person type it belongs to.
 */
using System;

namespace SelfService.Models.BPI
{
  public class ApplicantType
  {
    public string id { get; set; }
    public DateTime startDate { get; set; }
    public bool activated { get; set; }
    public string name { get; set; }
    public string mnemonic { get; set; }  // PF / PJ, 
    public bool payable { get; set; }
    public ApplicationPersonType applicationPersonType { get; set; }
  }
}
