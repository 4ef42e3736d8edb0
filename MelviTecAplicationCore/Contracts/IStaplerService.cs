namespace MelviTec.AplicationCore.Contracts;

/// <summary>
/// Counts stapler activations in stapler.json and resets them when the CMS reports a new reset.
/// </summary>
public interface IStaplerService
{
    Task<bool> IsLevelReachedAsync(int current, int checklevel, CancellationToken cancellationToken);

    Task<int> GetCurrentStaplerActivationsAsync(CancellationToken cancellationToken);

    Task IncrementStaplerActivationsAsync(CancellationToken cancellationToken);

    Task ResetStaplerAsync(Guid cmsReset, CancellationToken cancellationToken);
}
