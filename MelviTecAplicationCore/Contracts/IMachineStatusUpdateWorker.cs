namespace MelviTec.AplicationCore.Contracts;

/// <summary>
/// The recurring job that reports the machine status to the CMS.
/// </summary>
public interface IMachineStatusUpdateWorker
{
    Task StatusUpdateJob();
}
