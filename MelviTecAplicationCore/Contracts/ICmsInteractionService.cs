namespace MelviTec.AplicationCore.Contracts;

/// <summary>
/// Talks to the CMS back-end: machine status, machine code, notifications and stapler resets.
/// </summary>
public interface ICmsInteractionService
{
    Task SendMachineStatus();

    Task<string> GenerateMachineCodeAsync();

    Task SendNotification(string status, string? message = null);

    /// <summary>
    /// The id of the stapler reset the CMS holds, or null when it has none.
    /// </summary>
    Task<Guid?> StaplerResetAsync(CancellationToken cancellationToken);
}
