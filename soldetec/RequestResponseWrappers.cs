/*
 * Managed views over native request and response objects. Each class reads the native pointer held
 * by BaseRequestCs or BaseResponseCs, casts it to its concrete native type and calls the matching
 * Rallelin accessor. A null pointer yields 0 for numbers and null for strings, so a missing object
 * looks the same as a zero amount or code. String fields pass through Rallelin.StdString.c_strCs
 * and are copied into managed strings, so the results do not depend on how long the native object
 * lives. SaleRequestCs is the one class here that creates its own native object.
 */
namespace soldetec
{
    public class GetRecordResponseCs : BaseResponseCs
    {
        public unsafe long getAmount()
        {
            // The cast below is unchecked, so the base pointer must have been created as a
            // GetRecordResponse.
            BaseResponse* ptr = response;
            if (ptr != null)
            {
                return Rallelin.GetRecordResponse.getAmountCs((GetRecordResponse*)ptr);
            }
            return 0L;
        }

        public unsafe string getReceipt()
        {
            BaseResponse* ptr = response;
            if (ptr != null)
            {
                // getReceiptCs yields a native string object and c_strCs takes its character
                // pointer. That pointer is checked for null before copying.
                sbyte* receipt = Rallelin.StdString.c_strCs(Rallelin.GetRecordResponse.getReceiptCs((GetRecordResponse*)ptr));
                if (receipt != null)
                {
                    // new string(sbyte*) copies the bytes up to the terminating zero into a
                    // managed string.
                    return new string(receipt);
                }
            }
            return null;
        }
    }

    public class InfoRequestCs : BaseRequestCs
    {
        public unsafe uint getCode()
        {
            BaseRequest* ptr = request;
            if (ptr != null)
            {
                // This is the same unchecked downcast as in the response wrappers, so the request
                // must have been created as an InfoRequest.
                return Rallelin.InfoRequest.getCodeCs((InfoRequest*)ptr);
            }
            return 0u;
        }

        public unsafe string getValue()
        {
            BaseRequest* ptr = request;
            if (ptr != null)
            {
                // Reads the string in the same two steps as getReceipt. Returns null both when
                // there is no request and when the character pointer is null.
                sbyte* value = Rallelin.StdString.c_strCs(Rallelin.InfoRequest.getValueCs((InfoRequest*)ptr));
                if (value != null)
                {
                    return new string(value);
                }
            }
            return null;
        }
    }

    public class LogonResponseCs : BaseResponseCs
    {
        public unsafe string getReceipt()
        {
            BaseResponse* ptr = response;
            if (ptr != null)
            {
                sbyte* receipt = Rallelin.StdString.c_strCs(Rallelin.LogonResponse.getReceiptCs((LogonResponse*)ptr));
                if (receipt != null)
                {
                    return new string(receipt);
                }
            }
            return null;
        }
    }

    public class MenuNavigatorRequestCs : BaseRequestCs
    {
        public unsafe uint getCode()
        {
            BaseRequest* ptr = request;
            if (ptr != null)
            {
                // Returns 0u when there is no native request, which cannot be told apart from a
                // real code of 0.
                return Rallelin.MenuNavigatorRequest.getCodeCs((MenuNavigatorRequest*)ptr);
            }
            return 0u;
        }
    }

    /// <summary>
    /// Like WrapperUtils and MessageRspDecoderCs, this class has no fields and only an empty
    /// constructor.
    /// </summary>
    public class MessageReqDecoderCs
    {
        public MessageReqDecoderCs()
        {
        }
    }

    public class WrapperUtils
    {
        public WrapperUtils()
        {
        }
    }

    public class SaleRequestCs : BaseRequestCs
    {
        /// <summary>
        /// Allocates a native SaleRequest through newCs from amount, crn and currency. Stores it,
        /// upcast to BaseRequest*, in the inherited request field that the getters below read.
        /// </summary>
        public unsafe SaleRequestCs(long amount, long crn, uint currency)
        {
            request = (BaseRequest*)Rallelin.SaleRequest.newCs(amount, crn, currency);
        }

        public unsafe long getAmount()
        {
            BaseRequest* ptr = request;
            if (ptr != null)
            {
                return Rallelin.SaleRequest.getAmountCs((SaleRequest*)ptr);
            }
            return 0L;
        }

        public unsafe uint getCurrency()
        {
            BaseRequest* ptr = request;
            if (ptr != null)
            {
                return Rallelin.SaleRequest.getCurrencyCs((SaleRequest*)ptr);
            }
            return 0u;
        }
    }

    public class SaleCashRequestCs : BaseRequestCs
    {
        public unsafe long getAmount()
        {
            BaseRequest* ptr = request;
            if (ptr != null)
            {
                return Rallelin.SaleCashRequest.getAmountCs((SaleCashRequest*)ptr);
            }
            return 0L;
        }

        public unsafe long getCashback()
        {
            BaseRequest* ptr = request;
            if (ptr != null)
            {
                // Amount and cashback are read as two separate native values, and no sum is formed
                // here.
                return Rallelin.SaleCashRequest.getCashbackCs((SaleCashRequest*)ptr);
            }
            return 0L;
        }

        public unsafe uint getCurrency()
        {
            BaseRequest* ptr = request;
            if (ptr != null)
            {
                return Rallelin.SaleCashRequest.getCurrencyCs((SaleCashRequest*)ptr);
            }
            return 0u;
        }
    }

    public class VoidRequestCs : BaseRequestCs
    {
        public unsafe long getAmount()
        {
            BaseRequest* ptr = request;
            if (ptr != null)
            {
                // Each getter repeats the null check, so a VoidRequestCs without a native object
                // reports amount 0, code 0 and value null.
                return Rallelin.VoidRequest.getAmountCs((VoidRequest*)ptr);
            }
            return 0L;
        }

        public unsafe uint getCode()
        {
            BaseRequest* ptr = request;
            if (ptr != null)
            {
                return Rallelin.VoidRequest.getCodeCs((VoidRequest*)ptr);
            }
            return 0u;
        }

        public unsafe string getValue()
        {
            BaseRequest* ptr = request;
            if (ptr != null)
            {
                sbyte* value = Rallelin.StdString.c_strCs(Rallelin.VoidRequest.getValueCs((VoidRequest*)ptr));
                if (value != null)
                {
                    return new string(value);
                }
            }
            return null;
        }
    }

    public class RefundRequestCs : BaseRequestCs
    {
        public unsafe long getAmount()
        {
            BaseRequest* ptr = request;
            if (ptr != null)
            {
                return Rallelin.RefundRequest.getAmountCs((RefundRequest*)ptr);
            }
            return 0L;
        }

        public unsafe uint getCurrency()
        {
            BaseRequest* ptr = request;
            if (ptr != null)
            {
                return Rallelin.RefundRequest.getCurrencyCs((RefundRequest*)ptr);
            }
            return 0u;
        }
    }

    public class PreauthRequestCs : BaseRequestCs
    {
        public unsafe long getAmount()
        {
            BaseRequest* ptr = request;
            if (ptr != null)
            {
                return Rallelin.PreauthRequest.getAmountCs((PreauthRequest*)ptr);
            }
            return 0L;
        }

        public unsafe uint getCurrency()
        {
            BaseRequest* ptr = request;
            if (ptr != null)
            {
                return Rallelin.PreauthRequest.getCurrencyCs((PreauthRequest*)ptr);
            }
            return 0u;
        }
    }

    public class PreauthVoidRequestCs : BaseRequestCs
    {
        public unsafe long getAmount()
        {
            BaseRequest* ptr = request;
            if (ptr != null)
            {
                // Has the same accessors as PreauthRequestCs but casts to PreauthVoidRequest, so
                // each wrapper must hold its own native type.
                return Rallelin.PreauthVoidRequest.getAmountCs((PreauthVoidRequest*)ptr);
            }
            return 0L;
        }

        public unsafe uint getCurrency()
        {
            BaseRequest* ptr = request;
            if (ptr != null)
            {
                return Rallelin.PreauthVoidRequest.getCurrencyCs((PreauthVoidRequest*)ptr);
            }
            return 0u;
        }
    }

    public class ReportRequestCs : BaseRequestCs
    {
        public unsafe uint getCode()
        {
            BaseRequest* ptr = request;
            if (ptr != null)
            {
                return Rallelin.ReportRequest.getCodeCs((ReportRequest*)ptr);
            }
            return 0u;
        }

        public unsafe string getValue()
        {
            BaseRequest* ptr = request;
            if (ptr != null)
            {
                // Uses the same null handling as the other string getters: null when there is no
                // request or no character pointer.
                sbyte* value = Rallelin.StdString.c_strCs(Rallelin.ReportRequest.getValueCs((ReportRequest*)ptr));
                if (value != null)
                {
                    return new string(value);
                }
            }
            return null;
        }
    }

    public class MessageRspDecoderCs
    {
        public MessageRspDecoderCs()
        {
        }
    }
}
