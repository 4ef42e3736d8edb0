/*
 * Plain record for a county entry with validity dates, an activation flag, names, codes, a room
 * and a court.
 */
using System;


namespace SelfService.Models
{
    public class County
    {
        public string id { get; set; }
        /// <summary>
        /// Unlike Country, both dates here are non-nullable and hold DateTimeOffset.MinValue when
        /// never set.
        /// </summary>
        public DateTimeOffset startDate { get; set; }
        public DateTimeOffset endDate { get; set; }
        public bool activated { get; set; }
        public string name { get; set; }
        public string mnemonic { get; set; }
        public string prefix { get; set; }
        public string code { get; set; }
        public string room { get; set; }
        public string court { get; set; }
        /// <summary>
        /// oldCode is an int here, while Country.oldCode is a string.
        /// </summary>
        public int oldCode { get; set; }

    }
}
