/*
 * Declares, as asynchronous operations, the board behind one serial port: opening the port, the
 * motors, the stapler, the status and paper counter, the paper sensors and shutdown. Only
 * InitSerialAsync and ResetBoardAsync take no CancellationToken. The interface extends
 * IDisposable, so whoever holds it can release the board.
 */
using MelviTec.Domain.Entities;
using MelviTec.Domain.Enums;

namespace MelviTec.AplicationCore.Contracts;

/// <summary>
/// The microcontroller board on its serial line: motors, stapler, sensors and page counter.
/// </summary>
public interface IHardwareSerialMicroController : IDisposable
{
    Task InitSerialAsync();

    Task ResetBoardAsync();

    Task TestAsync(CancellationToken token);

    Task InitBoardAsync(CancellationToken token);

    Task SendMotorToAsync(int motorIndex, MotorDestinations destination, CancellationToken token);

    Task<MicroControllerStatus> QueryStatusAsync(int retryCount, CancellationToken token);

    Task ResetPaperCounterAsync(CancellationToken token);

    Task PowerMotorAsync(int motorIndex, CancellationToken token, int on = 1);

    Task PowerStaplerAsync(bool isOn, CancellationToken token);

    Task<bool> WaitForPaperStatusChangeAsync(int sensorIndex, bool status, CancellationToken token);

    Task ShutdownAsync(CancellationToken token);
}
