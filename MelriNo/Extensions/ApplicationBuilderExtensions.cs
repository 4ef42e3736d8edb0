/*
 * Schedules the machine status job in Hangfire when the app starts. The recurring job
 * "MachineStatus" is added or replaced with the cron from MachineSettings, and one run is enqueued
 * right away so the status is updated without waiting for the first cron slot. It needs the
 * Hangfire services that AddHanfireServices registers.
 */
using Hangfire;
using Hangfire.Common;
using Microsoft.Extensions.Options;
using MelviTec.Domain.ConfigurationOptions;
using MelviTec.AplicationCore.Contracts;
namespace MelriNo.Extensions
{
    public static class ApplicationBuilderExtensions
    {
        public static IApplicationBuilder StartHangfireJobs(
          this IApplicationBuilder app)
        {
            var services = app.ApplicationServices;
            var settings = services.GetRequiredService<IOptions<MachineSettingsOptions>>().Value;
            var recurringJobManager = services.GetRequiredService<IRecurringJobManager>();
            var logger = services.GetRequiredService<ILogger<Program>>();

            // AddOrUpdate is keyed on the id, so each start replaces the schedule instead of
            // adding another job.
            recurringJobManager.AddOrUpdate(
                "MachineStatus",
                Job.FromExpression<IMachineStatusUpdateWorker>(
                    x => x.StatusUpdateJob()),
                settings.MachineStatusCron);

            var jobId = BackgroundJob.Enqueue<IMachineStatusUpdateWorker>(
                 x => x.StatusUpdateJob());

            logger.LogInformation(
                "Machine status job scheduled with cron: {Cron} and triggered at startup with job ID: {JobId}",
                settings.MachineStatusCron,
                jobId);

            return app;
        }
    }
}
