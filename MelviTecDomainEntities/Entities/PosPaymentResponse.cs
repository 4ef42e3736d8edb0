/*
 * Holds the outcome of a payment terminal operation, as returned by PayWithPos and ReadPayment, in
 * plain settable properties, with Result as the overall success flag. Nullable value types let
 * numbers, the transaction date and the contactless flag stay unset when a response does not carry
 * them.
 */
using System;

namespace MelviTec.Domain.Entities
{
    public class PosPaymentResponse
    {
        /// <summary>
        /// Sets nothing, so every property starts null except Result, which starts false.
        /// </summary>
        public PosPaymentResponse()
        {

        }

        public bool Result { get; set; }
        public string Operation { get; set; }
        public long? CRN { get; set; }
        public decimal? Amount { get; set; }
        public int? Currency { get; set; }
        public string ResponseCode { get; set; }
        public int? Code { get; set; }
        public string Value { get; set; }
        public string Message { get; set; }
        public string Receipt { get; set; }
        public string RRN { get; set; }
        public string ReceiptNumber { get; set; }
        public DateTime? TransactionDate { get; set; }
        public string AuthID { get; set; }
        public string TransactionTime { get; set; }
        public string MerchantID { get; set; }
        public string TransactionID { get; set; }
        public string ApplicationID { get; set; }
        public string STAN { get; set; }
        public string CurrencyISO { get; set; }
        public bool? IsContactless { get; set; }
        public string DestinationIp { get; set; }
        public string DestinationPort { get; set; }
    }
}
