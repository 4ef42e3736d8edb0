/*
 * Models a country list result: metadata plus CountryDetails rows. stopDate and isHistorical are
 * nullable, so a missing value reads as null instead of DateTime.MinValue or false.
 */
using System;
using System.Collections.Generic;

namespace SelfService.Models.BPI
{
  public class CountryDetails
  {
    public string id { get; set; }
    public DateTime startDate { get; set; }
    public DateTime? stopDate { get; set; }
    public bool activated { get; set; }
    public string name { get; set; }
    public string mnemonic { get; set; }
    public string code { get; set; }
    public string oldCode { get; set; }
    public bool? isHistorical { get; set; }
  }

  public class Countries
  {
    public Metadata metadata { get; set; }
    public List<CountryDetails> data { get; set; }
  }
}
