/*
 * Decodes the nested sale-response bytes from a POS terminal into a PosTagListValues object. The
 * bytes are read as a run of records, each a four-byte tag, a four-byte length field and that many
 * value bytes. Values of known tags go to matching properties, and other tags are skipped. Most
 * values are read as ASCII text, the date and time as packed two-digit bytes, and the contactless
 * flag as a four-byte integer.
 */
using MelviTec.Domain.Entities;
using System;
using System.Linq;
using System.Text;

namespace MelviTec.Services.Framework48.Helpers
{
    public static class PaymentHelpers
    {
        private const int RetrievalReferenceNumberTag = 40969;
        private const int ReceiptNumberTag = 45070;
        private const int AuthorisationIdentRespTag = 45071;
        private const int TransactionDateTag = 45072;
        private const int TransactionTimeTag = 45073;
        private const int MerchantIdTag = 45082;
        private const int TransactionIdTag = 45083;
        private const int ApplicationIdTag = 45086;
        private const int TraceAuditNumberTag = 45094;
        private const int InContactlessTag = 45106;
        private const int DestinationIpTag = 45107;
        private const int DestinationPortTag = 45108;

        public static PosTagListValues TlvObjectDecode(byte[] data)
        {
            var tagValues = new PosTagListValues();

            var counter = 0;
            // Decode each tag-length-value (TLV) combo.
            // E.g:  Tag = 0x001f               : int
            //       Length = 0x01              : int
            //       Value = 0x37 (i.e. 7)      : byte
            if (data != null)
            {
                // Null or empty data skips the loop, and every property keeps its default; a
                // record that runs past the end of data makes the indexing or GetString throw.
                while (counter < data.Length)
                {
                    // The tag is stored most significant byte first, so the bytes are reversed for
                    // BitConverter on a little-endian machine; bytes 00 00 01 02 give tag 258.
                    var tagBytes = new byte[] { data[counter + 3], data[counter + 2], data[counter + 1], data[counter] }; //reverse array

                    var tag = BitConverter.ToInt32(tagBytes, 0);
                    counter += 4;
                    // Only the last of the four length bytes is read, so a value is taken as 0 to
                    // 255 bytes long; length bytes 00 00 00 05 give 5.
                    var length = (int)data[counter + 3];
                    counter += 4;

                    switch (tag)
                    {
                        case RetrievalReferenceNumberTag:
                            tagValues.RRN = Encoding.ASCII.GetString(data, counter, length);
                            break;
                        case ReceiptNumberTag:
                            tagValues.ReceiptNumber = Encoding.ASCII.GetString(data, counter, length);
                            break;
                        case AuthorisationIdentRespTag:
                            tagValues.AuthID = Encoding.ASCII.GetString(data, counter, length);
                            break;
                        case TransactionDateTag:
                            // Each byte holds two decimal digits, one per four-bit half: 0x37
                            // gives 3 * 10 + 7 = 37. The three results are joined day, month, year
                            // as six digits.
                            int day = (data[counter] / 16) * 10 + data[counter] % 16;
                            int month = (data[counter + 1] / 16) * 10 + data[counter + 1] % 16;
                            int year = (data[counter + 2] / 16) * 10 + data[counter + 2] % 16;
                            tagValues.TransactionDate = string.Format("{0:D2}{1:D2}{2:D2}", day, month, year);
                            break;
                        case TransactionTimeTag:
                            var hour = (data[counter] / 16) * 10 + data[counter] % 16;
                            var minute = (data[counter + 1] / 16) * 10 + data[counter + 1] % 16;
                            var second = (data[counter + 2] / 16) * 10 + data[counter + 2] % 16;
                            tagValues.TransactionTime = string.Format("{0:D2}{1:D2}{2:D2}", hour, minute, second);
                            break;
                        case MerchantIdTag:
                            tagValues.MerchantID = Encoding.ASCII.GetString(data, counter, length);
                            break;
                        case TransactionIdTag:
                            tagValues.TransactionID = Encoding.ASCII.GetString(data, counter, length);
                            break;
                        case ApplicationIdTag:
                            tagValues.ApplicationID = Encoding.ASCII.GetString(data, counter, length);
                            break;
                        case TraceAuditNumberTag:
                            tagValues.STAN = Encoding.ASCII.GetString(data, counter, length);
                            break;
                        case InContactlessTag:
                            // Reads four value bytes whatever the length says, reversed like the
                            // tag, and is true only when they form the integer 1.
                            tagValues.IsContactless = 1 == BitConverter.ToInt32(data.Skip(counter).Take(4).Reverse().ToArray(), 0);
                            break;
                        case DestinationIpTag:
                            tagValues.DestinationIp = Encoding.ASCII.GetString(data, counter, length);
                            break;
                        case DestinationPortTag:
                            tagValues.DestinationPort = Encoding.ASCII.GetString(data, counter, length);
                            break;
                    }

                    // Skips the value for every tag, known or not; a record with length 5 moves
                    // counter by 4 + 4 + 5 = 13 in all.
                    counter += length;
                }
            }

            return tagValues;
        }
    }
}
