/*
 * A Hangfire job that logs a line and then asks the CMS service to send the machine status.
 */
using Microsoft.Extensions.Logging;
using MelviTec.AplicationCore.Contracts;

using Hangfire;

namespace MelviTec.Infrastructure.Workers;

public class MachineStatusUpdateWorker : IMachineStatusUpdateWorker
{
    private readonly ILogger<MachineStatusUpdateWorker> logger;
    private readonly ICmsInteractionService cmsService;

    public MachineStatusUpdateWorker(ILogger<MachineStatusUpdateWorker> logger, ICmsInteractionService cmsService)
    {
        this.logger = logger;
        this.cmsService = cmsService;
    }

    /// <summary>
    /// When the job fails, Hangfire retries it up to three times, waiting 60 seconds, then one
    /// hour, then four hours.
    /// </summary>
    [AutomaticRetry(Attempts = 3, DelaysInSeconds = [60, 3600, 14400])]
    public async Task StatusUpdateJob()
    {
        logger.LogInformation("Sending status update");
        await cmsService.SendMachineStatus();
    }
}
