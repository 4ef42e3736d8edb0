/*
 * Quartz job whose run only logs a start message, through a trace-level Serilog logger it builds
 * itself.
 */
using Quartz;
using Serilog;

namespace SelfService.Quartz;

internal class PosPaymentSyncJob : IJob
{
    private readonly ILogger<PosPaymentSyncJob> _logger;

    public PosPaymentSyncJob()
    {
        // Each construction creates a new logger factory rather than reusing an injected logger.
        var factory = LoggerFactory.Create(loggingBuilder => { loggingBuilder.SetMinimumLevel(LogLevel.Trace); loggingBuilder.AddSerilog(); });

        _logger = factory.CreateLogger<PosPaymentSyncJob>();
    }

    public async Task Execute(IJobExecutionContext context)
    {
        _logger.LogInformation("Job started");
    }
}
