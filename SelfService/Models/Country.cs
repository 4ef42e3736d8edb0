/*
 * Plain record for a country entry with validity dates, an activation flag, names, and current and
 * old codes.
 */
using System;


namespace SelfService.Models
{
    public class Country
    {
        public string id { get; set; }
        /// <summary>
        /// Both dates are nullable DateTimeOffset values, so either may be absent.
        /// </summary>
        public DateTimeOffset? startDate { get; set; }
        public DateTimeOffset? stopDate { get; set; }
        public bool activated { get; set; }
        public string name { get; set; }
        public string mnemonic { get; set; }
        public string code { get; set; }
        public string oldCode { get; set; }
        public bool isHistorical { get; set; }
    }
}
