/*
 * Lets a SemaphoreSlim be held through a using block: LockAsync waits for a slot and returns a
 * handle whose Dispose releases that slot.
 */
namespace MelviTec.Infrastructure.Extensions;

public static class SemaphoreSlimExtensions
{
    public static async Task<IDisposable> LockAsync(this SemaphoreSlim semaphore, CancellationToken cancellationToken)
    {
        // If the token is cancelled while waiting, WaitAsync throws and no handle is returned, so
        // nothing is later released.
        await semaphore.WaitAsync(cancellationToken);
        return new SemaphoreReleaser(semaphore);
    }

    private class SemaphoreReleaser : IDisposable
    {
        private readonly SemaphoreSlim semaphore;

        public SemaphoreReleaser(SemaphoreSlim semaphore)
        {
            this.semaphore = semaphore;
        }

        /// <summary>
        /// Each Dispose call releases once, so the handle should be disposed exactly once.
        /// </summary>
        public void Dispose() => semaphore.Release();
    }
}
