/*
 * A Hangfire job that logs and then awaits SendMachineStatus; an exception thrown there fails the
 * job, and the retry attribute then takes over.
 */
using Microsoft.Extensions.Logging;
using MelriNo.Services;

namespace MelriNo.Jobs;

internal class MachineStatusUpdateJobs
{
    private readonly ILogger<MachineStatusUpdateJobs> _logger;
    private readonly CmsInteractionService _cmsService;

    public MachineStatusUpdateJobs(ILogger<MachineStatusUpdateJobs> logger, CmsInteractionService cmsService)
    {
        _logger = logger;
        _cmsService = cmsService;
    }

    /// <summary>
    /// Allows up to three retries, 60 seconds, one hour and four hours after each failure in turn.
    /// </summary>
    [Hangfire.AutomaticRetry(Attempts = 3, DelaysInSeconds = new[] { 60, 60 * 60, 60 * 60 * 4 })]
    public async Task StatusUpdateJob()
    {
        _logger.LogInformation("Sending status update");
        await _cmsService.SendMachineStatus();
    }
}
