/*
 * Quartz job that, on each run, fetches the machine code, then pings and loads config through the
 * admin service, and logs completion.
 */
using Quartz;
using SelfService.Services;
using SelfService.Services.Abstraction;

namespace SelfService.Quartz;

internal class PingJob : IJob
{
    private readonly ILogger<PingJob> _logger;
    private readonly AdminService _adminService;
    private readonly IMachineService _machineService;
    

    public PingJob(AdminService adminService, ILogger<PingJob> logger, IMachineService machineService)
    {
        _adminService = adminService;
        _logger = logger;
        _machineService = machineService;
    }

    public async Task Execute(IJobExecutionContext context)
    {
        // When the admin service is null, all three calls are skipped, but completion is still
        // logged.
        if (this._adminService != null)
        {
            // Each call finishes before the next starts; an exception stops the remaining calls
            // and the log line.
            await _machineService.GetMachineCode();
            await _adminService.Ping();
            await _adminService.GetConfig();
        }

        _logger.LogInformation("Ping and config Job executed");
    }
}
