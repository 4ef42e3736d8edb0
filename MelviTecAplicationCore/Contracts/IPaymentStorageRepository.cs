using MelviTec.Domain.Entities;

namespace MelviTec.AplicationCore.Contracts;

/// <summary>
/// The store behind IPaymentStorageService; with checkForSuccess only a successful payment is returned.
/// </summary>
public interface IPaymentStorageRepository
{
    Task<PosMessage> GetAsync(string correlationNumber, bool checkForSuccess);

    Task SaveAsync(PosMessage posMessage);
}
