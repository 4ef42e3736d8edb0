using HardwareAccess.Domain;
using HardwareAccess.Exceptions;
using HardwareAccess.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using MelviTec;
using MelviTec.DataTransfer;
using MelriNo.DataTransfer;
using MelriNo.DataTransfer.Enum;
using MelriNo.Services;
using System.Runtime.CompilerServices;
using ErrorType = MelriNo.DataTransfer.Enum.ErrorType;

namespace MelriNo.Controllers
{
    [Authorize]
    [ApiController]
    [Route("[controller]")]
    public class MachineController : ControllerBase
    {
        /// <summary>
        /// Static so every request shares one source; StopAllOperations cancels it and swaps in a
        /// fresh one, so only operations that read the token before the swap are cancelled.
        /// </summary>
        private static CancellationTokenSource TokenSource = new();
        private readonly IMelviTec _melviTec;
        private readonly ILogger _logger;
        private readonly MachineSettings _settings;
        private readonly HardwareAccess.Domain.ApplicationPaths _appPaths;
        /// <summary>
        /// This lock is per controller instance, and ASP.NET Core creates a controller per request,
        /// so it does not serialize concurrent StopAllOperations calls across requests.
        /// </summary>
        private readonly object _stopAllLock = new object();
        private readonly CmsInteractionService _cmsService;

        public MachineController(IMelviTec melviTec,
            ILogger<MachineController> logger,
            MachineSettings settings,
            HardwareAccess.Domain.ApplicationPaths appPaths,
            CmsInteractionService cmsService)
        {
            _melviTec = melviTec;
            _logger = logger;
            _settings = settings;
            _appPaths = appPaths;
            _cmsService = cmsService;
        }

        [HttpGet("MachineCode")]
        public ActionResult<object> GetMachineCode()
        {
            return Ok(new { machineCode = _cmsService.GenerateMachineCode() });
        }

        [HttpPost("[action]")]
        public Task<ApiResult<FileScan[]>> ScanDocument()
        {
            return ExecuteOperation(async () =>
            {
                // The scan server is started before each scan request.
                Program.StartScanServer();
                return await _melviTec.ScanDocument(TokenSource.Token);
            });
        }

        [HttpPost("[action]")]
        public Task<ApiResult<ScanAndReadResult<IdentityCardData>>> ScanIdentityCard()
        {
            return ExecuteOperation(async () =>
            {
                Program.StartScanServer();
                var fileScan = await _melviTec.ScanIdentityCard(TokenSource.Token);
                var base64Encoding = Convert.ToBase64String(fileScan.Content);
                if (_settings.IsDevelopment)
                {
                    var service = new IdentityCardOcrService(_appPaths);
                    var identityCard = service.RunOcrOnBase64Image(base64Encoding);
                    return new ScanAndReadResult<IdentityCardData>
                    {
                        FileScan = fileScan,
                        ReadInformation = identityCard
                    };
                }

                var ocrService = new IdentityCardOcrService(_appPaths);
                var readInformation = ocrService.RunOcrOnBase64Image(base64Encoding);
                return new ScanAndReadResult<IdentityCardData>
                {
                    FileScan = fileScan,
                    ReadInformation = readInformation
                };
            });
        }

        [HttpPost("[action]")]
        public Task<ApiResult<PosResult>> GetPosPaymentResult(string voucherNumber)
        {
            return ExecuteOperation(async () =>
            {
                // Keeps the lambda asynchronous for ExecuteOperation, even though ReadPayment runs
                // synchronously.
                await Task.CompletedTask;

                var paymentResponse = _melviTec.ReadPayment(voucherNumber, TokenSource.Token);
                return new PosResult
                {
                    PosResponse = paymentResponse,
                    MachineCode = _cmsService.GenerateMachineCode()
                };
            });
        }

        [HttpPost("[action]")]
        public Task<ApiResult<PosResult>> PayWithPos(decimal amount, string voucherNumber)
        {
            return ExecuteOperation(async () =>
            {
                // 946 is passed through unchanged to the POS payment call.
                var paymentResponse = await _melviTec.PayWithPos(amount, voucherNumber, 946, TokenSource.Token);
                return new PosResult
                {
                    PosResponse = paymentResponse,
                    MachineCode = _cmsService.GenerateMachineCode()
                };
            });
        }

        [HttpPost("[action]")]
        public Task<ApiResult<FileScan>> ReadSignature()
        {
            return ExecuteOperation(async () => await _melviTec.ReadSignature(TokenSource.Token));
        }

        [HttpPost("[action]")]
        public Task<ApiResult> OpenDepositDoor()
        {
            return ExecuteOperation(async () => { await _melviTec.OpenDepositDoor(TokenSource.Token); });
        }

        [HttpPost("[action]")]
        public Task<ApiResult> CloseDepositDoor()
        {
            return ExecuteOperation(async () => { await _melviTec.CloseDepositDoor(TokenSource.Token); });
        }

        [HttpPost("[action]")]
        public Task<ApiResult> PrintDocument(IFormFile file)
        {
            return ExecuteOperation(async () =>
            {
                // Only the file name's ending is checked, case-insensitively; a null file fails
                // here and is reported as Unknown.
                if (!file.FileName.ToLower().EndsWith("pdf"))
                {
                    throw new ValidationException("Expecting PDF file");
                }

                using (var httpFileStream = file.OpenReadStream())
                {
                    await _melviTec.PrintDocument(httpFileStream, TokenSource.Token);
                }
            });
        }

        [HttpPost("[action]")]
        public Task<ApiResult> PrintAndDeposit(IFormFile file)
        {
            return ExecuteOperation(async () =>
            {
                if (!file.FileName.ToLower().EndsWith("pdf"))
                {
                    throw new ValidationException("Expecting PDF file");
                }

                using (var httpFileStream = file.OpenReadStream())
                {
                    // Depth is measured before printing so a Full deposit can be refused up front
                    // and the status change can be detected afterwards.
                    var depthMmBefore = _melviTec.MeasureDocumentDepthMm();
                    var fillStatusBefore = DetermineFillStatus(depthMmBefore);

                    // The Full check is skipped when the device has no depth sensor, since the
                    // reading is then not meaningful.
                    if (_settings.DeviceConfiguration.IsDepthSensorAvailable && fillStatusBefore == FillStatus.Full)
                        throw new SoftwareOperationException("Cannot print document because document deposit is full.");

                    await _melviTec.PrintAndDeposit(httpFileStream, TokenSource.Token);

                    var depthMmAfter = _melviTec.MeasureDocumentDepthMm();
                    var fillStatusAfter = DetermineFillStatus(depthMmAfter);

                    // The fill status is sent only when printing moved it into a different band,
                    // so unchanged levels produce no message.
                    if (fillStatusBefore != fillStatusAfter)
                    {
                        await _cmsService.SendFillStatus(fillStatusAfter);
                    }
                }
            });
        }

        /// <summary>
        /// These endpoints bypass ExecuteOperation, so exceptions propagate to the framework
        /// instead of being returned as an ErrorType.
        /// </summary>
        [HttpPost("[action]")]
        public void StartProximityTimer()
        {
            _melviTec.StartProximityTimer();
        }

        [HttpPost("[action]")]
        public void StopProximityTimer()
        {
            _melviTec.StopProximityTimer();
        }

        [HttpPost("[action]")]
        public PresenceState CheckProximityPresence()
        {
            // Makes ProximityMinimumChecks + 2 attempts, but any non-null reading returns at once;
            // only a null reading moves on to the next attempt.
            for (var i = 0; i < _settings.DeviceConfiguration.ProximityMinimumChecks + 2; ++i)
            {
                var proximityState = _melviTec.CheckProximityPresence();
                switch (proximityState)
                {
                    case true:
                        return PresenceState.Present;
                    case false:
                        return PresenceState.Absent;
                }
            }

            // Reached only when every attempt returned null.
            return PresenceState.Undefined;
        }

        [HttpPost("[action]")]
        public IActionResult MeasureDocumentDepth()
        {
            var output = new
            {
                IsDepthSensorAvailable = _settings.DeviceConfiguration.IsDepthSensorAvailable,
                Depth = _melviTec.MeasureDocumentDepthMm()
            };

            return Ok(output);
        }

        [HttpPost("[action]")]
        public Task<ApiResult> ResetMechanics()
        {
            return ExecuteOperation(async () => { await _melviTec.ResetMechanics(TokenSource.Token); });
        }

        [HttpPost("[action]")]
        public void StopAllOperations()
        {
            lock (_stopAllLock)
            {
                // Cancel before replacing, so operations holding the old token see cancellation
                // while later requests get an uncancelled token.
                TokenSource.Cancel();
                TokenSource = new CancellationTokenSource();
            }
        }

        [HttpPost("[action]")]
        public Task TestStopMotor(int index)
        {
            // A zero TimeSpan means the turn-off command is sent without delay; this also bypasses
            // ExecuteOperation.
            return _melviTec.SendMotorWithDelay(index, MotorDestinations.TurnOff, new TimeSpan());
        }

        private FillStatus DetermineFillStatus(int depthMm)
        {
            // Smaller depth readings count as fuller here: below DepthWarningThreshold is Almost,
            // below DepthBlockThreshold is Full, otherwise Normal. With warning 50 and block 30, a
            // reading of 40 gives Almost and 20 also gives Almost, because the warning check runs
            // first.
            return depthMm < _settings.DeviceConfiguration.DepthWarningThreshold
                ? FillStatus.Almost
                : (depthMm < _settings.DeviceConfiguration.DepthBlockThreshold
                    ? FillStatus.Full
                    : FillStatus.Normal);
        }

        /// <summary>
        /// Runs a device operation and maps each known exception type to an ErrorType, logging it
        /// with the calling action's name. Callers always get an ApiResult rather than an
        /// exception; on failure Data is default.
        /// </summary>
        private async Task<ApiResult<T>> ExecuteOperation<T>(Func<Task<T>> handler,
            [CallerMemberName] string memberName = "Undefined")
        {
            ErrorType errorType;
            try
            {
                var handlerResponse = await handler();

                return new ApiResult<T>
                {
                    Data = handlerResponse,
                    Error = ErrorType.None,
                };
            }
            catch (ValidationException ex)
            {
                _logger.LogError(ex, "Validation exception has occurred in {Member}", memberName);
                errorType = ErrorType.Validation;
            }
            catch (SoftwareOperationException ex)
            {
                _logger.LogError(ex, "Software operation exception has occurred in {Member}", memberName);
                errorType = ErrorType.Operation;
            }
            catch (DeviceConfigurationException ex)
            {
                _logger.LogError(ex, "Device configuration exception has occurred in {Member}", memberName);
                errorType = ErrorType.DeviceConfiguration;
            }
            catch (HardwareOperationException ex)
            {
                _logger.LogError(ex, "Hardware operation exception has occurred in {Member}", memberName);
                errorType = ErrorType.HardwareOperation;
            }
            catch (DeviceFailureException ex)
            {
                _logger.LogError(ex, "Device failure exception has occurred in {Member}", memberName);
                errorType = ErrorType.DeviceFailure;
            }
            catch (OperationCanceledException ex)
            {
                _logger.LogError(ex, "Operation cancelled in {Member}", memberName);
                errorType = ErrorType.Canceled;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Unhandled exception has occurred in {Member}", memberName);
                errorType = ErrorType.Unknown;
            }

            return new ApiResult<T>
            {
                Data = default,
                Error = errorType,
            };
        }

        /// <summary>
        /// Same mapping as the generic overload, for operations that return no data.
        /// </summary>
        private async Task<ApiResult> ExecuteOperation(Func<Task> handler,
            [CallerMemberName] string memberName = "Undefined")
        {
            ErrorType errorType;
            try
            {
                await handler();
                return new ApiResult
                {
                    Error = ErrorType.None,
                };
            }
            catch (ValidationException ex)
            {
                _logger.LogError(ex, "Validation exception has occurred in {Member}", memberName);
                errorType = ErrorType.Validation;
            }
            catch (SoftwareOperationException ex)
            {
                _logger.LogError(ex, "Software operation exception has occurred in {Member}", memberName);
                errorType = ErrorType.Operation;
            }
            catch (DeviceConfigurationException ex)
            {
                _logger.LogError(ex, "Device configuration exception has occurred in {Member}", memberName);
                errorType = ErrorType.DeviceConfiguration;
            }
            catch (HardwareOperationException ex)
            {
                _logger.LogError(ex, "Hardware operation exception has occurred in {Member}", memberName);
                errorType = ErrorType.HardwareOperation;
            }
            catch (DeviceFailureException ex)
            {
                _logger.LogError(ex, "Device failure exception has occurred in {Member}", memberName);
                errorType = ErrorType.DeviceFailure;
            }
            catch (OperationCanceledException ex)
            {
                _logger.LogError(ex, "Operation cancelled in {Member}", memberName);
                errorType = ErrorType.Canceled;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Unhandled exception has occurred in {Member}", memberName);
                errorType = ErrorType.Unknown;
            }

            return new ApiResult
            {
                Error = errorType,
            };
        }
    }
}
