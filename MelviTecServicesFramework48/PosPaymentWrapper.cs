/*
 * Runs one card sale on a POS terminal and turns its reply into a PosMessage. Pay opens a fresh
 * connector per call: over the network when posCom is null, and over a serial port otherwise.
 * OpenConnection stores a PosModuleCs in posModule, which SyncFlow then uses, so the open must
 * succeed first. SyncFlow starts the sale with a TransactionResponseListener and polls it once a
 * second until the final response arrives. Pay then maps that container's tags into a PosMessage,
 * and its finally block closes the connection.
 */
using Microsoft.Extensions.Logging;
using MelviTec.Domain.Entities;
using MelviTec.Infrastructure.Exceptions;
using MelviTec.Services.Framework48.Helpers;
using soldetec;
using System;
using System.Text.Json;
using System.Threading.Tasks;

namespace MelviTec.Services.Framework48
{
    public class PosPaymentWrapper
    {
        /// <summary>
        /// Return codes of the connector's open call; only ConnectionOk counts as success, and the
        /// other value only changes the log text.
        /// </summary>
        private const int ConnectionOk = 0;
        private const int ConnectionIncorrectConfiguration = 1;

        /// <summary>
        /// Result codes of posModule.start; SyncFlow treats every value other than TotalPosOk as a
        /// failed start, whether it is listed here or not.
        /// </summary>
        private const int TotalPosOk = 0;
        private const int ExceptionPortNotOpen = 3;
        private const int ExceptionTlvLengthError = 6;
        private const int ExceptionTimeout = 8;

        /// <summary>
        /// Tags read from the terminal's outer response container in Pay. PrintBlockTag has the
        /// same number as TransactionDateTag in PaymentHelpers, but that one is looked up inside
        /// the nested sale-response bytes.
        /// </summary>
        private const ushort OperationInfoTextTag = 40960;
        private const ushort RequestCrnTag = 40961;
        private const ushort UnsignedAmountTag = 40962;
        private const ushort CurrencyCodeTag = 40963;
        private const ushort EcrResultTag = 40964;
        private const ushort DisplayTextTag = 40967;
        private const ushort PrintTextTag = 40968;
        private const ushort ResponseCodeTag = 40972;
        private const ushort EcrSaleResponseTlvObjectTag = 40973;
        private const ushort PrintBlockTag = 45072;

        private readonly ILogger<PosPaymentWrapper> logger;
        private readonly string posCom;
        private readonly TimeSpan posTimeout;
        private readonly string posHost;
        private readonly int posPort;
        /// <summary>
        /// Replaced on every successful open and used by SyncFlow; with the singleton registration,
        /// all Pay calls on one instance share this field.
        /// </summary>
        private PosModuleCs posModule;

        /// <summary>
        /// posHost and posPort are used only when posCom is null; the serial settings are fixed in
        /// Pay.
        /// </summary>
        public PosPaymentWrapper(ILogger<PosPaymentWrapper> logger, string posCom, TimeSpan posTimeout, string posHost = "127.0.0.1", int posPort = 22000)
        {
            this.logger = logger;
            this.posCom = posCom;
            this.posTimeout = posTimeout;
            this.posHost = posHost;
            this.posPort = posPort;
        }

        public async Task<PosMessage> Pay(long amount, long crn, uint currencyCode, string voucherNumber)
        {
            // Pay has no other await, so everything after this line blocks the thread that runs
            // the continuation, including SyncFlow's one-second Thread.Sleep polling.
            await Task.Delay(1);

            logger.LogInformation("POS Config: com={com} / timeout={timeout}", posCom, posTimeout);

            // A null posCom selects a network connection to posHost:posPort; otherwise posCom names
            // a serial port opened at 115200 baud, 8 data bits, no parity, 1 stop bit.
            using (var solnoRixConnector = new SOLNORIXConnectorCs(posCom == null ? new SOLNORIXConfigCs(11, posHost, posPort, 1) : new SOLNORIXConfigCs(11, posCom, 115200, 8, "N", 1)))
            {
                logger.LogInformation("Opening connection: {0}", voucherNumber);
                // When it returns false, OpenConnection has already closed the connector. This
                // matters because the throw below comes before the try whose finally would close
                // it.
                if (!OpenConnection(solnoRixConnector, voucherNumber))
                {
                    var message = "Invalid POS configuration.";
                    logger.LogError(message);
                    throw new HardwareAccessException(message);
                }

                try
                {
                    using (var request = new SaleRequestCs(amount, crn, currencyCode))
                    {
                        var requestTimeout = posTimeout.TotalMilliseconds.ToString();
                        logger.LogInformation("POS Request Timeout: {posTimeoutMilliseconds}", requestTimeout);
                        // SyncFlow either returns the final response container or throws, so the
                        // mapping below only sees a completed transaction.
                        using (var tlvResult = SyncFlow(request, voucherNumber))
                        {
                            var tlvObject = tlvResult.get(EcrSaleResponseTlvObjectTag);
                            tlvResult.getString(PrintBlockTag);
                            var blockPrint = tlvResult.get(PrintBlockTag);
                            if (blockPrint != null)
                                blockPrint.Length.ToString();

                            // Result is true only when the ECR result tag equals 1; 0 or any other
                            // number gives false.
                            var result = new PosMessage
                            {
                                Result = (tlvResult.getInt32(EcrResultTag) == 1),
                                Operation = tlvResult.getString(OperationInfoTextTag),
                                CRN = tlvResult.getInt64(RequestCrnTag),
                                Amount = tlvResult.getInt64(UnsignedAmountTag),
                                Currency = tlvResult.getInt32(CurrencyCodeTag),
                                ResponseCode = tlvResult.getString(ResponseCodeTag),
                                Message = tlvResult.getString(DisplayTextTag),
                                Receipt = tlvResult.getString(PrintTextTag),
                                TlvObject = PaymentHelpers.TlvObjectDecode(tlvObject)
                            };

                            // The whole result, receipt text and decoded tags included, goes to
                            // the log as JSON.
                            var serializedResult = JsonSerializer.Serialize(result);
                            logger.LogInformation("POS Result: {serializedResult}", serializedResult);
                            return result;
                        }
                    }
                }
                finally
                {
                    CloseConnection(solnoRixConnector, voucherNumber);
                }
            }
        }

        /// <summary>
        /// Returns true only for ConnectionOk. posModule is created whenever the connector reports
        /// connected, checked before the result code, and every non-zero result closes the
        /// connector before returning.
        /// </summary>
        private bool OpenConnection(SOLNORIXConnectorCs solnoRixConnector, string voucher)
        {
            int openResult = solnoRixConnector.open();
            logger.LogInformation("Open result: {num} voucher {voucher}", openResult, voucher);
            if (solnoRixConnector.isConnected())
            {
                posModule = new PosModuleCs(solnoRixConnector);
                logger.LogInformation("Open result: {num} voucher {voucher} is connected", openResult, voucher);
            }

            switch (openResult)
            {
                case ConnectionOk:
                    break;
                case ConnectionIncorrectConfiguration:
                    logger.LogInformation("Incorrect configuration when opening connection for voucher {voucher}", voucher);
                    CloseConnection(solnoRixConnector, voucher);
                    break;
                default:
                    logger.LogInformation("Connection error when opening connection for voucher {voucher}", voucher);
                    CloseConnection(solnoRixConnector, voucher);
                    break;
            }
            return (openResult == ConnectionOk);
        }

        /// <summary>
        /// Called from OpenConnection's failure paths and from Pay's finally block; Pay's using
        /// statement then also disposes the connector.
        /// </summary>
        private void CloseConnection(SOLNORIXConnectorCs solnoRixConnector, string voucher)
        {
            solnoRixConnector.close();
            logger.LogInformation("Connection closed for voucher" + voucher);
        }

        /// <summary>
        /// Each attempt encodes the request again and uses a new listener. A failed start is
        /// retried only while i is below 2. With three failed starts, attempts 0 and 1 continue,
        /// and attempt 2 goes on to wait anyway with noOfRetries at 2.
        /// </summary>
        private TLVContainerCs SyncFlow(BaseRequestCs request, string voucher)
        {
            var maxNoOfTries = 5;
            var noOfRetries = 0;

            for (int i = 0; i < maxNoOfTries; ++i)
            {
                logger.LogInformation("Payment attempt {index} for voucher {voucher}", i, voucher);
                using (var tlvCommand = request.encode())
                {
                    using (var transactionListener = new TransactionResponseListener(logger))
                    {
                        // The listener's callbacks set the flags that the loop below polls.
                        var executeResult = posModule.start(tlvCommand, transactionListener);

                        switch (executeResult)
                        {
                            case TotalPosOk:
                                logger.LogInformation("ECR command is successful for voucher {}", voucher);
                                logger.LogInformation("ECR command response container for voucher {} is:", voucher);
                                break;
                            case ExceptionPortNotOpen:
                                logger.LogInformation("Exception: port is not open. executeResult " + executeResult + " voucher " + voucher);
                                break;
                            case ExceptionTlvLengthError:
                                logger.LogInformation("Exception: TLV length error. executeResult " + executeResult + " voucher " + voucher);
                                break;
                            case ExceptionTimeout:
                                logger.LogInformation("Exception: timeout. executeResult " + executeResult + " voucher " + voucher);
                                break;
                            default:
                                logger.LogWarning("Exception: Unknown execute result: " + executeResult + " voucher " + voucher);
                                break;
                        }

                        if (executeResult != TotalPosOk && i < 2)
                        {
                            logger.LogInformation("Failed transaction for voucher " + voucher + " try:" + noOfRetries);
                            noOfRetries++;
                            continue;
                        }

                        // Waits in one-second steps, posTimeout by default; a timer update from
                        // the terminal replaces the remaining count with the value it sends.
                        var extendTo = (int)posTimeout.TotalSeconds;
                        // The wait ends on a response, or when the countdown expires: the sale is
                        // then not started again, as the terminal may still complete the one it has
                        // and the card would be charged twice.
                        while (noOfRetries < 10)
                        {
                            // ResetRequestReceived consumes the update so it is applied once. With
                            // a 60 s posTimeout and an update of 30 arriving after 10 s, about 30
                            // more one-second waits follow instead of 50.
                            if (transactionListener.IsRequest())
                            {
                                extendTo = transactionListener.GetExtendTo();
                                transactionListener.ResetRequestReceived();
                                logger.LogInformation("Extend TO request received " + extendTo + " voucher " + voucher);
                            }
                            else
                            {
                                logger.LogInformation("Waiting response from POS " + extendTo + " voucher " + voucher);
                            }

                            if (transactionListener.IsTransactionDone())
                            {
                                logger.LogInformation("Transaction response received from POS for voucher " + voucher);
                                return transactionListener.TransactionResponse;
                            }
                            else
                            {
                                System.Threading.Thread.Sleep(1000);
                                // The count drops after each sleep, and the wait ends once it
                                // reaches 0 or less, so a timer update of 0 or below throws after
                                // one more second.
                                extendTo--;
                                if (extendTo <= 0)
                                {
                                    logger.LogInformation("Transaction response WAS NOT received from POS in time for voucher " + voucher);
                                    noOfRetries++;
                                    // noOfRetries only changes just before this throw, so the
                                    // while condition never ends the loop; the wait ends with this
                                    // throw or the return above.
                                    throw new HardwareOperationException("Transaction response was not received from POS in time.");
                                }
                            }
                        }
                    }
                }
            }

            throw new HardwareOperationException($"Could not execute POS payment after {maxNoOfTries} attempts.");
        }
        /// <summary>
        /// Only logs the text; nothing is sent to the terminal.
        /// </summary>
        public void WriteText(String text)
        {
            logger.LogInformation("TLV Printer: {text}", text); 
        }
    }
}
