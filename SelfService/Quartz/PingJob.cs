using Quartz;
using SelfService.Services;
using SelfService.Services.Abstraction;

namespace SelfService.Quartz;

internal class PingJob : IJob
{
    private readonly ILogger<PingJob> _logger;
    private readonly AdminService _service;
    private readonly IMachineService _machineService;
    

    public PingJob(AdminService service, ILogger<PingJob> logger, IMachineService machineService)
    {
        _service = service;
        _logger = logger;
        _machineService = machineService;
    }

    /// <summary>
    /// Order matters: the machine code is fetched before pinging and loading config, which may rely
    /// on it.
    /// </summary>
    public async Task Execute(IJobExecutionContext context)
    {
        // Injected service is not expected to be null; when it is, the job only logs.
        if (this._service != null)
        {
            await _machineService.GetMachineCode();
            await _service.Ping();
            await _service.GetConfig();
        }

        // Logged even when the calls are skipped.
        _logger.LogInformation("Ping and config Job executed");
    }
}
