/*
 * Exposes one authenticated POST endpoint, Machine/ReadSignature, which reads a signature from the
 * signature pad service and returns it as a FileScan wrapped in ApiResult. The read runs through
 * the operation handler with a 90-second limit and the cancellation token linked to
 * MachineController's source.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using MelviTec.AplicationCore.Contracts;
using MelviTec.Domain.Entities;
using MelviTec.Domain.Entities.Scan;

namespace MelriNo.Controllers;

[Authorize]
[ApiController]
[Route("Machine")]
public class WacomSignaturePadController(   
    ILogger<WacomSignaturePadController> logger,
    IOperationHandler operationHandler,
    IModernSignaturePadService modernSignaturePadService) : ControllerBase
{
    private readonly Microsoft.Extensions.Logging.ILogger<WacomSignaturePadController> logger = logger;
    private readonly IOperationHandler operationHandler = operationHandler;
    private readonly IModernSignaturePadService modernSignaturePadService = modernSignaturePadService;
    /// <summary>
    /// Linked to MachineController's source, so StopAllOperations cancels the running operation.
    /// </summary>
    private readonly CancellationTokenSource cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(MachineController.TokenSource.Token);

    [HttpPost("[action]")]
    public async Task<ApiResult<FileScan>> ReadSignature()
    {

        // The "Wacom" label, the logger and the controller type are handed to the handler along
        // with the read delegate.
        return await operationHandler.ExecuteAsync<FileScan, WacomSignaturePadController>(
            async () =>
            {

                // ReadSignatureAsync receives no token, so only the operation handler gets the
                // linked cancellation token.
                return await modernSignaturePadService.ReadSignatureAsync();
            },
            logger,
            "Wacom",
            TimeSpan.FromSeconds(90),
            cancellationTokenSource.Token);
    }
}
