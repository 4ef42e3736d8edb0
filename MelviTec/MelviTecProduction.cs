/*
 * Drives a kiosk's motors, stapler, scanner, card terminal and signature pad through injected
 * services, exposing each hardware action as an async method. Door, scan, payment, signature,
 * print and deposit operations go through LogLockAndExecute, which logs the call, refuses to start
 * while another operation is marked busy, and clears that mark when the handler ends. Motor moves
 * go through SendMotorWithDelay, which throws until InitBoard has set _isBoardInitialized, so
 * InitBoard must finish before any mechanical operation. A timer started by callers feeds
 * CheckProximityPresence, which debounces the presence sensors and raises ProximityStatusUpdate.
 * Printing loads a PDF and sends it to the configured laser queue on a dedicated STA thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using HardwareAccess;
using HardwareAccess.Domain;
using HardwareAccess.Exceptions;
using HardwareAccess.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using O2S.Components.PDFView4NET;
using O2S.Components.PDFView4NET.Printing;
using MelviTec.DataTransfer;
using MelviTec.Services;

namespace MelviTec
{
    internal class MelviTecProduction : IMelviTec
    {
        /// <summary>
        /// Default pause after every motor command in SendMotorWithDelay; InitBoard also waits this
        /// long after its first motor move before powering everything off.
        /// </summary>
        private static readonly TimeSpan DelayBetweenCommands = TimeSpan.FromSeconds(2);
        /// <summary>
        /// Process-wide flag set by the first constructor; any later construction throws, so the
        /// class must be registered as a singleton, and a second instance cannot be made even after
        /// the first is dropped.
        /// </summary>
        private static bool SingletonCreated = false;
        private const string PdfDocumentLicense = "YOUR-PDFVIEW4NET-SERIAL-NUMBER";

        private readonly DeviceConfiguration _deviceConfig;
        private readonly MicroControllerService _microController;
        private readonly PosPaymentService _paymentService;
        private readonly ScannerService _scannerService;
        private readonly ApplicationPaths _appPaths;
        private readonly ILogger<MelviTecProduction> _logger;
        private readonly SignaturePadService _signatureService;
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// Idle until StartProximityTimer gives it a due time and period; its callback runs
        /// CheckProximityPresence on a thread-pool thread.
        /// </summary>
        private readonly Timer _proximityTimer;        
        /// <summary>
        /// Set only at the end of InitBoard; until then SendMotorWithDelay throws before sending
        /// anything.
        /// </summary>
        private bool _isBoardInitialized;
        /// <summary>
        /// Debounce state for CheckProximityPresence: the number of consecutive readings that
        /// agreed with _proximityCheckValue. Both start at zero and false, so an initial empty
        /// reading already counts as the first of a run.
        /// </summary>
        private int _proximityCheckCount;
        private bool _proximityCheckValue;

        /// <summary>
        /// Length of the presence-sensor array in a default status object, used to size the buffer
        /// each reading is copied into; a reported array longer than this makes Array.CopyTo throw.
        /// </summary>
        private readonly int _presenceSensorCount = new MicroControllerStatus().PresenceSensors.Length;
        /// <summary>
        /// Held only while the busy flag is checked and set in LogLockAndExecute, not for the whole
        /// operation; _isBusy is what keeps a second operation out while the first is awaiting
        /// hardware.
        /// </summary>
        private readonly Mutex _operationLock = new Mutex();
        private bool _isBusy;

        public MelviTecProduction(DeviceConfiguration deviceConfig, SignaturePadService signatureService,
            IServiceProvider serviceProvider, MicroControllerService microControllerService, PosPaymentService paymentService, ScannerService scannerService, ApplicationPaths appPaths,
            ILogger<MelviTecProduction> logger)
        {
            // Locking on the type object makes the check and set of the static flag atomic when
            // two threads construct at once.
            lock (typeof(MelviTecProduction))
            {
                if (SingletonCreated)
                    throw new ApplicationException("Service implementing IMelviTec must be singleton.");
                SingletonCreated = true;
            }
            _deviceConfig = deviceConfig;
            _microController = microControllerService;
            _paymentService = paymentService;
            _scannerService = scannerService;
            _appPaths = appPaths;
            _logger = logger;
            _signatureService = signatureService;
            _serviceProvider = serviceProvider;
            // Makes legacy code-page encodings available through Encoding.GetEncoding for the
            // whole process; without it .NET Core only provides a few built-in encodings.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // Created without a due time, so the timer stays idle until StartProximityTimer is
            // called. A failed check is logged, as an exception on the timer thread would end the
            // process.
            _proximityTimer = new Timer(state =>
            {
                try { CheckProximityPresence(); }
                catch (Exception ex) { _logger.LogWarning(ex, "Proximity check failed."); }
            });
        }        

        public Task OpenScannerDoor(CancellationToken token) =>
            LogLockAndExecute(token, async logger =>
            {
                // Motor 0 goes to its sensitive limit, then the default two-second pause elapses
                // before the handler completes and the busy flag clears.
                await SendMotorWithDelay(0, MotorDestinations.SensitiveLimit);
            });

        public Task CloseScannerDoor(CancellationToken token) =>
            LogLockAndExecute(token, async logger =>
            {
                // Motor 0 goes to its hard limit, then every motor and the stapler are powered
                // off, the same shutdown sequence used by CloseDepositDoor, ResetMechanics and
                // InitBoard.
                await SendMotorWithDelay(0, MotorDestinations.HardLimit);
                _microController.PowerMotor(0, 0);
                _microController.PowerMotor(1, 0);
                _microController.PowerStapler(false);
                _microController.PowerMotor(2, 0);
                _microController.PowerMotor(3, 0);
                _microController.PowerMotor(4, 0);
            });

        public Task<FileScan[]> ScanDocument(CancellationToken token) =>
            LogLockAndExecute(token, async logger => await _scannerService.ScanFromDeviceAsync(Scanner.ScanType.AnyDocument));

        public Task<FileScan> ScanIdentityCard(CancellationToken token) =>
            LogLockAndExecute(token, async logger =>
            {
                var scanResult = await _scannerService.ScanFromDeviceAsync(Scanner.ScanType.IdentityCard);
                // First throws InvalidOperationException when the scanner returns an empty array,
                // so a scan with no image fails the operation instead of returning null.
                return scanResult.First();
            });

        public Task<PosPaymentResponse> PayWithPos(decimal decimalAmount, string voucherNumber, uint currencyCode,
            CancellationToken token)
        {
            // Converts to hundredths by multiplying by 100 and truncating toward zero: 12.345
            // becomes 1234, which the response turns back into 1234 / 100 = 12.34.
            long amount = (long) (decimalAmount * 100);
            return LogLockAndExecute(token, async logger =>
            {
                // The current local time in ticks is passed with the amount and currency; the
                // voucher number is not sent to the terminal but attached to the response
                // afterwards.
                var paymentResponse = await _paymentService.Pay(amount, DateTime.Now.Ticks, currencyCode);
                paymentResponse.VoucherNumber = voucherNumber;
                // The stored currency is the one sent to the terminal; only 946 has its ISO code
                // here.
                paymentResponse.Currency = (int) currencyCode;
                paymentResponse.CurrencyISO = currencyCode == 946 ? "RON" : null;
                // Save removes an earlier failed record with this voucher number before inserting,
                // and its unique index on VoucherNumber makes a second record for an already
                // successful voucher fail with HardwareAccessException; Get then reads the stored
                // record back by voucher.
                LiteDbService.Save(paymentResponse);
                var response = LiteDbService.Get(paymentResponse.VoucherNumber);
                // Most fields come from the record read back from storage, but the transaction
                // date is derived from the in-memory terminal response.
                return new PosPaymentResponse
                {
                    Result = response.Result,
                    RRN = response.TlvObject?.RRN,
                    IsContactless = response.TlvObject?.IsContactless,
                    ReceiptNumber = response.Receipt,
                    Operation = response.Operation,
                    Amount = (decimal) response.Amount.Value / 100,
                    CRN = response.CRN,
                    Message = response.Message,
                    TransactionDate = PosPaymentService.DateAndTimeToDateTime(paymentResponse),
                    Currency = response.Currency,
                    CurrencyISO = response.CurrencyISO
                };
            });
        }

        /// <summary>
        /// Reads the locally stored record for a voucher without taking the operation lock or
        /// contacting the terminal, so it can run while another operation is busy; the amount is
        /// converted back from hundredths, e.g. 2550 becomes 25.50.
        /// </summary>
        public PosPaymentResponse ReadPayment(string voucherNumber, CancellationToken token)
        {
            var response = LiteDbService.Get(voucherNumber);
            return new PosPaymentResponse
            {
                Result = response.Result,
                RRN = response.TlvObject?.RRN,
                IsContactless = response.TlvObject?.IsContactless,
                ReceiptNumber = response.Receipt,
                Operation = response.Operation,
                Amount = (decimal) response.Amount.Value / 100,
                CRN = response.CRN,
                Message = response.Message,
                TransactionDate = PosPaymentService.DateAndTimeToDateTime(response),
                Currency = response.Currency,
                CurrencyISO = response.CurrencyISO
            };
        }

        public Task<FileScan> ReadSignature(CancellationToken token) =>
            LogLockAndExecute(token, async logger =>
            {
                // The handler runs on whatever thread the pad service raises the event from;
                // setting this event ends the wait below, and fileScan is read only after WaitOne
                // returns.
                using var waitForSignature = new ManualResetEvent(false);
                FileScan fileScan = null;
                // The handler is added on every call and removed once this signature is read, so
                // only this call's handler reads the file.
                EventHandler<FileEventArgs> finishSigning = (sender, args) =>
                {
                    fileScan = new FileScan
                    {
                        FileName = new FileInfo(args.FilePath).Name,
                        Content = File.ReadAllBytes(args.FilePath)
                    };
                    waitForSignature.Set();
                };
                _signatureService.FinishSigningEvent += finishSigning;
                try
                {
                    // The pad screen is activated only after the handler is attached, so a
                    // signature finished quickly cannot raise the event before anyone listens.
                    _signatureService.ActivatePadScreen();
                    // WaitOne blocks a thread-pool thread rather than the caller; the wait ends
                    // only when the event fires, so the busy flag stays set until a signature file
                    // arrives.
                    await Task.Run(() => waitForSignature.WaitOne());
                }
                finally
                {
                    _signatureService.FinishSigningEvent -= finishSigning;
                }
                return fileScan;
            });

        // This method should always be run first.
        public async Task InitBoard()
        {
            // Every step in this method talks to the board directly through _microController,
            // because SendMotorWithDelay would refuse to run before _isBoardInitialized is set.
            _microController.InitSerial();
            _microController.ResetBoard();
            await Task.Delay(6000);         // Needed interval for board reset to do its job.
            try { _microController.Dummy(); } catch { /* Mainly to sync serial port reception buffer and nothing actually returns. */ }
            await Task.Delay(100);
            try { _microController.Dummy(); } catch { /* Mainly to sync serial port reception buffer and nothing actually returns. */ }
            await Task.Delay(100);
            // Only after the reset wait and the two sync calls is the board initialised and motor
            // 1 sent to its hard limit.
            _microController.InitBoard();
            _microController.SendMotorTo(1, MotorDestinations.HardLimit);
            await Task.Delay(DelayBetweenCommands); // 1,5sec is hard limit time, after that all motors are stopped.
            _microController.PowerMotor(0, 0); // Since MotorDestinations.HardLimit is considered motor 0 will be stopped even
            _microController.PowerMotor(1, 0); // before timeout. In cae something is wrong then there won't be overlapping commands.
            _microController.PowerStapler(false);
            _microController.PowerMotor(2, 0);
            _microController.PowerMotor(3, 0);
            _microController.PowerMotor(4, 0);
            // Set last, so if any step above throws, later motor commands stay blocked.
            _isBoardInitialized = true;
        }

        public Task OpenDepositDoor(CancellationToken token) =>
            LogLockAndExecute(token, async logger =>
            {
                // Motor 2 runs to its hard limit first so the paper sensors read a settled state;
                // if sensor 1, 2 or 3 reports paper, the operation stops with
                // HardwareOperationException before table motors 3 and 4 move.
                await SendMotorWithDelay(2, MotorDestinations.HardLimit);
                var status = _microController.QueryStatus(2);
                if (status.PaperSensors[2] != 0 || status.PaperSensors[1] != 0 || status.PaperSensors[3] != 0)
                {
                    throw new HardwareOperationException("Nu se poate incepe procesul.Verificati cuva!");
                }
                await SendMotorWithDelay(3, MotorDestinations.HardLimit);
                await Task.Delay(500); // Telescopic table needs a lil' bit of time to go down.
                await SendMotorWithDelay(4, MotorDestinations.HardLimit);
                await Task.Delay(500); // Telescopic table needs a lil' bit of time to go down.
                // Motor 2 is then left running forward and motor 1 sent to its sensitive limit,
                // with the default two-second pause after each command.
                await SendMotorWithDelay(2, MotorDestinations.UnlimitedForward);
                await SendMotorWithDelay(1, MotorDestinations.SensitiveLimit);
            });

        public Task CloseDepositDoor(CancellationToken token) =>
            LogLockAndExecute(token, async logger =>
            {
                await SendMotorWithDelay(1, MotorDestinations.HardLimit);
                _microController.PowerMotor(0, 0);
                _microController.PowerMotor(1, 0);
                _microController.PowerStapler(false);
                _microController.PowerMotor(2, 0);
                _microController.PowerMotor(3, 0);
                _microController.PowerMotor(4, 0);
            });

        public Task ResetMechanics(CancellationToken token) =>
            LogLockAndExecute(token, async logger =>
            {
                // Motors 1 and 2 are returned first, then a single status read decides the rest:
                // motor 3 moves only when sensors 1 and 2 both read 0, and motor 4 only when
                // sensor 3 reads 0.
                await SendMotorWithDelay(1, MotorDestinations.HardLimit);
                await SendMotorWithDelay(2, MotorDestinations.HardLimit);
                var status = _microController.QueryStatus(2);
                // With a null status, status?.PaperSensors[1] == 0 is false, so neither motor 3
                // nor motor 4 moves; all motors are still powered off below.
                if (status?.PaperSensors[1] == 0 && status?.PaperSensors[2] == 0)
                    await SendMotorWithDelay(3, MotorDestinations.HardLimit);
                if (status?.PaperSensors[3] == 0)
                    await SendMotorWithDelay(4, MotorDestinations.HardLimit);
                _microController.PowerMotor(0, 0);
                _microController.PowerMotor(1, 0);
                _microController.PowerStapler(false);
                _microController.PowerMotor(2, 0);
                _microController.PowerMotor(3, 0);
                _microController.PowerMotor(4, 0);
            });

        private Task ResetMotor(int index)
        {
            if (index < 0 || index > 4)
                throw new HardwareOperationException("Index must be between 0 and 4.");
            _microController.PowerMotor(index, 0);
            return Task.CompletedTask;
        }
        
        public Task PrintDocument(Stream pdfContent, CancellationToken token) =>
            LogLockAndExecute(token, async logger =>
            {
                await SendMotorWithDelay(2, MotorDestinations.HardLimit); // Timeouts of 1,5sec
                var status = _microController.QueryStatus(2);       // Check if Cave is not empty
                // Unlike ResetMechanics, a null status makes null != 0 true here, so a missing
                // reading is treated as a non-empty tray and printing is refused.
                if (status?.PaperSensors[2] != 0 || status?.PaperSensors[1] != 0)
                {
                    throw new HardwareOperationException("Cuva nu este goala!");
                }
                // Some papers may remain in the processing line because of the stapler, we should also watch out for that.
                string printerStatus = InternalPrintLaser(pdfContent, logger, token);
                await SendMotorWithDelay(3, MotorDestinations.HardLimit);               // 2sec timeout
                await SendMotorWithDelay(1, MotorDestinations.HardLimit);
                // A default token is passed, so cancellation does not interrupt this wait.
                bool paperPrintFinished = await _microController.WaitForPaperStatusChange(1, true, default);
                // Both the paper sensor and the queue status must succeed; otherwise the status
                // string is appended to the exception message.
                if (paperPrintFinished && printerStatus == PrintStatus.Success)
                {
                    await Task.Delay(1500);     // Worried about 2 layers of paper cauth in closing under-lid cam.
                    await SendMotorWithDelay(2, MotorDestinations.SensitiveLimit);
                    await SendMotorWithDelay(2, MotorDestinations.UnlimitedForward);
                    await SendMotorWithDelay(1, MotorDestinations.SensitiveLimit);
                } else
                {
                    throw new HardwareOperationException("Failed to print " + printerStatus);
                }
            });

        public Task PrintAndDeposit(Stream pdfContent, CancellationToken token) =>
            LogLockAndExecute(token, async logger =>
            {
                try
                {
                    await InternalPrintAndDeposit(pdfContent, logger, token);
                    // Motor 4 goes to its hard limit only after the whole print, staple and
                    // release sequence has succeeded.
                    await SendMotorWithDelay(4, MotorDestinations.HardLimit);
                }
                catch (OperationCanceledException)
                {
                    // Only cancellation is handled here: motor 2 is run forward and motor 1
                    // returned to its hard limit, then the cancellation is reported as
                    // HardwareOperationException. Any other exception propagates without these
                    // moves.
                    await SendMotorWithDelay(2, MotorDestinations.UnlimitedForward);
                    await SendMotorWithDelay(1, MotorDestinations.HardLimit);
                    throw new HardwareOperationException("Procesul a fost anulat!");
                }
            });

        /// <summary>
        /// Prints the PDF and staples it together with the papers already in the tray. Sensor 2
        /// must show deposited paper, and the page counter read before printing lets the polling
        /// loop tell when the printer has actually produced a page.
        /// </summary>
        private async Task InternalPrintAndDeposit(Stream pdfContent, ILogger logger, CancellationToken token)
        {
            var status = _microController.QueryStatus(2);
            logger.LogDebug(
                $"Inainte de verificare foi depuse {status?.PaperSensors[2]}");
            // A null status takes the else branch, so a missing reading is reported the same way
            // as no deposited document.
            if (status != null && status.PaperSensors[2] != 0) // Check to see if there are papers to process.
            {
                // The token is checked only at these points between steps; a running print job or
                // motor pause is not interrupted, and the OperationCanceledException raised here
                // is handled by PrintAndDeposit.
                token.ThrowIfCancellationRequested();
                await SendMotorWithDelay(1, MotorDestinations.HardLimit);
                var initialPageCounter = status.PageCounter;
                string printerStatus = InternalPrintLaser(pdfContent, logger, token);
                token.ThrowIfCancellationRequested();

                // Usually the master paper sensor would get active by now, but we must start it just to be safe.
                // Should the board fail to initiate the motor, hard timeout of 1,5 sec would be hit anyways.
                await SendMotorWithDelay(2, MotorDestinations.HardLimit); // Timeouts of 1,5sec
                token.ThrowIfCancellationRequested();
                // We must do a variable delay to cover PDFVW4 in slow print situations
                // and the motor conflict timeout of 2 sec.
                for (int i = 0; i < 15; i++)
                {
                    // Polls up to 15 times, 2 s apart, for the page counter to pass its value from
                    // before printing, then waits one more second. If it rises on the third query
                    // the wait is 2 + 2 + 1 = 5 s; if it never rises the loop ends after 30 s and
                    // the method carries on.
                    var printStatus = _microController.QueryStatus(2);
                    if (printStatus != null && printStatus.PageCounter > initialPageCounter)
                    {
                        await Task.Delay(1000);
                        break;
                    }
                    await Task.Delay(2000);             // Wait to see the variation in printer counter.                    
                }
                // Reached whether or not the counter moved; this sensor wait, together with the
                // print status, decides whether stapling begins.
                bool paperPrintFinished = await _microController.WaitForPaperStatusChange(1, true, default);
                if (paperPrintFinished && printerStatus == PrintStatus.Success)
                {
                    await SendMotorWithDelay(3, MotorDestinations.SensitiveLimit);          // 2 sec timeout
                    token.ThrowIfCancellationRequested();
                    // Handle what could happen with stapler.
                    int i;
                    // Each attempt nudges motor 2 and succeeds when sensor 2 is clear and sensor 3
                    // shows paper at the stapler. A failed attempt moves motor 2 to its hard limit
                    // and cycles lifter motor 4 forward and back; with the default pause per
                    // command it takes 2 + 1 + 2 + 1 + 2 + 0.5 + 2 + 0.5 = 11 s.
                    for (i = 0; i < 10; i++)
                    {                        
                        await SendMotorWithDelay(2, MotorDestinations.SensitiveLimit);             // 2 sec timeout
                        await Task.Delay(1000);                                             // Wait for papers to move
                        var clearStatus = _microController.QueryStatus(2);
                        logger.LogDebug(
                            $"In bucla de la capsator {clearStatus?.PaperSensors[2]} {clearStatus?.PaperSensors[3]}");
                        if (clearStatus?.PaperSensors[2] == 0 && clearStatus?.PaperSensors[3] != 0)
                        {
                            logger.LogDebug($"In bucla de la capsator OK");
                            await SendMotorWithDelay(4, MotorDestinations.HardLimit);           // Might not be necessary.
                            await Task.Delay(1000);                                             // Wait to be sure to go down
                            break;
                        }
                        else
                        {
                            await SendMotorWithDelay(2, MotorDestinations.HardLimit);           // 2 sec timeout
                            await Task.Delay(1000);                                             // Wait for papers to move
                            await SendMotorWithDelay(4, MotorDestinations.UnlimitedForward);    // Telescopic lifter must oscillate
                            await Task.Delay(500);                                              // Wait for up/down/up cycle to be made
                            await SendMotorWithDelay(4, MotorDestinations.HardLimit);           // Make the approximated cycle take exactly 1 second
                            await Task.Delay(500);                                              // Wait for lifter down action to be done
                        }
                    }
                    // i reaches 10 only when no attempt hit the break, because a successful
                    // attempt leaves the loop with i below 10.
                    if (i >= 10)
                    {
                        throw new HardwareOperationException("Nu toate foile au ajust la capsator!");
                    }
                    // The stapler is powered for a fixed 3.5 s, then lifter 4 goes to its
                    // sensitive limit, and sensor 3 must change to empty before the stapler and
                    // motors 2 to 4 are powered off; otherwise HardwareOperationException is
                    // thrown.
                    _microController.PowerStapler(true);                 // Power the stapler and wait for stapling action
                    await Task.Delay(3500);
                    await SendMotorWithDelay(4, MotorDestinations.SensitiveLimit);              // 2 sec timeout
                    bool papersLeftStapler = await _microController.WaitForPaperStatusChange(3, false, default);
                    if (papersLeftStapler)
                    {
                        _microController.PowerStapler(false);
                        _microController.PowerMotor(2, 0);
                        _microController.PowerMotor(3, 0);
                        _microController.PowerMotor(4, 0);
                    } else
                    {
                        throw new HardwareOperationException("Foile sunt blocate la capsator!");
                    }
                } else
                {
                    throw new HardwareOperationException("Failed to print " + printerStatus);
                }
            }
            else
            {
                throw new HardwareOperationException("Nu s-a depus niciun document!");
            }
        }

        /// <summary>
        /// Loads the whole PDF from the stream, prints it on a new STA thread as System.Printing
        /// expects, and blocks on Join, so the calling thread is held for the whole job. Returns
        /// the queue status string, or throws HardwareOperationException wrapping the exception
        /// captured on the print thread.
        /// </summary>
        private string InternalPrintLaser(Stream pdfContent, ILogger logger, CancellationToken token)
        {
            using var pdfDocument = new PDFDocument
            {
                SerialNumber = PdfDocumentLicense, PrerenderDocumentPages = false, IncrementalLoad = false
            };
            pdfDocument.Load(pdfContent);        
            Exception exception = null;
            string printStatus = "";
            // The lambda is async but contains no await, so all of its work finishes before the
            // thread ends; printStatus and exception are written there and read only after Join.
            Thread thread = new Thread(async () =>
            {
                try
                {
                    using var printServer = new PrintServer();
                    using var printQueue =
                        new PrintQueue(printServer, _deviceConfig.LaserPrinterName);
                        pdfDocument.Print(new PDFPrintSettings(printQueue));
                    // Read right after Print returns; callers compare it with PrintStatus.Success.
                    printStatus = PrintStatus.GetPrintQueueStatus(printQueue);
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, $"Printing exception!");
                    exception = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the process alive at exit.
            thread.IsBackground = true;         
            thread.Start();
            thread.Join();
            return exception == null ? printStatus : throw new HardwareOperationException("Printing exception!", exception);
        }

        public event Action<bool> ProximityStatusUpdate;

        /// <summary>
        /// A zero due time runs the first check at once, then one every ProximityCheckInterval;
        /// Timer.Change replaces any earlier schedule, so repeated starts do not stack, and
        /// StopProximityTimer disables both times.
        /// </summary>
        public void StartProximityTimer() =>
            _proximityTimer.Change(TimeSpan.Zero, _deviceConfig.ProximityCheckInterval);

        public void StopProximityTimer() => _proximityTimer.Change(Timeout.Infinite, Timeout.Infinite);

        /// <summary>
        /// Three readings are summed and divided with integer division, so the result truncates:
        /// readings of 10, 11 and 11 give 32 / 3 = 10 mm.
        /// </summary>
        public int MeasureDocumentDepthMm()
        {
            // Calculate the average of 3 readings
            int sum = 0;
            for (int i = 0; i < 3; i++)
            {
                sum += _microController.QueryStatus(2).DepthSensorMm;
            }
            return sum / 3;
        }

        /// <summary>
        /// Debounces the presence sensors: a reading counts as present when any sensor is above
        /// zero, and a value is returned and ProximityStatusUpdate raised only once
        /// ProximityMinimumChecks consecutive readings agree; otherwise it returns null. With a
        /// minimum of 3 and readings false, true, true, true, the first true resets the count to 1,
        /// the next makes 2, and the third reaches 3 and reports true.
        /// </summary>
        public bool? CheckProximityPresence()
        {
            _logger.LogDebug(
                $"Proximity algorithm: state={_proximityCheckValue}, count={_proximityCheckCount}");
            var presences = new int[_presenceSensorCount];
            _microController.QueryStatus(2).PresenceSensors.CopyTo(presences, 0);
            _logger.LogDebug($"Proximity sensors: {string.Join(", ", presences)}");
            var proximityCheck = presences.Any(it => it > 0);
            // The count is not capped, so while the state stays stable the event fires again on
            // every timer tick, not only on transitions.
            if (proximityCheck == _proximityCheckValue)
            {
                _proximityCheckCount++;
                if (_proximityCheckCount >= _deviceConfig.ProximityMinimumChecks)
                {
                    ProximityStatusUpdate?.Invoke(proximityCheck);
                    return proximityCheck;
                }

                return null;
            }

            // A change of state starts a new run with this reading counted as its first.
            _proximityCheckCount = 1;
            _proximityCheckValue = proximityCheck;
            return null;
        }
        
        // Call this method to unify all hardware related commands.
        // Motors need a cool-down time between commands so we have a constant delay.
        public async Task SendMotorWithDelay(int motorIndex, MotorDestinations destination, TimeSpan delay = default)
        {
            // Every motor move fails here until InitBoard has finished.
            if (!_isBoardInitialized)
                throw new HardwareOperationException(
                    "Must initialize microa-controller board before using mechanical equipment.");

            // TimeSpan.Zero equals default, so an explicit zero becomes the two-second pause;
            // shorter non-zero delays are used as given.
            if (delay == default) delay = DelayBetweenCommands;
            // The command is sent and the full delay then elapses regardless of when the motor
            // actually stops.
            _microController.SendMotorTo(motorIndex, destination);
            await Task.Delay(delay);
        }

        /// <summary>
        /// Runs one hardware operation under the busy flag and logs its start, completion or
        /// failure under the caller's member name, which CallerMemberName supplies. The logger is
        /// resolved from the service provider on each call.
        /// </summary>
        private async Task LogLockAndExecute(CancellationToken token, Func<ILogger, Task> handler,
            [CallerMemberName] string memberName = "Undefined")
        {
            var logger = _serviceProvider.GetRequiredService<ILogger<MelviTecProduction>>();
            logger.LogInformation($"Executing IMelviTec.{memberName} method.");
            bool lockResult = false;
            try
            {
                // WaitOne(0) tries the mutex without waiting; if it is held, or an operation is
                // already marked busy, the call throws at once instead of queueing. The mutex is
                // released before the first await, which matters because a Mutex must be released
                // by the thread that acquired it.
                lockResult = _operationLock.WaitOne(0);
                if (!lockResult || _isBusy)
                    throw new HardwareOperationException("Another operation is already in progress.");
                _isBusy = true;
            }
            finally
            {
                // Released only if acquired; a rejected call leaves _isBusy untouched, since that
                // flag belongs to the operation already running.
                if (lockResult) _operationLock.ReleaseMutex();
            }

            try
            {
                await handler(logger);
                logger.LogInformation($"Completed IMelviTec.{memberName} method.");
            }
            catch
            {
                logger.LogWarning($"Failed executing IMelviTec.{memberName} method.");
                throw;
            }
            finally
            {
                // Cleared after success, failure or cancellation alike, so one failed operation
                // does not lock out the next.
                _isBusy = false;
            }
        }

        /// <summary>
        /// Same gate and logging as the non-generic overload, except that the handler's result is
        /// returned after the completion log.
        /// </summary>
        private async Task<T> LogLockAndExecute<T>(CancellationToken token, Func<ILogger, Task<T>> handler,
            [CallerMemberName] string memberName = "Undefined")
        {
            var logger = _serviceProvider.GetRequiredService<ILogger<MelviTecProduction>>();
            logger.LogInformation($"Executing IMelviTec.{memberName} method.");
            bool lockResult = false;
            try
            {
                lockResult = _operationLock.WaitOne(0);
                if (!lockResult || _isBusy)
                    throw new HardwareOperationException("Another operation is already in progress.");
                _isBusy = true;
            }
            finally
            {
                if (lockResult) _operationLock.ReleaseMutex(); 
            }

            try
            {
                var result = await handler(logger);
                logger.LogInformation($"Completed IMelviTec.{memberName} method.");
                return result;
            }
            catch
            {
                logger.LogWarning($"Failed executing IMelviTec.{memberName} method.");
                throw;
            }
            finally
            {
                _isBusy = false;
            }
        }
    }
}
