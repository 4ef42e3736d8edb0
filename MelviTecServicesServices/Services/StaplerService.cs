/*
 * Keeps a stapler activation count in stapler.json in the application base directory. Each call
 * reads and deserialises the whole file, and each change rewrites it whole. A missing file makes
 * the read throw. A file holding JSON null makes the count read as 0 and makes increment and reset
 * do nothing.
 */
using Microsoft.Extensions.Logging;
using MelviTec.AplicationCore.Contracts;
using MelviTec.Domain.Entities;
using System.Text.Json;

namespace MelviTec.Services.Services;

public class StaplerService : IStaplerService
{
    private readonly ILogger<StaplerService> logger;
    private readonly string StaplerConfigurationFilename = "stapler.json";

    public StaplerService(ILogger<StaplerService> logger)
    {
        this.logger = logger;
    }

    public async Task<bool> IsLevelReachedAsync(int current, int checklevel, CancellationToken cancellationToken)
    {
        // The delay only makes the method asynchronous and lets a cancelled token throw; 100
        // against a level of 100 counts as reached.
        await Task.Delay(1, cancellationToken);

        return current >= checklevel;
    }

    public async Task<int> GetCurrentStaplerActivationsAsync(CancellationToken cancellationToken)
    {
        var config = await GetStaplerConfigAsync(cancellationToken);

        return config?.Count ?? 0;
    }

    public async Task IncrementStaplerActivationsAsync(CancellationToken cancellationToken)
    {
        var config = await GetStaplerConfigAsync(cancellationToken);

        if (config != null)
        {
            config.Count++;
            await WriteToConfigFileAsync(config, cancellationToken);
        }
    }

    /// <summary>
    /// Runs once per reset id: if the stored Reset already equals cmsReset nothing is written, so
    /// repeating an id keeps the count.
    /// </summary>
    public async Task ResetStaplerAsync(Guid cmsReset, CancellationToken cancellationToken)
    {
        var config = await GetStaplerConfigAsync(cancellationToken);

        if (config != null && config.Reset != cmsReset)
        {
            config = new StaplerConfig { Count = 0, Reset = cmsReset };
            await WriteToConfigFileAsync(config, cancellationToken);

            logger.LogInformation("Stapler count reset");
        }
    }

    #region private methods
    private async Task WriteToConfigFileAsync(StaplerConfig staplerConfig, CancellationToken cancellationToken)
    {
        var json = JsonSerializer.Serialize(staplerConfig);
        await File.WriteAllTextAsync(GetStaplerConfigPath(), json, cancellationToken);
    }

    private string GetStaplerConfigPath()
    {
        // Resolved against the application base directory, not the working directory.
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, this.StaplerConfigurationFilename);
    }

    private async Task<StaplerConfig?> GetStaplerConfigAsync(CancellationToken cancellationToken)
    {
        var json = await File.ReadAllTextAsync(GetStaplerConfigPath(), cancellationToken);
        return JsonSerializer.Deserialize<StaplerConfig?>(json);
    }
    #endregion
}
