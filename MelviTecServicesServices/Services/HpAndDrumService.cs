/*
 * Runs a print-and-deposit unit whose motors (indices 0 to 4), stapler, and paper, presence and
 * depth sensors sit behind IHardwareSerialMicroController, and reports failures through CMS
 * notifications. As a hosted service it initializes the board on start and shuts the controller
 * down on stop. Every later motor move goes through SendMotorWithDelayAsync, which refuses to run
 * until InitBoardAsync has finished. PrintAndDepositAsync checks the depth and stapler levels,
 * then prints, waits for the sheets to pass the counter sensor, shakes them toward the stapler,
 * staples and ejects. PrintDocumentAsync prints into the tray and holds the door open until pickup
 * or a timeout. A timer polls the presence sensors and raises ProximityStatusUpdate once a reading
 * has held steady long enough.
 */
using System.Diagnostics.CodeAnalysis;
using LiteDB.Async;
using System.Runtime.Versioning;
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MelviTec.AplicationCore.Contracts;
using MelviTec.Domain.ConfigurationOptions;
using MelviTec.Domain.Constants.Notifications;
using MelviTec.Domain.Entities;
using MelviTec.Domain.Enums;
using MelviTec.Infrastructure.Exceptions;
using Tesseract;

namespace MelviTec.Services.Services;

public class HpAndDrumService : IHpAndDrumService, IHostedService, IDisposable
{
    /// <summary>
    /// Default pause after each motor command in SendMotorWithDelayAsync, giving a motor time to
    /// finish moving before the next command; InitBoardAsync uses it as well.
    /// </summary>
    private static readonly TimeSpan DelayBetweenCommands = TimeSpan.FromSeconds(2);

    private readonly IHardwareSerialMicroController serialMicroController;
    private readonly IPrintService printService;
    private readonly DeviceConfigurationOptions deviceConfigurationOptions;
    private readonly StaplerOptions staplerOptions;
    private readonly ILogger<HpAndDrumService> logger;
    private readonly ICmsInteractionService cmsInteractionService;
    private readonly IStaplerService staplerService;
    private readonly Timer proximityTimer;
    /// <summary>
    /// Length of PresenceSensors on a freshly built status, used to size the buffer in
    /// CheckProximityPresence. Array.CopyTo throws if a live status reports more sensors than this.
    /// </summary>
    private readonly int presenceSensorCount = new MicroControllerStatus().PresenceSensors.Length;

    /// <summary>
    /// Set only at the end of InitBoardAsync, after every step has succeeded; nothing in this class
    /// sets it back to false.
    /// </summary>
    private bool isBoardInitialized;
    /// <summary>
    /// Debounce state for CheckProximityPresence, changed from timer ticks on thread-pool threads.
    /// </summary>
    private int proximityCheckCount;
    private bool proximityCheckValue;
    private bool disposed;

    public HpAndDrumService(
        IHardwareSerialMicroController serialMicroController,
        IOptions<DeviceConfigurationOptions> options,
        IOptions<StaplerOptions> staplerOptions,
        IPrintService printService,
        ILogger<HpAndDrumService> logger,
        ICmsInteractionService cmsInteractionService,
        IStaplerService staplerService)
    {
        // Only the timer-driven proximity checks receive this token. No field keeps its source, so
        // nothing here can cancel them through it.
        var token = new CancellationTokenSource().Token;
        this.serialMicroController = serialMicroController;
        this.printService = printService;
        deviceConfigurationOptions = options.Value;
        this.staplerOptions = staplerOptions.Value;
        this.logger = logger;
        this.cmsInteractionService = cmsInteractionService;
        this.staplerService = staplerService;
        // Makes code-page encodings available through Encoding.GetEncoding for the whole process.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        // The callback-only Timer constructor creates the timer with an infinite due time, so it
        // does nothing until StartProximityTimer. Each tick starts CheckProximityPresence on the
        // thread pool without awaiting it, so two checks can overlap if a status query takes
        // longer than the interval.
        proximityTimer = new Timer(_ =>
        {
            Task.Run(async () =>
            {
                await CheckProximityPresence(token);
            });
        });
    }

    /// <summary>
    /// Raised on a thread-pool thread on every tick once the debounce count is reached, not only
    /// when the value changes.
    /// </summary>
    public event Action<bool>? ProximityStatusUpdate;

    /// <summary>
    /// Errors are only logged, so the host keeps starting. The board then stays uninitialized, and
    /// every later motor call throws.
    /// </summary>
    public async Task StartAsync(CancellationToken cancellationToken)
    {
        try
        {
            await InitBoardAsync(cancellationToken);
        }
        catch (Exception e)
        {
            logger.LogError(
                "Error on STARTING microcontroller with message: {message} and Stack trace: {trace}",
                e.Message, e.StackTrace);
        }
    }

    /// <summary>
    /// Shutdown errors are logged and swallowed so that host shutdown carries on.
    /// </summary>
    public async Task StopAsync(CancellationToken cancellationToken)
    {
        try
        {
            await serialMicroController.ShutdownAsync(cancellationToken);
        }
        catch (Exception e)
        {
            logger.LogError(
                "Error on STOPPING microcontroller with message: {message} and Stack trace: {trace}",
                e.Message, e.StackTrace);
        }
    }

    /// <summary>
    /// Any failure here, apart from TestAsync, propagates before isBoardInitialized is set. The 6 s
    /// pause after ResetBoardAsync gives the board time to come back before it is tested.
    /// </summary>
    public async Task InitBoardAsync(CancellationToken token)
    {
        logger.LogInformation("HpAndDrumService Board Init started.");
        await serialMicroController.InitSerialAsync();
        logger.LogInformation("HpAndDrumService Board Init:InitSerialAsync.");
        await serialMicroController.ResetBoardAsync();
        logger.LogInformation("HpAndDrumService Board Init:ResetBoardAsync.");
        await Task.Delay(6000, token);

        try
        {
            await serialMicroController.TestAsync(token);
            logger.LogInformation("HpAndDrumService Board Init:TestAsync.");
        }
        catch
        {
            // ignored
        }

        await Task.Delay(100, token);
        await serialMicroController.InitBoardAsync(token);
        logger.LogInformation("HpAndDrumService Board Init:InitBoardAsync.");
        // Calls the controller directly instead of SendMotorWithDelayAsync, because
        // isBoardInitialized is still false at this point and the wrapper would throw.
        await serialMicroController.SendMotorToAsync(1, MotorDestinations.Normal, token);
        logger.LogInformation("HpAndDrumService Board Init:SendMotorToAsync.");
        await Task.Delay(DelayBetweenCommands, token);
        await PowerMotorFrom1To4(token);
        logger.LogInformation("HpAndDrumService Board Init:PowerMotorFrom1To4.");
        isBoardInitialized = true;
        logger.LogInformation("HpAndDrumService Board Init:isBoardInitialized=TRUE.");

        logger.LogInformation("Production Board Initiated.");
    }

    /// <summary>
    /// Moves motor 2 to Normal first so the tray sensors read a settled tray. If any of paper
    /// sensors 1, 2 or 3 is nonzero, it notifies and throws before any further motor moves.
    /// </summary>
    public async Task OpenDepositDoorAsync(CancellationToken token)
    {
        await SendMotorWithDelayAsync(2, MotorDestinations.Normal, token);
        var status = await serialMicroController.QueryStatusAsync(2, token);
        if (status.PaperSensors[2] != 0 || status.PaperSensors[1] != 0 || status.PaperSensors[3] != 0)
        {
            // The notification is awaited, so it is sent before the exception leaves the method.
            await Task.Run(async () =>
            {
                await cmsInteractionService.SendNotification(PrinterNotifications.PrintFailureStatus,
                    PrinterNotifications.StorageFailureStatus);
            }, token);
            throw new HardwareOperationException("Nu se poate incepe procesul.Verificati cuva!");
        }

        // Motors 3 and 4 go to Normal, then motor 2 to Deposit, and motor 1 opens last to MaxOpen.
        await SendMotorWithDelayAsync(3, MotorDestinations.Normal, token);
        await Task.Delay(500, token);
        await SendMotorWithDelayAsync(4, MotorDestinations.Normal, token);
        await Task.Delay(500, token);
        await SendMotorWithDelayAsync(2, MotorDestinations.Deposit, token);
        await SendMotorWithDelayAsync(1, MotorDestinations.MaxOpen, token);
    }

    /// <summary>
    /// Moves motor 1 back to Normal, then runs the same power sequence used after initialization.
    /// </summary>
    public async Task CloseDepositDoorAsync(CancellationToken token)
    {
        await SendMotorWithDelayAsync(1, MotorDestinations.Normal, token);
        await PowerMotorFrom1To4(token);
    }

    /// <summary>
    /// Every exception, including cancellation and hardware errors, triggers ResetMechanicsAsync
    /// and is rethrown as OperationCanceledException carrying only the original message. If the
    /// reset itself throws, that exception escapes instead.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public async Task PrintAndDepositAsync(IFormFile formFile, CancellationToken token)
    {
        try
        {
            // The depth check runs before the stapler check, so a full deposit blocks the job
            // before the stapler count is read.
            await CheckDeptSensor(token);
            await CheckStaplerCount(token);


            await InternalPrintAndDeposit(formFile, token);
        }
        catch (Exception ex)
        {
            await ResetMechanicsAsync(token);
            throw new OperationCanceledException($"Procesul a fost anulat: {ex.Message}!");
        }
    }

    [SupportedOSPlatform("windows")]
    public async Task PrintDocumentAsync(IFormFile formFile, CancellationToken token)
    {
        // Cycles motor 2 through Deposit and back to Normal before reading the tray sensors. A
        // null status makes status?.PaperSensors[2] != 0 compare null with 0, which is true, so a
        // missing status is treated as a non-empty tray.
        await SendMotorWithDelayAsync(2, MotorDestinations.Deposit, token);
        await SendMotorWithDelayAsync(2, MotorDestinations.Normal, token);

        var status = await serialMicroController.QueryStatusAsync(2, token);

        if (status?.PaperSensors[2] != 0 || status?.PaperSensors[1] != 0)
        {
            await Task.Run(async () =>
            {
                await cmsInteractionService.SendNotification(PrinterNotifications.PrintFailureStatus,
                    PrinterNotifications.StorageFullStatus);
            }, token);
            throw new HardwareOperationException("Cuva nu este goala!");
        }

        // The counter is cleared before printing so that PageCounter counts only this job's
        // sheets.
        await serialMicroController.ResetPaperCounterAsync(token);
        var printResult = await printService.PrintPdfAsync(formFile, deviceConfigurationOptions.LaserPrinterName, token);

        // The print result pairs the page count (Key) with a status text (Value); a text starting
        // with "Error" (alone, or followed by the failure's message) marks a failed print.
        if (printResult.Value.StartsWith("Error"))
        {
            await ResetMechanicsAsync(token);
            throw new HardwareOperationException($"Failed to print {printResult}");
        }

        var printedPagesCount = printResult.Key;


        // Blocks for up to 120 s, or until the caller's token is canceled, while the printed
        // sheets reach the counter sensor.
        await WaitPrintedPagesToGoOverSensor(printedPagesCount, token);

        // Once the sheets have arrived, motors 3 and 1 return to Normal. Then motor 2 goes to Open
        // and Deposit, and motor 1 opens to MaxOpen to present the documents.
        await SendMotorWithDelayAsync(3, MotorDestinations.Normal, token);
        await SendMotorWithDelayAsync(1, MotorDestinations.Normal, token);
        await Task.Delay(1500, token);
        await SendMotorWithDelayAsync(2, MotorDestinations.Open, token);
        await SendMotorWithDelayAsync(2, MotorDestinations.Deposit, token);
        await SendMotorWithDelayAsync(1, MotorDestinations.MaxOpen, token);

        // This pickup watch is awaited, so the method returns only after the door has closed. Its
        // 180 s source is not linked to the caller's token: only the 4 s poll delay uses it, while
        // queries and the 40 s wait use the caller's token.
        await Task.Run(async () =>
        {
            using var cts = new CancellationTokenSource();
            cts.CancelAfter(TimeSpan.FromSeconds(180));
            var closedWithoutPickup = false;

            try
            {
                while (!cts.Token.IsCancellationRequested)
                {
                    var status = await serialMicroController.QueryStatusAsync(2, token);
                    logger?.LogInformation("NU s-au ridicat documentele tiparite: {status.PageCounter} -> pagini",
                        status.PageCounter);

                    // Paper sensor 2 reading 0 counts as pickup. The door closes 40 s later. With
                    // 4 s between polls, roughly 45 polls fit into the 180 s limit, fewer if the
                    // queries are slow.
                    if (status.PaperSensors[2] == 0)
                    {
                        await Task.Delay(40000, token);
                        await CloseDepositDoorAsync(token);
                        break;
                    }

                    await Task.Delay(4000, cts.Token); // <- respectă token-ul
                }
            }
            catch (OperationCanceledException)
            {
                closedWithoutPickup = true;
            }

            if (closedWithoutPickup)
            {
                await Task.Run(async () =>
                {
                    await cmsInteractionService.SendNotification(PrinterNotifications.PrintFailureStatus,
                        PrinterNotifications.ClosedDoorMessage);
                }, token);
                logger?.LogInformation("S-a inchis usa fara a fi ridicate documentele tiparite");
                await CloseDepositDoorAsync(token);
            }
        }, token);
    }

    /// <summary>
    /// Motors 1 and 2 always return to Normal. Motor 3 moves only when paper sensors 1 and 2 both
    /// read 0, and motor 4 only when sensor 3 reads 0, so sheets left inside are not moved. A null
    /// status makes both comparisons false, so neither optional move runs.
    /// </summary>
    public async Task ResetMechanicsAsync(CancellationToken token)
    {
        await SendMotorWithDelayAsync(1, MotorDestinations.Normal, token);
        await SendMotorWithDelayAsync(2, MotorDestinations.Normal, token);
        var status = await serialMicroController.QueryStatusAsync(2, token);
        if (status?.PaperSensors[1] == 0 && status?.PaperSensors[2] == 0)
        {
            await SendMotorWithDelayAsync(3, MotorDestinations.Normal, token);
        }

        if (status?.PaperSensors[3] == 0)
        {
            await SendMotorWithDelayAsync(4, MotorDestinations.Normal, token);
        }

        await PowerMotorFrom1To4(token);
    }

    /// <summary>
    /// Motor 0 serves the scanner door; it opens here and closes in CloseScannerDoorAsync.
    /// </summary>
    public async Task OpenScannerDoorAsync(CancellationToken token)
    {
        await SendMotorWithDelayAsync(0, MotorDestinations.Open, token);
    }

    public async Task CloseScannerDoorAsync(CancellationToken token)
    {
        await SendMotorWithDelayAsync(0, MotorDestinations.Normal, token);
        await PowerMotorFrom1To4(token);
    }

    /// <summary>
    /// Covers motors 0 through 4 in index order, with the stapler switched off between motors 1 and
    /// 2. It is called at the end of initialization and after each door closes.
    /// </summary>
    private async Task PowerMotorFrom1To4(CancellationToken token)
    {
        await serialMicroController.PowerMotorAsync(0, token);
        await serialMicroController.PowerMotorAsync(1, token);
        await serialMicroController.PowerStaplerAsync(false, token);
        await serialMicroController.PowerMotorAsync(2, token);
        await serialMicroController.PowerMotorAsync(3, token);
        await serialMicroController.PowerMotorAsync(4, token);
    }

    /// <summary>
    /// Starts the proximity timer.
    /// </summary>
    public async Task StartProximityTimer()
    {
        await Task.Delay(1); // Simulate some asynchronous work if necessary.
        // TimeSpan.Zero fires the first check at once, then one every ProximityCheckInterval; a
        // second call restarts that schedule.
        proximityTimer.Change(TimeSpan.Zero, deviceConfigurationOptions.ProximityCheckInterval);
    }

    /// <summary>
    /// Stops the proximity timer.
    /// </summary>
    public async Task StopProximityTimer()
    {
        await Task.Delay(1); // Simulate some asynchronous work if necessary.
        // Stops future ticks; a check already running on the thread pool still finishes.
        proximityTimer.Change(Timeout.Infinite, Timeout.Infinite);
    }

    /// <summary>
    /// Masoara adancimea documentelor depuse in sertar.
    /// </summary>
    /// <param name="token">Cancellation token.</param>
    /// <returns>Adancimea in mm.</returns>
    public async Task<int> MeasureDocumentDepthMmAsync(CancellationToken token)
    {
        // Three status reads are averaged with integer division, so the result is truncated; for
        // example, 10, 11 and 11 mm give 32 / 3 = 10.
        var totalDepthMm = 0;
        for (var i = 0; i < 3; i++)
        {
            var currentControllerStatus = await serialMicroController.QueryStatusAsync(2, token);
            totalDepthMm += currentControllerStatus.DepthSensorMm;
        }

        return totalDepthMm / 3;
    }

    /// <summary>
    /// Checks for proximity presence using a simple debounce algorithm.
    /// </summary>
    /// <param name="token">Cancellation token.</param>
    /// <returns>The new proximity value if debounce is satisfied, otherwise null.</returns>
    [SuppressMessage("Style", "VSTHRD200:Use \"Async\" suffix for async methods", Justification = "<Pending>")]
    public async Task<bool?> CheckProximityPresence(CancellationToken token)
    {
        logger.LogInformation("Proximity algorithm: state={state}, count={count}",
            proximityCheckValue, proximityCheckCount);
        var measuredDistances = new int[presenceSensorCount];
        var currentControllerStatus = await serialMicroController.QueryStatusAsync(2, token);
        currentControllerStatus.PresenceSensors.CopyTo(measuredDistances, 0);
        var log = string.Join(", ", measuredDistances);
        logger.LogInformation("Proximity sensors: {log}", log);
        // Presence means at least one sensor reports a positive distance; all zeros, or no
        // sensors, mean absent.
        var newCheckValue = measuredDistances.Any(static it => it > 0);

        // Example with ProximityMinimumChecks = 3, starting from the initial false and 0: readings
        // true, true, true give counts 1, 2, 3 and return null, null, true. The event fires on the
        // third reading and again on every further matching reading. A differing reading resets
        // the count to 1.
        if (newCheckValue == proximityCheckValue)
        {
            proximityCheckCount++;

            // If count is not yet reached or value is not new, return null.
            if (proximityCheckCount < deviceConfigurationOptions.ProximityMinimumChecks)
            {
                return null;
            }

            ProximityStatusUpdate?.Invoke(newCheckValue);

            return newCheckValue;
        }

        proximityCheckCount = 1;
        proximityCheckValue = newCheckValue;
        return null;
    }

    /// <summary>
    /// Every motor move must go through this guard. A default delay (TimeSpan.Zero) becomes 2 s, so
    /// an explicit zero also pauses for 2 s. The pause is not tied to the token, so a cancellation
    /// is noticed only at the next awaited call.
    /// </summary>
    public async Task SendMotorWithDelayAsync(int motorIndex, MotorDestinations destination, CancellationToken token,
        TimeSpan delay = default)
    {
        if (!isBoardInitialized)
        {
            await Task.Run(async () =>
            {
                await cmsInteractionService.SendNotification(MicroControllerNotifications.MicroControllerFailureStatus,
                    MicroControllerNotifications.MotorUseFailureMessage);
            }, token);
            throw new HardwareOperationException("Must initialize micro-controller board before using mechanical equipment.");
        }

        if (delay == default)
        {
            delay = DelayBetweenCommands;
        }

        await serialMicroController.SendMotorToAsync(motorIndex, destination, token);
        await Task.Delay(delay);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Standard dispose pattern, guarded so it runs once. Besides the timer, it also disposes the
    /// injected serial controller.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposed)
        {
            return;
        }

        if (disposing)
        {
            proximityTimer?.Dispose();
            serialMicroController?.Dispose();
        }

        disposed = true;
    }

    private async Task CheckDeptSensor(CancellationToken token)
    {
        // Depth is always measured, but it is compared only when a depth sensor is configured. The
        // block threshold is checked first; the warning threshold only notifies and logs. A smaller
        // depth is a fuller deposit (as the controller's fill status reads it), so a level is
        // reached once the depth has come down to its threshold.
        var curentDept = await MeasureDocumentDepthMmAsync(token);
        if (deviceConfigurationOptions.IsDepthSensorAvailable &&
            await staplerService.IsLevelReachedAsync(deviceConfigurationOptions.DepthBlockThreshold, curentDept, token))
        {
            await Task.Run(async () =>
            {
                await cmsInteractionService.SendNotification(PrinterNotifications.PrintFailureStatus,
                    PrinterNotifications.BlockPrintStatus);
            }, token);
            // The exception message is the same notification constant that was just sent.
            throw new HardwareOperationException(PrinterNotifications.BlockPrintStatus);
        }

        if (deviceConfigurationOptions.IsDepthSensorAvailable &&
            await staplerService.IsLevelReachedAsync(deviceConfigurationOptions.DepthWarningThreshold, curentDept, token))
        {
            await Task.Run(async () =>
            {
                await cmsInteractionService.SendNotification(PrinterNotifications.PrintFailureStatus,
                    PrinterNotifications.WarningPrintStatus);
            }, token);
            var logMessage = PrinterNotifications.WarningPrintStatus;
            logger.LogInformation("{logMessage}", logMessage);
        }
    }

    /// <summary>
    /// Passes the current count first and the limit second, the reverse order from CheckDeptSensor.
    /// Capacity blocks the job; Warninglevel only notifies and logs.
    /// </summary>
    private async Task CheckStaplerCount(CancellationToken token)
    {
        // Runs before the count is read, so a stapler that CMS reports as replaced starts counting
        // from its reset value.
        await ResetStaplerAsync(token);

        var currentStaplersCount = await staplerService.GetCurrentStaplerActivationsAsync(token);

        if (await staplerService.IsLevelReachedAsync(currentStaplersCount, staplerOptions.Capacity, token))
        {
            await Task.Run(async () =>
            {
                await cmsInteractionService.SendNotification(PrinterNotifications.PrintFailureStatus,
                    PrinterNotifications.BlockStaplerStatus);
            }, token);
            throw new HardwareOperationException(PrinterNotifications.BlockStaplerStatus);
        }
        if (await staplerService.IsLevelReachedAsync(currentStaplersCount, staplerOptions.Warninglevel, token))
        {
            await Task.Run(async () =>
            {
                await cmsInteractionService.SendNotification(PrinterNotifications.PrintFailureStatus,
                    PrinterNotifications.WarningStaplerStatus);
            }, token);
            var logMessage = PrinterNotifications.WarningStaplerStatus;
            logger.LogInformation("{logMessage}", logMessage);
        }
    }

    /// <summary>
    /// CMS returns a stapler id only when a reset is pending; with no value, the local count is
    /// left unchanged.
    /// </summary>
    private async Task ResetStaplerAsync(CancellationToken token)
    {
        var currentStaplerId = await cmsInteractionService.StaplerResetAsync(token);
        if (currentStaplerId.HasValue)
        {
            await staplerService.ResetStaplerAsync(currentStaplerId.Value, token);
        }
    }

    /// <summary>
    /// Accepts only indices 0 through 4 and passes 0 as the third argument to PowerMotorAsync.
    /// </summary>
    private async Task ResetMotorAsync(int index, CancellationToken token)
    {
        if (index < 0 || index > 4)
        {
            throw new HardwareOperationException("Index must be between 0 and 4.");
        }

        await serialMicroController.PowerMotorAsync(index, token, 0);
        await Task.CompletedTask;
    }

    [SupportedOSPlatform("windows")]
    private async Task InternalPrintAndDeposit(IFormFile formFile, CancellationToken token)
    {
        var controllerStatus = await serialMicroController.QueryStatusAsync(2, token);
        logger?.LogInformation("Document pagini depuse {status.PaperSensors[2]}", controllerStatus?.PaperSensors[2]);
        // A null status, or paper sensor 2 reading 0, means nothing was deposited, so no motor
        // moves and no print happen.
        if (controllerStatus == null || controllerStatus.PaperSensors[2] == 0)
        {
            throw new HardwareOperationException("Nu s-a depus niciun document!");
        }

        token.ThrowIfCancellationRequested();
        await SendMotorWithDelayAsync(1, MotorDestinations.Normal, token);
        await SendMotorWithDelayAsync(2, MotorDestinations.Deposit, token);
        await SendMotorWithDelayAsync(2, MotorDestinations.Normal, token);
        token.ThrowIfCancellationRequested();
        // Cleared before printing so that WaitPrintedPagesToGoOverSensor compares against this
        // job's sheets only.
        await serialMicroController.ResetPaperCounterAsync(token);

        var printResult = await printService.PrintPdfAsync(formFile, deviceConfigurationOptions.LaserPrinterName, token);
        // Uses the same "Error" prefix check as PrintDocumentAsync. After this reset, the catch in
        // PrintAndDepositAsync runs ResetMechanicsAsync a second time.
        if (printResult.Value.StartsWith("Error"))
        {
            await ResetMechanicsAsync(token);
            throw new HardwareOperationException($"Failed to print {printResult}");
        }

        var printedPagesCount = printResult.Key;
        logger?.LogWarning("Numarul de foi printate:{printedPagesCount}", printedPagesCount);

        // Wait for pages to go over sensor.
        await WaitPrintedPagesToGoOverSensor(printedPagesCount, token);
        await SendMotorWithDelayAsync(2, MotorDestinations.Open, token);
        token.ThrowIfCancellationRequested();
        await SendMotorWithDelayAsync(3, MotorDestinations.Open, token);
        token.ThrowIfCancellationRequested();
        // ShakeIt returns the round in which the sheets passed, or the page count if they never
        // did. For 3 pages, a pass in the second round returns 1 and the job continues, while no
        // pass returns 3 and throws. A 0-page print returns 0 and so always throws here.
        var shakeRounds = await ShakeIt(printedPagesCount, token);
        if (shakeRounds >= printedPagesCount)
        {
            await Task.Run(async () =>
            {
                await cmsInteractionService.SendNotification(PrinterNotifications.PrintFailureStatus,
                    PrinterNotifications.MissingFilesMessage);
            }, token);
            throw new HardwareOperationException("Nu toate foile au ajust la capsator!");
        }

        // The stapler is powered and its activation count incremented. After 3.5 s, motor 4 opens
        // to push the stack out, and a false result from the sensor 3 wait is treated as a jam.
        await serialMicroController.PowerStaplerAsync(true, token);
        await staplerService.IncrementStaplerActivationsAsync(token);
        await Task.Delay(3500, token);
        await SendMotorWithDelayAsync(4, MotorDestinations.Open, token);
        var paperStatusChangeSuccess = await serialMicroController.WaitForPaperStatusChangeAsync(3, false, token);
        if (!paperStatusChangeSuccess)
        {
            await Task.Run(async () =>
            {
                await cmsInteractionService.SendNotification(PrinterNotifications.PrintFailureStatus,
                    PrinterNotifications.StaplerJamedFilesMessage);
            }, token);
            throw new HardwareOperationException("Foile sunt blocate la capsator!");
        }

        // Returns motors 4 and 3 to Normal, switches the stapler off, and runs the power calls for
        // motors 2 to 4; motors 0 and 1 are not included here.
        await SendMotorWithDelayAsync(4, MotorDestinations.Normal, token);
        await SendMotorWithDelayAsync(3, MotorDestinations.Normal, token);
        await serialMicroController.PowerStaplerAsync(false, token);
        await serialMicroController.PowerMotorAsync(2, token);
        await serialMicroController.PowerMotorAsync(3, token);
        await serialMicroController.PowerMotorAsync(4, token);
    }

    /// <summary>
    /// Each round swings motor 2 from Deposit to Open and waits 1 s. Sensor 2 reading empty while
    /// sensor 3 is occupied means the sheets have passed, so motor 4 returns to Normal and the loop
    /// stops. Otherwise motor 2 goes back to Normal and motor 4 jogs through Deposit and Normal
    /// before the next round.
    /// </summary>
    private async Task<int> ShakeIt(int shakingCount, CancellationToken token)
    {
        var i = 0;
        for (; i < shakingCount; i++)
        {
            logger?.LogInformation("Se scutura a {i+1}- a data", i + 1);
            await SendMotorWithDelayAsync(2, MotorDestinations.Deposit, token);
            await SendMotorWithDelayAsync(2, MotorDestinations.Open, token);
            await Task.Delay(1000, token);
            var controllerStatus = await serialMicroController.QueryStatusAsync(2, token);
            logger?.LogInformation("In bucla de la capsator {controllerStatus?.PaperSensors[2]} {controllerStatus?.PaperSensors[3]}", controllerStatus?.PaperSensors[2], controllerStatus?.PaperSensors[3]);
            if (controllerStatus?.PaperSensors[2] == 0 && controllerStatus?.PaperSensors[3] != 0)
            {
                logger?.LogInformation("Au trecut toate foile de bucla de la capsator");
                await SendMotorWithDelayAsync(4, MotorDestinations.Normal, token);
                await Task.Delay(1000, token);
                break;
            }

            await SendMotorWithDelayAsync(2, MotorDestinations.Normal, token);
            await Task.Delay(1000, token);
            await SendMotorWithDelayAsync(4, MotorDestinations.Deposit, token);
            await Task.Delay(500, token);
            await SendMotorWithDelayAsync(4, MotorDestinations.Normal, token);
            await Task.Delay(500, token);
        }

        // On a break this is the zero-based index of the successful round; without one it equals
        // shakingCount.
        return i;
    }

    /// <summary>
    /// Polls every 500 ms until PageCounter reaches the printed count, then waits 5 s
    /// for the last sheet to settle. The 120 s limit is linked to the caller's token, and a timeout
    /// surfaces as an OperationCanceledException from the delay.
    /// </summary>
    private async Task WaitPrintedPagesToGoOverSensor(int printedPagesCount, CancellationToken token)
    {
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(token);
        cts.CancelAfter(TimeSpan.FromSeconds(120));
        while (!cts.Token.IsCancellationRequested)
        {
            var currentControllerStatus = await serialMicroController.QueryStatusAsync(2, cts.Token);
   logger?.LogInformation("Numarul de pagini trecute pe la sensor:{currentControllerStatus.PageCounter}", currentControllerStatus.PageCounter);
            // For a job of 0 pages this is true on the first poll, so only the 5 s settle wait
            // runs.
            if (currentControllerStatus!.PageCounter >= printedPagesCount)
            {
                await Task.Delay(5000, cts.Token);
                break;
            }

            await Task.Delay(500, cts.Token);
        }
    }
}
