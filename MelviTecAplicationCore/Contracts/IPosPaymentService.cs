using MelviTec.Domain.Entities;

namespace MelviTec.AplicationCore.Contracts;

/// <summary>
/// Card payments on the terminal, and the payments stored for a voucher.
/// </summary>
public interface IPosPaymentService
{
    Task<PosPaymentResponse> PayWithPosAsync(decimal decimalAmount, string voucherNumber, uint currencyCode, CancellationToken token);

    Task<PosPaymentResponse> GetStoredPaymentAsync(string voucherNumber, CancellationToken token);
}
