/*
 * Models a language list result: metadata plus Language rows, each of which nests the Country it
 * belongs to. The dates here are strings, whereas CountryDetails holds DateTime values.
 */
using System.Collections.Generic;

namespace SelfService.Models.BPI
{
	public class Languages
	{
    public Metadata metadata { get; set; }
    public List<Language> data { get; set; }
	}

  public class Language
  {
    public string id { get; set; }
    public string name { get; set; }
    public string mnemonic { get; set; }
    public Country country { get; set; }
    public string startDate { get; set; }
    public string stopDate { get; set; }
  }

  public class Country
  {
    public string id { get; set; }
    public string startDate { get; set; }
    public string stopDate { get; set; }
    public bool activated { get; set; }
    public string name { get; set; }
    public string mnemonic { get; set; }
    public string code { get; set; }
    public string oldCode { get; set; }
    /// <summary>
    /// isHistorical is a plain bool here, so a missing value reads as false rather than null.
    /// </summary>
    public bool isHistorical { get; set; }
  }
}
