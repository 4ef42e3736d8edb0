using Microsoft.Extensions.Logging;
using soldetec;

namespace MelviTec.Services.Framework48.Helpers
{
    /// <summary>
    /// Implementation of ResponseCallbackCs listener used to manage Landi device request
    /// </summary>
    internal class TransactionResponseListener : ResponseCallbackCs
    {
        /// <summary>
        /// Replaced with a copy of the terminal's response once it arrives, so the caller keeps a
        /// container it owns.
        /// </summary>
        public TLVContainerCs TransactionResponse { get; private set; } = new TLVContainerCs();
        private volatile bool requestReceived;
        private int extendToSec;
        private volatile bool txnDone;
        private readonly ILogger<PosPaymentWrapper> logger;

        internal TransactionResponseListener(ILogger<PosPaymentWrapper> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Stores the final transaction response and marks the transaction as done.
        /// </summary>
        /// <param name="response"></param>
        public override void onComplete(TLVContainerCs response)
        {
            // Set after TransactionResponse is replaced, so a poller that sees true reads the copy.
            logger.LogInformation("Final response received");
            TransactionResponse = new TLVContainerCs(response);
            txnDone = true;
        }

        /// <summary>
        /// Handles payment processing errors.
        /// </summary>
        /// <param name="resultType"></param>
        /// <param name="message"></param>
        public override void onInternalError(int resultType, string message)
        {
            // Errors are only logged; they do not end the wait in SyncFlow.
            logger.LogWarning("Error occurred");
            logger.LogWarning("Error code: {resultType}", resultType);
            logger.LogWarning("Error message: {message}", message); 
        }

        /// <summary>
        /// Each timer update is treated as a request to extend the wait to the given number of
        /// seconds.
        /// </summary>
        public override void onTimerUpdate(int timeout)
        {
            requestReceived = true;
            extendToSec = timeout;
        }

        public bool IsRequest()
        {
            return requestReceived;
        }

        public bool IsTransactionDone()
        {
            return txnDone;
        }

        public void ResetRequestReceived()
        {
            requestReceived = false;
        }

        public int GetExtendTo()
        {
            return extendToSec;
        }

        /// <summary>
        /// Clears all state so the listener could serve another transaction.
        /// </summary>
        public void ResetListener()
        {
            requestReceived = false;
            extendToSec = 0;
            txnDone = false;
        }
    }
}
