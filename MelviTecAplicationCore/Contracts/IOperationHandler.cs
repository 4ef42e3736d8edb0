using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;
using MelviTec.Domain.Entities;

namespace MelviTec.AplicationCore.Contracts;

/// <summary>
/// Runs a device operation under that device's lock and turns its failures into an ApiResult.
/// </summary>
public interface IOperationHandler
{
    Task<ApiResult<T>> ExecuteAsync<T, C>(Func<Task<T>> handler, ILogger<C> logger, string deviceId, TimeSpan timeout, CancellationToken cancellationToken, [CallerMemberName] string memberName = "Undefined");

    Task<ApiResult> ExecuteAsync<C>(Func<Task> handler, ILogger<C> logger, string deviceId, TimeSpan timeout, CancellationToken cancellationToken, [CallerMemberName] string memberName = "Undefined");
}
