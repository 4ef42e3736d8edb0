/*
 * Lets clients start and stop a proximity timer and ask whether someone stands in front of the
 * machine, passing all sensor work to the HP-and-drum service. The presence check retries reads
 * that return null and maps the first definite answer to a PresenceState, falling back to Unknown.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using MelviTec.AplicationCore.Contracts;
using MelviTec.Domain.ConfigurationOptions;
using MelviTec.Infrastructure.Enums;

namespace MelriNo.Controllers;

[Authorize]
[ApiController]
[Route("Machine")]
public class SensorController(IHpAndDrumService hpAndDrumService, IOptions<DeviceConfigurationOptions> deviceConfigurationOptions) : ControllerBase
{
    private readonly IHpAndDrumService hpAndDrumService = hpAndDrumService;
    /// <summary>
    /// The options value is read once when the controller is built, so the retry count is fixed for
    /// each instance.
    /// </summary>
    private readonly DeviceConfigurationOptions deviceConfigurationOptions = deviceConfigurationOptions.Value;
    /// <summary>
    /// Because this is linked to MachineController.TokenSource, cancelling that source also cancels
    /// any pending proximity reads.
    /// </summary>
    private readonly CancellationTokenSource cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(MachineController.TokenSource.Token);

    [HttpPost("[action]")]
    public void StartProximityTimer()
    {
        hpAndDrumService.StartProximityTimer();
    }

    [HttpPost("[action]")]
    public void StopProximityTimer()
    {
        hpAndDrumService.StopProximityTimer();
    }

    [HttpPost("[action]")]
    public async Task<PresenceState> CheckProximityPresence()
    {
        // read proximity up to ProximityMinimumChecks + 2 times, until it reports whether someone is in front of the machine
        for (int i = 0; i < deviceConfigurationOptions.ProximityMinimumChecks + 2; i++)
        {
            bool? userPresence = await hpAndDrumService.CheckProximityPresence(cancellationTokenSource.Token);

            // With ProximityMinimumChecks set to 3, up to 5 reads happen. Two null results
            // followed by true returns Present on the third read.
            if (userPresence is not null)
                return userPresence.GetValueOrDefault() ? PresenceState.Present : PresenceState.NonPresent;
        }

        // This is reached only when every read returned null, or when ProximityMinimumChecks + 2
        // is zero or less, so that no read happens at all.
        return PresenceState.Unknown;
    }
}
