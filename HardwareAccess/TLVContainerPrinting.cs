/*
 * Writes selected tags of a TLV container to the debug log twice. The first pass gives hex dumps
 * with a printable-character column; then, after a dashed separator, the second gives UTF-8 text
 * for a partly different set of tags. A tag whose data comes back null is logged as an empty line.
 */
using Microsoft.Extensions.Logging;
using soldetec;
using System.Linq;
using System.Text;

namespace HardwareAccess
{
    class TLVContainerPrinting
    {
        /// <summary>
        /// The hex pass covers 13 tags and the text pass 10. TAG_CARD_HOLDER_NAME and TAG_EMAIL
        /// appear only as text, while TAG_CORE_PROP, both VAS tags, TAG_ERROR_CODE and
        /// TAG_SECONDARY_RESULT appear only in hex.
        /// </summary>
        public static void printContainer(ILogger logger, TLVContainerCs container)
        {
            logger.LogDebug(tagDataToHexStr(container, TLVCs.TAG_INFO_REQ));
            logger.LogDebug(tagDataToHexStr(container, TLVCs.TAG_REQUEST_ID));
            logger.LogDebug(tagDataToHexStr(container, TLVCs.TAG_MERCHANT_REF));
            logger.LogDebug(tagDataToHexStr(container, TLVCs.TAG_INVOICE_NUMBER));
            logger.LogDebug(tagDataToHexStr(container, TLVCs.TAG_FISCAL_NUMBER));
            logger.LogDebug(tagDataToHexStr(container, TLVCs.TAG_TRX_ID));
            logger.LogDebug(tagDataToHexStr(container, TLVCs.TAG_FUNCTION0));
            logger.LogDebug(tagDataToHexStr(container, TLVCs.TAG_TIMEOUT));
            logger.LogDebug(tagDataToHexStr(container, TLVCs.TAG_CORE_PROP));
            logger.LogDebug(tagDataToHexStr(container, TLVCs.TAG_VAS_DATA));
            logger.LogDebug(tagDataToHexStr(container, TLVCs.TAG_ADDITIONAL_VAS_DATA));
            logger.LogDebug(tagDataToHexStr(container, TLVCs.TAG_ERROR_CODE));
            logger.LogDebug(tagDataToHexStr(container, TLVCs.TAG_SECONDARY_RESULT));


            logger.LogDebug("-----------");

            logger.LogDebug(tagDataToUtf8Str(container, TLVCs.TAG_INFO_REQ));
            logger.LogDebug(tagDataToUtf8Str(container, TLVCs.TAG_REQUEST_ID));
            logger.LogDebug(tagDataToUtf8Str(container, TLVCs.TAG_MERCHANT_REF));
            logger.LogDebug(tagDataToUtf8Str(container, TLVCs.TAG_INVOICE_NUMBER));
            logger.LogDebug(tagDataToUtf8Str(container, TLVCs.TAG_FISCAL_NUMBER));
            logger.LogDebug(tagDataToUtf8Str(container, TLVCs.TAG_TRX_ID));
            logger.LogDebug(tagDataToUtf8Str(container, TLVCs.TAG_FUNCTION0));
            logger.LogDebug(tagDataToUtf8Str(container, TLVCs.TAG_TIMEOUT));
            logger.LogDebug(tagDataToUtf8Str(container, TLVCs.TAG_CARD_HOLDER_NAME));
            logger.LogDebug(tagDataToUtf8Str(container, TLVCs.TAG_EMAIL));
        }

        /// <summary>
        /// Writes tag and length in hex, then each byte as 0x plus two hex digits, then after a bar
        /// each byte as its character if it lies between space and tilde, else a dot. For tag
        /// 0x0012 holding 0x41 0x0A the result is "Tag:0012 Len:2 Data:0x41 0x0a  | A.". The length
        /// is hex too, so 16 bytes show as Len:10.
        /// </summary>
        private static string tagDataToHexStr(TLVContainerCs container, ushort tag)
        {
            byte[] tagData = container.get(tag);
            if (tagData != null)
            {
                // Capacity is only an estimate of five characters per byte plus a fixed margin;
                // the builder grows if it runs out.
                StringBuilder strBuilder = new StringBuilder(100 + tagData.Length * 5);
                strBuilder.AppendFormat("Tag:{0:x4} ", tag);
                strBuilder.AppendFormat("Len:{0:x1} ", tagData.Length);
                strBuilder.Append("Data:");
                foreach (byte b in tagData)
                    strBuilder.AppendFormat("0x{0:x2} ", b);
                strBuilder.Append(" | ");
                foreach (byte b in tagData)
                {
                    if (b >= (byte)' ' && b <= (byte)'~')
                        strBuilder.Append((char)b);
                    else
                        strBuilder.Append(".");
                }

                return strBuilder.ToString();
            }
            else
                return "";
        }

        private static string tagDataToUtf8Str(TLVContainerCs container, ushort tag)
        {
            byte[] tagData = container.get(tag);
            if (tagData != null)
            {
                // Invalid UTF-8 sequences decode to replacement characters rather than throwing,
                // and Len still counts bytes, not characters.
                string str = System.Text.Encoding.UTF8.GetString(tagData);
                StringBuilder strBuilder = new StringBuilder(100 + str.Length);
                strBuilder.AppendFormat("Tag:{0:x4} ", tag);
                strBuilder.AppendFormat("Len:{0:x1} ", tagData.Length);
                strBuilder.Append("Data:");
                strBuilder.Append(str);
                // The trailing line break makes each text entry end with a newline, unlike the hex
                // entries.
                strBuilder.AppendLine();
                return strBuilder.ToString();
            }
            else
                return "";
        }
    }
}
