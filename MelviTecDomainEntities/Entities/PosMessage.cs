/*
 * Plain data holder for one POS payment result; PosPaymentWrapper.Pay fills the result flag,
 * operation, CRN, amount, currency, response code, message, receipt and decoded TLV object, and
 * leaves VoucherNumber, Code, Value, CurrencyISO and Date at their defaults.
 */
using System;

namespace MelviTec.Domain.Entities
{
    public class PosMessage
    {
        public string VoucherNumber { get; set; }
        public bool Result { get; set; }
        public string Operation { get; set; }
        public long? CRN { get; set; }
        public long? Amount { get; set; }
        public int? Currency { get; set; }
        public string ResponseCode { get; set; }
        public int Code { get; set; }
        public string Value { get; set; }
        public string Message { get; set; }
        public string Receipt { get; set; }
        public string CurrencyISO { get; set; }
        public PosTagListValues TlvObject { get; set; }
        public DateTime Date { get; set; }
    }
}
