/*
 * Passes payment message reads and writes straight to the payment storage repository, adding no
 * logic of its own.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MelviTec.AplicationCore.Contracts;
using MelviTec.Domain.Entities;
using MelviTec.Domain.Exceptions;

namespace MelviTec.Services.Services;

internal class PaymentStorageService : IPaymentStorageService
{
    private readonly IPaymentStorageRepository repository;

    public PaymentStorageService(IPaymentStorageRepository repository)
    {
        this.repository = repository;
    }

    /// <summary>
    /// checkForSuccess defaults to false and is forwarded unchanged, so its effect is decided
    /// entirely by the repository.
    /// </summary>
    public async Task<PosMessage> GetAsync(string correlationNumber, bool checkForSuccess = false)
    {
        return await this.repository.GetAsync(correlationNumber, checkForSuccess);
    }
    
    public async Task SaveAsync(PosMessage posMessage)
    {
        await this.repository.SaveAsync(posMessage);
    }
}
