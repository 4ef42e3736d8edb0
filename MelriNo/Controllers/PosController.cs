/*
 * Exposes two authenticated POST endpoints under the Machine route: one runs a POS card payment
 * for a voucher, and one fetches the stored payment result for a voucher. Each runs through the
 * operation handler with a 90-second limit and this controller's linked cancellation token. Each
 * returns a PosResult that pairs the terminal response with a newly generated machine code.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using MelviTec.AplicationCore.Contracts;
using MelviTec.Domain.Entities;
using System.Runtime.Versioning;

namespace MelriNo.Controllers;

[Authorize]
[ApiController]
[Route("Machine")]
public class PosController(
    ILogger<PosController> logger,
    IOperationHandler operationHandler,
    IPosPaymentService posPaymentService,
    ICmsInteractionService cmsInteractionService
    ) : ControllerBase
{
    private readonly Microsoft.Extensions.Logging.ILogger<PosController> logger = logger;
    private readonly IOperationHandler operationHandler = operationHandler;
    private readonly IPosPaymentService posPaymentService = posPaymentService;
    private readonly ICmsInteractionService cmsInteractionService = cmsInteractionService;
    /// <summary>
    /// Linked to MachineController's source, so StopAllOperations cancels the running operation.
    /// </summary>
    private readonly CancellationTokenSource cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(MachineController.TokenSource.Token);

    /// <summary>
    /// This marks only this action as Windows-only for the platform analyzer. PayWithPos carries no
    /// such attribute.
    /// </summary>
    [SupportedOSPlatform("windows")]
    [HttpPost("[action]")]
    public async Task<ApiResult<PosResult>> GetPosPaymentResult(string voucherNumber)
    {
        // The object initializer awaits the stored-payment lookup first and then generates the
        // machine code. If the lookup throws, no machine code is generated.
        return await operationHandler.ExecuteAsync<PosResult, PosController>(
            async () => new PosResult()
            {
                PosResponse = await posPaymentService.GetStoredPaymentAsync(voucherNumber, cancellationTokenSource.Token),
                MachineCode = await cmsInteractionService.GenerateMachineCodeAsync()
            },
            logger,
            "Pos",
            TimeSpan.FromSeconds(90),
            cancellationTokenSource.Token);
    }

    [HttpPost("[action]")]
    public async Task<ApiResult<PosResult>> PayWithPos(decimal amount, string voucherNumber)
    {
        // The amount and voucher go straight to the payment service along with the fixed value
        // 946. The same token is passed to both the payment call and the handler, so cancelling
        // the machine source can reach the terminal exchange itself.
        return await operationHandler.ExecuteAsync<PosResult, PosController>(
            async () => new PosResult()
            {
                PosResponse = await posPaymentService.PayWithPosAsync(amount, voucherNumber, 946 , cancellationTokenSource.Token),
                MachineCode = await cmsInteractionService.GenerateMachineCodeAsync()

            },
            logger,
            "Pos",
            TimeSpan.FromSeconds(90),
            cancellationTokenSource.Token);
    }  
}
