/*
 * Decodes a tag-length-value byte buffer into a PosTagListValues object, filling one property per
 * recognised tag and skipping the rest. Null input gives an empty object. A truncated buffer ends
 * decoding at the first record that does not fit, keeping what was decoded before.
 */
using MelviTec.Domain.Entities;

namespace MelviTec.Infrastructure.Helpers;

public static class PaymentHelpers
{
    /// <summary>
    /// Each record is a 4-byte big-endian tag, a 4-byte length field, then the value bytes.
    /// </summary>
    public static PosTagListValues TlvObjectDecode(byte[]? data)
    {
        var returnTags = new PosTagListValues();
        var index = 0;

        if (data != null)
        {
            while (index < data.Length)
            {
                // Stops when fewer than 8 bytes remain, too few for a tag and a length.
                if (data.Length - index < sizeof(int) * 2)
                    break;

                // The bytes are reversed so that BitConverter on a little-endian machine reads the
                // tag big-endian: 00 00 A0 09 gives 40969.
                var tagBytes = new byte[] { data[index + 3], data[index + 2], data[index + 1], data[index] };
                var tag = BitConverter.ToInt32(tagBytes, 0);

                var lengthOffset = index + 4;
                // Only the last byte of the 4-byte length field is read, so value lengths run from
                // 0 to 255.
                var valueLength = data[lengthOffset + 3];
                var valueOffset = lengthOffset + 4;

                // A value running past the end of the buffer stops decoding instead of throwing.
                if (data.Length - valueOffset < valueLength)
                    break;

                switch (tag)
                {
                    case 40969:
                        // Text tags are read as ASCII over exactly valueLength bytes.
                        returnTags.RRN = System.Text.Encoding.ASCII.GetString(data, valueOffset, valueLength);
                        break;

                    case 45070:
                        returnTags.ReceiptNumber = System.Text.Encoding.ASCII.GetString(data, valueOffset, valueLength);
                        break;

                    case 45071:
                        returnTags.AuthID = System.Text.Encoding.ASCII.GetString(data, valueOffset, valueLength);
                        break;

                    case 45072:
                        // The date is three packed BCD bytes, read as DDMMYY. The guard checks the
                        // bytes left in the buffer, not valueLength. Example: 0x25 0x12 0x23 gives
                        // 25, 12 and 23, so the result is 251223.
                        if (data.Length - valueOffset >= 3)
                        {
                            var day = (data[valueOffset] / 16 * 10) + (data[valueOffset] % 16);
                            var month = (data[valueOffset + 1] / 16 * 10) + (data[valueOffset + 1] % 16);
                            var year = (data[valueOffset + 2] / 16 * 10) + (data[valueOffset + 2] % 16);
                            returnTags.TransactionDate = string.Format("{0:D2}{1:D2}{2:D2}", day, month, year);
                        }
                        break;

                    case 45073:
                        if (data.Length - valueOffset >= 3)
                        {
                            // The same BCD decoding yields HHMMSS; for example, 0x09 0x05 0x30
                            // gives 090530.
                            var hour = (data[valueOffset] / 16 * 10) + (data[valueOffset] % 16);
                            var minute = (data[valueOffset + 1] / 16 * 10) + (data[valueOffset + 1] % 16);
                            var second = (data[valueOffset + 2] / 16 * 10) + (data[valueOffset + 2] % 16);
                            returnTags.TransactionTime = string.Format("{0:D2}{1:D2}{2:D2}", hour, minute, second);
                        }
                        break;

                    case 45082:
                        returnTags.MerchantID = System.Text.Encoding.ASCII.GetString(data, valueOffset, valueLength);
                        break;

                    case 45083:
                        returnTags.TransactionID = System.Text.Encoding.ASCII.GetString(data, valueOffset, valueLength);
                        break;

                    case 45086:
                        returnTags.ApplicationID = System.Text.Encoding.ASCII.GetString(data, valueOffset, valueLength);
                        break;

                    case 45094:
                        returnTags.STAN = System.Text.Encoding.ASCII.GetString(data, valueOffset, valueLength);
                        break;

                    case 45106:
                        if (data.Length - valueOffset >= sizeof(int))
                        {
                            // Reads a 4-byte big-endian integer; only the value 1 sets
                            // IsContactless to true, and any other value sets it to false.
                            returnTags.IsContactless = BitConverter.ToInt32(data.Skip(valueOffset).Take(4).Reverse().ToArray(), 0) == 1;
                        }
                        break;

                    case 45107:
                        returnTags.DestinationIp = System.Text.Encoding.ASCII.GetString(data, valueOffset, valueLength);
                        break;

                    case 45108:
                        returnTags.DestinationPort = System.Text.Encoding.ASCII.GetString(data, valueOffset, valueLength);
                        break;
                }

                // Advances by the 8 header bytes plus the value length, so a 6-byte value moves
                // the index 14. Unknown tags are skipped the same way.
                index += valueLength + (sizeof(int) * 2);
            }
        }

        return returnTags;
    }
}
