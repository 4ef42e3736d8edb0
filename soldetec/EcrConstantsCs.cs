/*
 * Shared constant values: channel numbers, tag codes, report kinds, status and connection states,
 * menu navigator states, response codes, and operation names as strings. The numeric sets reuse
 * the same small numbers, so a value only makes sense together with the constant set it was taken
 * from.
 */
namespace soldetec
{
    public class EcrConstantsCs
    {
        public EcrConstantsCs()
        {
        }

        public const int TransactionChannel = 1;

        public const int IncomingChannel = 2;

        public const int CancelChannel = 3;

        public const int DialogChannel = 4;

        /// <summary>
        /// The tags are int constants, and each one is below 65536. Casting one to ushort for
        /// TLVContainerCs.add or get therefore keeps its value.
        /// </summary>
        public const int TagOperation = 40960;

        public const int TagCrn = 40961;

        public const int TagAmount = 40962;

        /// <summary>
        /// The tags are not declared in numeric order (for example, TagAdditionalAmount comes
        /// before TagCurrency), so code must not depend on declaration order.
        /// </summary>
        public const int TagAdditionalAmount = 40974;

        public const int TagCurrency = 40963;

        public const int TagResult = 40964;

        public const int TagResponseCode = 40972;

        public const int TagCode = 40965;

        public const int TagValue = 40966;

        public const int TagMessage = 40967;

        public const int TagReceipt = 40968;

        public const int TagStatus = 45069;

        public const int TagIpUpdate = 45107;

        public const int TagPortUpdate = 45108;

        public const int TagCustomTlv = 40973;

        public const int TagDialogResult = 40971;

        public const int TagRrn = 40969;

        public const int TagCancel = 40970;

        public const int TagBillPaymentData = 45109;

        public const int TagBillingNumber = 45312;

        public const int TagBillingCustomerMobile = 45313;

        public const int TagBillingExpDate = 45314;

        public const int TagBillingServiceId = 45315;

        public const int TagBillingReceipt = 45316;

        public const int TagCustomCommandName = 40975;

        /// <summary>
        /// TotalsReport and DetailedReport use 1 and 2, which are also TransactionChannel and
        /// IncomingChannel; only the context tells which set a number belongs to.
        /// </summary>
        public const int TotalsReport = 1;

        public const int DetailedReport = 2;

        /// <summary>
        /// StatusOk, StatusBusy and StatusInvalidMsg run 0 to 2, the same range as the ComStatus
        /// constants below.
        /// </summary>
        public const int StatusOk = 0;

        public const int StatusBusy = 1;

        public const int StatusInvalidMsg = 2;

        public const int ComStatusClosed = 0;

        public const int ComStatusOpened = 1;

        public const int ComStatusConnected = 2;

        public const int MenuNavigatorIdleMenu = 0;

        public const int MenuNavigatorTransMenu = 1;

        /// <summary>
        /// ResponsePosBusy is 4, while ResponseInProgress, declared after it, is 3. Compare these
        /// values by name, not by their position in the list.
        /// </summary>
        public const int ResponseNoError = 0;

        public const int ResponseConnectionError = 1;

        public const int ResponseTimeout = 2;

        public const int ResponsePosBusy = 4;

        public const int ResponseInProgress = 3;

        public const int ResponseUnexpectedError = 5;

        /// <summary>
        /// The operation names are static fields rather than const. Any code can reassign them at
        /// run time, and every later reader then sees the new text.
        /// </summary>
        public static string TrxInfo = "INFO";

        public static string TrxSale = "SALE";

        public static string TrxSaleCash = "SALE_CASH";

        public static string TrxRefund = "REFUND";

        public static string TrxVoid = "VOID";

        public static string TrxSettle = "SETTLE";

        public static string TrxGetRecord = "GET_RECORD";

        public static string TrxReport = "REPORT";

        public static string TrxTest = "TEST";

        public static string TrxBalance = "BALANCE";

        public static string TrxPreauth = "PREAUTH";

        public static string TrxCompletion = "COMPLETION";

        public static string TrxPreauthVoid = "PREAUTH_VOID";

        public static string TrxCardVerification = "CARD_VERIFICATION";

        public static string TrxLogon = "LOGON";

        public static string TrxUpdate = "UPDATE";

        public static string TrxPing = "PING";

        public static string TrxBillPayment = "BILLPAYMENT";

        public static string TrxMenuNavigator = "MENU_NAVIGATOR";

        public static string TrxCustomCommand = "CUSTOM_CMD";
    }
}
