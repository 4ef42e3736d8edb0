/*
 * Holds one payment terminal response as flat fields, with the tag-list values in TlvObject;
 * PosTlvTags gives a tag for each of those values under the same name.
 */
namespace HardwareAccess.Domain
{
    public class PosMessage
    {
        public string VoucherNumber { get; set; }
        public bool Result { get; set; }
        public string Operation { get; set; }
        /// <summary>
        /// Nullable so that a value missing from the response stays null rather than reading as
        /// zero.
        /// </summary>
        public long? CRN { get; set; }
        public long? Amount { get; set; }
        public int? Currency { get; set; }
        public string ResponseCode { get; set; }
        public int? Code { get; set; }
        public string Value { get; set; }
        public string Message { get; set; }
        public string Receipt { get; set; }

        public string CurrencyISO { get; set; }

        public PosTagListValues TlvObject { get; set; }
    }

    public class PosTagListValues
    {
        #region PosTlvTags Extracts
        public string RRN { get; set; }
		public string ReceiptNumber { get; set; }
		public string AuthID { get; set; }
		public string TransactionDate { get; set; }
		public string TransactionTime { get; set; }
		public string MerchantID { get; set; }
		public string TransactionID { get; set; }
		public string ApplicationID { get; set; }
		public string STAN { get; set; }
		/// <summary>
		/// Nullable so that a missing tag stays unset instead of reading as false.
		/// </summary>
		public bool? IsContactless { get; set; }
		public string DestinationIp { get; set; }
		public string DestinationPort { get; set; }

        #endregion
    }
}
