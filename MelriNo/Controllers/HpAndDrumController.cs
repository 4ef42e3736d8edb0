/*
 * Exposes POST endpoints under Machine/ that drive a document deposit device through
 * IHpAndDrumService: opening and closing the deposit door, printing a PDF, printing and depositing
 * it, resetting the mechanics and reading the depth sensor. Most actions pass the service call to
 * operationHandler.ExecuteAsync with the label "HpAndDrum", a 120-second span and the token of a
 * per-request source linked to MachineController's static source. PrintAndDeposit measures the
 * depth before and after the job, maps each reading to a fill status, and notifies the CMS service
 * only when that status changed.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using MelviTec.Domain.ConfigurationOptions;
using MelviTec.Domain.Entities;
using MelviTec.AplicationCore.Contracts;
using MelviTec.Domain.Exceptions;
using System.ComponentModel.DataAnnotations;
using MelviTec.Domain.Constants.Notifications;

namespace MelriNo.Controllers
{
    /// <summary>
    /// Every action requires an authenticated caller; ServiceCollectionExtensions registers an
    /// X-API-KEY header scheme for this, but only when the configured key is non-empty.
    /// </summary>
    [Authorize]
    [ApiController]
    [Route("Machine")]
    public class HpAndDrumController : ControllerBase
    {
        /// <summary>
        /// Its token is passed both to each service call and to the operation handler.
        /// </summary>
        private readonly CancellationTokenSource cancellationTokenSource;
        private readonly ILogger<HpAndDrumController> logger;
        private readonly IOperationHandler operationHandler;
        private readonly IHpAndDrumService hpAndDrumService;
        private readonly ICmsInteractionService cmsInteractionService;
        /// <summary>
        /// Holds the DeviceConfiguration values read from IOptions when the controller is built,
        /// including the sensor flag and the two depth thresholds.
        /// </summary>
        private readonly DeviceConfigurationOptions deviceConfigurationOptions;

        #region Constructors

        public HpAndDrumController(
            ILogger<HpAndDrumController> logger, 
            IOperationHandler operationHandler,
            IHpAndDrumService hpAndDrumService,
            IOptions<DeviceConfigurationOptions> deviceConfigurationOptions,
            ICmsInteractionService cmsInteractionService)
        {
            // A new source is made per request because controllers are created per request; it is
            // linked to MachineController's source, so StopAllOperations cancels the running work.
            cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(MachineController.TokenSource.Token);
            this.logger = logger;
            this.operationHandler = operationHandler;
            this.hpAndDrumService = hpAndDrumService;
            this.cmsInteractionService = cmsInteractionService;
            this.deviceConfigurationOptions = deviceConfigurationOptions.Value;
        }
        #endregion

        #region Requests Methods

        /// <summary>
        /// The routes combine to POST Machine/OpenDepositDoor, and the other actions follow the
        /// same pattern; the delegate forwards the linked token, so cancellation reaches the
        /// service call.
        /// </summary>
        [HttpPost("[action]")]
        public async Task<ApiResult> OpenDepositDoor() 
        {
            return await operationHandler.ExecuteAsync<HpAndDrumController>(
                async () => await hpAndDrumService.OpenDepositDoorAsync(cancellationTokenSource.Token),
                logger,
                "HpAndDrum",
                TimeSpan.FromSeconds(120),
                cancellationTokenSource.Token,
                nameof(OpenDepositDoor));
        }

        [HttpPost("[action]")]
        public async Task<ApiResult> CloseDepositDoor()
        {
            return await operationHandler.ExecuteAsync<HpAndDrumController>(
                async () => await hpAndDrumService.CloseDepositDoorAsync(cancellationTokenSource.Token),
                logger,
                "HpAndDrum",
                TimeSpan.FromSeconds(120),
                cancellationTokenSource.Token,
                nameof(CloseDepositDoor));
        }

        [HttpPost("[action]")]
        public async Task<ApiResult> PrintDocument(IFormFile file)
        {
            return await operationHandler.ExecuteAsync<HpAndDrumController>(
                async () =>
                {
                    // The check ignores case and looks only at the end of the name, so report.PDF
                    // passes and report.docx throws ValidationException inside the delegate before
                    // the printer service is called.
                    if (!file.FileName.ToLower().EndsWith("pdf")) throw new ValidationException($"Expecting PDF file");

                    await hpAndDrumService.PrintDocumentAsync(file, cancellationTokenSource.Token);
                },
                logger,
                "HpAndDrum",
                TimeSpan.FromSeconds(120),
                cancellationTokenSource.Token,
                nameof(PrintDocument));
        }

        [HttpPost("[action]")]
        public async Task<ApiResult> PrintAndDeposit(IFormFile file)
        {
            // Unlike the other actions, this delegate builds its own ApiResult, so it is declared
            // as a Func<Task<ApiResult>>.
            Func<Task<ApiResult>> printAndDeposit = async () =>
            {
                if (!file.FileName.ToLower().EndsWith("pdf"))
                           throw new ValidationException($"Expecting PDF file");

                // The depth is read even when IsDepthSensorAvailable is false; then the reading
                // only feeds the before/after comparison, because the block below needs the flag.
                int depthMm = await hpAndDrumService.MeasureDocumentDepthMmAsync(cancellationTokenSource.Token);
                var fillStatusBefore = DetermineFillStatus(depthMm);

                if (deviceConfigurationOptions.IsDepthSensorAvailable && fillStatusBefore == FillNotification.Full)
                {
                    throw new SoftwareOperationException("Cannot print document because document deposit is full.");
                }

                await hpAndDrumService.PrintAndDepositAsync(file, cancellationTokenSource.Token);

                // Measuring again after the job shows whether this deposit changed the fill
                // status; for example, Almost before and Full after sends the Full notification,
                // while Normal both times sends nothing.
                depthMm = await hpAndDrumService.MeasureDocumentDepthMmAsync(cancellationTokenSource.Token);
                var fillStatusAfter = DetermineFillStatus(depthMm);
                     
                if (fillStatusBefore != fillStatusAfter)
                {
                    await cmsInteractionService.SendNotification(fillStatusAfter);
                }

                return new ApiResult
                {
                    IsSuccess = true,
                    ErrorMessage = string.Empty
                };
              
            };

            return await operationHandler.ExecuteAsync<HpAndDrumController>(
            printAndDeposit,
            logger,
            "HpAndDrum",
            TimeSpan.FromSeconds(120),
            cancellationTokenSource.Token,
            nameof(PrintAndDeposit));
        }

        [HttpPost("[action]")]
        public async Task<ApiResult> ResetMechanics()
        {
            return await operationHandler.ExecuteAsync<HpAndDrumController>(
                async () => await hpAndDrumService.ResetMechanicsAsync(cancellationTokenSource.Token),
                logger,
                "HpAndDrum",
                TimeSpan.FromSeconds(120),
                cancellationTokenSource.Token,
                nameof(ResetMechanics));
        }

        /// <summary>
        /// Calls the service directly rather than through operationHandler, and returns the flag
        /// next to the raw reading, e.g. { isAvailable: true, depth: 42 }, whatever the flag says.
        /// </summary>
        [HttpPost("[action]")]
        public async Task<IActionResult> MeasureDocumentDepth()
        {
            bool isAvailable = deviceConfigurationOptions.IsDepthSensorAvailable;
            int depth = await hpAndDrumService.MeasureDocumentDepthMmAsync(cancellationTokenSource.Token);
            return Ok(new
            {
                IsAvailable = isAvailable,
                Depth = depth
            });
        }
        /// <summary>
        /// Smaller depths count as fuller, and the block threshold is checked first. With
        /// DepthBlockThreshold 20 and DepthWarningThreshold 50, a depth of 15 gives Full, 30 gives
        /// Almost and 50 gives Normal, since both comparisons are strict.
        /// </summary>
        private string DetermineFillStatus(int depthMm)
        {
            if (depthMm < deviceConfigurationOptions.DepthBlockThreshold) return FillNotification.Full;
            if (depthMm < deviceConfigurationOptions.DepthWarningThreshold) return FillNotification.Almost;

            return FillNotification.Normal;
        }
        #endregion


    }
}
