using MelviTec.Domain.Entities;

namespace MelviTec.AplicationCore.Contracts;

/// <summary>
/// Stores the terminal's payment messages by voucher number.
/// </summary>
public interface IPaymentStorageService
{
    Task<PosMessage> GetAsync(string correlationNumber, bool checkForSuccess = false);

    Task SaveAsync(PosMessage posMessage);
}
