/*
 * Option block that IXRIDEXRequestObject attaches to some requests; constructors set only a few
 * fields, so the rest keep defaults: false, 0, null, or DateTime.MinValue for startDate.
 */
using System;
namespace SelfService.Models
{
    public class IXRIDEXOptionsCcfil
    {

        public string reason { get; set; }
        public bool personalCaracter { get; set; }
        public bool scutit { get; set; }
        public bool isHistory { get; set; }
        public bool isAnalytical { get; set; }
        public bool allData { get; set; }
        public DateTime startDate { get; set; }
        public bool incaActiv { get; set; }
        public string fileNumber { get; set; }
        /// <summary>
        /// daySituation and historicReport are 0/1 ints; only the RBRProvidingInfo constructor sets
        /// them.
        /// </summary>
        public int daySituation { get; set; }
        public int historicReport { get; set; }

    }
}
