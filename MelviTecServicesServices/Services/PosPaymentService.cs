/*
 * Charges a card on the payment terminal for a voucher, records the result, and reads a recorded
 * result back. PayWithPosAsync first asks the storage service for an existing row for the voucher
 * and refuses to charge again if one is found. Otherwise it calls the terminal wrapper, copies the
 * reply into a new PosMessage and saves it. It then builds the response from the row read back, or
 * from the in-memory copy when the save threw. GetStoredPaymentAsync maps a stored row to the same
 * response type without touching the terminal.
 */
using Microsoft.Extensions.Logging;
using MelviTec.AplicationCore.Contracts;
using MelviTec.Domain.Entities;
using MelviTec.Services.Extensions;
using MelviTec.Services.Framework48;

namespace MelviTec.Services.Services;

public class PosPaymentService : IPosPaymentService
{
    private readonly ILogger<PosPaymentService> logger;
    private readonly PosPaymentWrapper posPaymentWrapper;
    private readonly IPaymentStorageService paymentStorageService;

    public PosPaymentService(ILogger<PosPaymentService> logger, PosPaymentWrapper posPaymentWrapper, IPaymentStorageService paymentStorageService)
    {
        this.logger = logger;
        this.posPaymentWrapper = posPaymentWrapper;
        this.paymentStorageService = paymentStorageService;
    }

    public async Task<PosPaymentResponse> PayWithPosAsync(decimal decimalAmount, string voucherNumber, uint currencyCode, CancellationToken token)
    {
        // Amounts travel and are stored in hundredths, and the cast to long drops any fraction.
        // For example, 12.345 becomes 1234.5 and then 1234, and the response divides by 100 again,
        // giving back 12.34.
        long amount = (long)(decimalAmount * 100);
        // This call passes true while the later read-back passes false; what the flag selects is
        // decided inside the storage service. Any row found stops the charge, whatever its Result
        // holds.
        var existingPayment = await this.paymentStorageService.GetAsync(voucherNumber, true);

        //palyment already exists
        if (existingPayment != null)
        {
            logger.LogInformation("Vocuher already used: voucher {voucherNumber} and {amount}", voucherNumber, amount);
            return new PosPaymentResponse
            {
                Result = false,
                Message = $"The payment for {voucherNumber} has already been made (POS transaction was succesfull) and was stored in the database in a previous request"
            };
        }

        logger.LogInformation("Call pay: voucher {voucherNumber} and {amount}", voucherNumber, amount);
        // The second argument is the local clock's tick count at the moment of the call.
        var posMessage = await posPaymentWrapper.Pay(amount, DateTime.Now.Ticks, currencyCode, voucherNumber);
        // The reply is copied into a fresh PosMessage. TlvObject is always created, with every
        // field null when the terminal sent no tag list, so later reads of its fields give null
        // instead of throwing.
        logger.LogInformation("Pay finished, saving: voucher {voucherNumber}", voucherNumber);
        // Currency is stored as the currencyCode passed to the terminal; only 946 has its ISO code
        // ("RON") here, any other is stored without one.
        var posMessageNew = new PosMessage
        {
            Amount = amount,
            Code = posMessage.Code,
            CRN = posMessage.CRN,
            Currency = (int)currencyCode,
            CurrencyISO = currencyCode == 946 ? "RON" : string.Empty,
            Date = posMessage.Date,
            Message = posMessage.Message,
            Operation = posMessage.Operation,
            Receipt = posMessage.Receipt,
            ResponseCode = posMessage.ResponseCode,
            Result = posMessage.Result,
            TlvObject = new PosTagListValues
            {
                ApplicationID = posMessage.TlvObject?.ApplicationID,
                AuthID = posMessage.TlvObject?.AuthID,
                DestinationIp = posMessage.TlvObject?.DestinationIp,
                DestinationPort = posMessage.TlvObject?.DestinationPort,
                IsContactless = posMessage.TlvObject?.IsContactless,
                MerchantID = posMessage.TlvObject?.MerchantID,
                ReceiptNumber = posMessage.TlvObject?.ReceiptNumber,
                RRN = posMessage.TlvObject?.RRN,
                STAN = posMessage.TlvObject?.STAN,
                TransactionDate = posMessage.TlvObject?.TransactionDate,
                TransactionID = posMessage.TlvObject?.TransactionID,
                TransactionTime = posMessage.TlvObject?.TransactionTime
            },
            Value = posMessage.Value,
            VoucherNumber = voucherNumber
        };

        // The card has already been charged at this point; if saving fails, the terminal's record
        // is returned instead of the stored row, so the caller still gets the charge it made.
        var isSaved = true;
        // Only an exception marks the save as failed. A SaveAsync that returns normally leaves
        // isSaved true, and the read-back below then decides.
        try
        {
            await this.paymentStorageService.SaveAsync(posMessageNew);
            logger.LogInformation("Save to local database finished, returning result: voucher {voucherNumber}", voucherNumber);
        }
        catch (Exception exception)
        {
            logger.LogError(exception, "Save to local database failed, returning the POS result: voucher {voucherNumber}", voucherNumber);
            isSaved = false;
        }

        //only for TESTING to see if the inserted row is the same as the row sent in the abouve method
        // The card is charged by now, so a cancellation no longer stops its result.
        await Task.Delay(2000);
        // Reads a saved row back rather than returning posMessageNew, so the caller sees exactly
        // what the database holds.
        var storedPayment = isSaved ? await this.paymentStorageService.GetAsync(voucherNumber, false) : posMessageNew;

        // The in-memory fallback is never null, so a null here means the save raised no error but
        // the read-back found no row for the voucher.
        if (storedPayment == null)
        {
            return new PosPaymentResponse
            {
                Result = false,
                Message = $"The payment for {voucherNumber} has already been made (POS transaction was succesfull) but it was NOT stored in the database"
            };
        }

        // storedPayment is non-null here, so the ?. and ?? guards only cover null members. Missing
        // strings become empty, while IsContactless, CRN and Currency stay nullable. The stored
        // 1234 comes back as Amount 12.34.
        return new PosPaymentResponse
        {
            Result = storedPayment?.Result ?? false,
            RRN = (storedPayment?.TlvObject?.RRN) ?? string.Empty,
            IsContactless = (storedPayment?.TlvObject?.IsContactless),
            ReceiptNumber = (storedPayment?.Receipt) ?? string.Empty,
            Operation = (storedPayment?.Operation) ?? string.Empty,
            Amount = (storedPayment?.Amount ?? 0) / 100M,
            CRN = storedPayment?.CRN,
            Message = (storedPayment?.Message) ?? string.Empty,
            TransactionDate = storedPayment.ToFormatedDateTime(),
            Currency = storedPayment?.Currency,
            CurrencyISO = (storedPayment?.CurrencyISO) ?? string.Empty,
            ResponseCode = (storedPayment?.ResponseCode) ?? string.Empty,
            MerchantID = (storedPayment?.TlvObject?.MerchantID) ?? string.Empty,
            STAN = (storedPayment?.TlvObject?.STAN) ?? string.Empty,
            TransactionID = (storedPayment?.TlvObject?.TransactionID) ?? string.Empty,
            TransactionTime = (storedPayment?.TlvObject?.TransactionTime) ?? string.Empty,
            ApplicationID = (storedPayment?.TlvObject?.ApplicationID) ?? string.Empty,
            AuthID = (storedPayment?.TlvObject?.AuthID) ?? string.Empty
        };
    }

    /// <summary>
    /// Reads the row with the same false flag as the post-payment read-back and maps only part of
    /// it. The terminal identifiers such as STAN, MerchantID and AuthID are left unset. With no row
    /// the response has Result false, Amount 0, empty strings and a null TransactionDate rather
    /// than an exception, so callers must test Result.
    /// </summary>
    public async Task<PosPaymentResponse> GetStoredPaymentAsync(string voucherNumber, CancellationToken token)
    {
        var storedPayment = await this.paymentStorageService.GetAsync(voucherNumber, false);
        var amount = storedPayment?.Amount ?? 0;
        return new PosPaymentResponse
        {
            Result = storedPayment?.Result ?? false,
            RRN = (storedPayment?.TlvObject?.RRN) ?? string.Empty,
            IsContactless = (storedPayment?.TlvObject?.IsContactless),
            ReceiptNumber = (storedPayment?.Receipt) ?? string.Empty,
            Operation = (storedPayment?.Operation) ?? string.Empty,
            Amount = amount / 100M,
            CRN = storedPayment?.CRN,
            Message = (storedPayment?.Message) ?? string.Empty,
            TransactionDate = storedPayment?.ToFormatedDateTime(),
            Currency = storedPayment?.Currency,
            CurrencyISO = (storedPayment?.CurrencyISO) ?? string.Empty,
        };
    }
}
