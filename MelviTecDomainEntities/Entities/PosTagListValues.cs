/*
 * Holds the identifiers, date, time and destination address of one transaction record as nullable
 * properties, so each value not supplied stays null.
 */
namespace MelviTec.Domain.Entities
{
    public class PosTagListValues
    {
        public string? RRN { get; set; }
        public string? ReceiptNumber { get; set; }
        public string? AuthID { get; set; }
        public string? TransactionDate { get; set; }
        public string? TransactionTime { get; set; }
        public string? MerchantID { get; set; }
        public string? TransactionID { get; set; }
        public string? ApplicationID { get; set; }
        public string? STAN { get; set; }
        /// <summary>
        /// This is the only non-text value, and null here means unset, which is different from
        /// false.
        /// </summary>
        public bool? IsContactless { get; set; }
        public string? DestinationIp { get; set; }
        public string? DestinationPort { get; set; }
    }
}
