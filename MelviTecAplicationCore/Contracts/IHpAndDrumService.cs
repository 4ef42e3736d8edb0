using Microsoft.AspNetCore.Http;
using MelviTec.Domain.Enums;

namespace MelviTec.AplicationCore.Contracts;

/// <summary>
/// The deposit drum, its doors, the printer feed, the stapler and the sensors of the board.
/// </summary>
public interface IHpAndDrumService
{
    Task OpenDepositDoorAsync(CancellationToken token);

    Task CloseDepositDoorAsync(CancellationToken token);

    Task PrintDocumentAsync(IFormFile formFile, CancellationToken token);

    Task PrintAndDepositAsync(IFormFile formFile, CancellationToken token);

    Task ResetMechanicsAsync(CancellationToken token);

    Task<int> MeasureDocumentDepthMmAsync(CancellationToken token);

    Task StartProximityTimer();

    Task StopProximityTimer();

    Task<bool?> CheckProximityPresence(CancellationToken token);

    Task SendMotorWithDelayAsync(int motorIndex, MotorDestinations destination, CancellationToken token, TimeSpan delay = default);
}
