/*
 * Runs device operations one at a time per device and turns their outcome into an ApiResult. Each
 * call looks up the semaphore for its device key, waits up to the given timeout, runs the handler,
 * logs the start and end under the caller's member name, and releases the semaphore in finally.
 * Known device and operation exceptions become failed results carrying the exception's message.
 * Cancellation becomes a failed result and, for the two print operations, also sends a
 * notification through the content system service. The value-returning form rethrows unknown
 * exceptions, while the plain form turns them into failed results.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MelviTec.AplicationCore.Contracts;
using MelviTec.Domain.Constants.Notifications;
using MelviTec.Domain.Entities;
using MelviTec.Infrastructure.Exceptions;
using MelviTec.Domain.Exceptions;
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace MelviTec.Services.Services;

public class OperationHandler : IOperationHandler
{
    private readonly ICmsInteractionService cmsInteractionService;

    public OperationHandler(ICmsInteractionService cmsInteractionService)
    {
        this.cmsInteractionService = cmsInteractionService;
    }

    /// <summary>
    /// One semaphore per device group, each with a count of one, so two calls for the same key
    /// never run their handlers at once while different keys run in parallel. A deviceId missing
    /// from this table makes the dictionary indexer throw KeyNotFoundException before any wait.
    /// </summary>
    private readonly Dictionary<string, SemaphoreSlim> deviceSemaphores = new()
    {
        { "CanonAndFujitsu", new SemaphoreSlim(1, 1) },
        { "Pos", new SemaphoreSlim(1, 1) },
        { "Wacom", new SemaphoreSlim(1, 1) },
        { "Microcontroller", new SemaphoreSlim(1, 1) },
        { "HpAndDrum", new SemaphoreSlim(1, 1) }
    };

    /// <summary>
    /// The compiler fills memberName with the calling method's name; it appears in every log line
    /// and picks out the print operations on cancellation. Example: a 30-second timeout that
    /// expires gives "Operation timeout after 30 seconds".
    /// </summary>
    public async Task<ApiResult<T>> ExecuteAsync<T, C>(Func<Task<T>> handler, ILogger<C> logger, string deviceId, TimeSpan timeout, CancellationToken cancellationToken, [CallerMemberName] string memberName = "Undefined")
    {
        var semaphore = deviceSemaphores[deviceId];
        // Failing to get the device within the timeout returns an unsuccessful result, while
        // cancellation while waiting throws; neither enters the try, so no release happens.
        if (!await semaphore.WaitAsync(timeout, cancellationToken))
        {
            return new ApiResult<T>
            {
                IsSuccess = false,
                ErrorMessage = $"Operation timeout after {timeout.TotalSeconds} seconds"
            };
        }

        try
        {
            logger.LogInformation("Request for {MemberName}.", memberName);

            var result = await handler();
            logger.LogInformation("Completed {MemberName}.", memberName);
            var isSuccess = true;
            // A PosResult whose PosResponse.Result is false yields IsSuccess false but still
            // carries the result as Data, so callers can read the device's reply.
            if (result is PosResult posResult)
            {
                if (!posResult.PosResponse.Result)
                    isSuccess = false;
            }

            return new ApiResult<T>
            {
                IsSuccess = isSuccess,
                Data = result
            };
        }
        catch (ValidationException exc)
        {
            // Validation failures become a failed result carrying their message, with nothing
            // logged.
            return new ApiResult<T>
            {
                IsSuccess = false,
                ErrorMessage = exc.Message
            };
        }
        catch (OperationCanceledException _)
        {
            // this is not an error, so we just log it as a warning.
            logger.LogWarning("Operation {MemberName} has been canceled.", memberName);
            // Cancelling a print is treated as a jam and reported to the content system; the send
            // does not take the (possibly cancelled) token, so it is not stopped with the print.
            if (!string.IsNullOrEmpty(memberName))
            {
                if(memberName.Equals("printdocument", StringComparison.CurrentCultureIgnoreCase) ||
                   memberName.Equals("printanddeposit", StringComparison.CurrentCultureIgnoreCase))
                {
                    await Task.Run(async () => await cmsInteractionService.SendNotification(PrinterNotifications.PrintFailureStatus, PrinterNotifications.DocumentsJamedMessage));
                }
            }

            return new ApiResult<T>
            {
                IsSuccess = false,
                ErrorMessage = @"Operation has been canceled."
            };
        }
        catch (Exception exc) when (exc is HardwareAccessException
                                        or SoftwareOperationException
                                        or DeviceTimeoutException
                                        or HardwareOperationException
                                        or ValidationException)
        {
            // Expected hardware and software failures are logged with the exception and reported
            // as a failed result instead of being thrown.
            logger.LogError(exc, "Failed to {MemberName}.", memberName);
            return new ApiResult<T>
            {
                IsSuccess = false,
                ErrorMessage = exc.Message
            };
        }
        catch (Exception exc)
        {
            // Anything else is logged and rethrown to the caller; the finally block still frees
            // the device.
            logger.LogError(exc, "Unexpected error trying to {MemberName}.", memberName);
            throw;
        }
        finally
        {
            // Runs on every path that entered the try, including the rethrow, so the device is
            // freed for the next waiter.
            semaphore.Release();
        }
    }

    /// <summary>
    /// Same flow for handlers with no result: success means only that the handler finished without
    /// throwing.
    /// </summary>
    public async Task<ApiResult> ExecuteAsync<C>(Func<Task> handler, ILogger<C> logger, string deviceId, TimeSpan timeout, CancellationToken cancellationToken, [CallerMemberName] string memberName = "Undefined")
    {
        var semaphore = deviceSemaphores[deviceId];

        if (!await semaphore.WaitAsync(timeout, cancellationToken))
        {
            return new ApiResult()
            {
                IsSuccess = false,
                ErrorMessage = $"Operation timeout after {timeout.TotalSeconds} seconds"
            };
        }

        try
        {
            logger.LogInformation("Request for {MemberName}.", memberName);

            await handler();
            logger.LogInformation("Completed {MemberName}.", memberName);

            return new ApiResult()
            {
                IsSuccess = true,
            };
        }
        catch (ValidationException exc)
        {
            return new ApiResult()
            {
                IsSuccess = false,
                ErrorMessage = exc.Message
            };
        }
        catch (OperationCanceledException _)
        {
            // this is not an error, so we just log it as a warning.
            logger.LogWarning("Operation {MemberName} has been canceled.", memberName);
            // Print operation names match without regard to case, so the notification is sent for
            // PrintDocument or PrintAndDeposit whatever casing the caller's name has.
            if (!string.IsNullOrEmpty(memberName))
            {
                if (memberName.Equals("printdocument", StringComparison.CurrentCultureIgnoreCase) ||
                    memberName.Equals("printanddeposit", StringComparison.CurrentCultureIgnoreCase))
                {
                    await Task.Run(async () => await cmsInteractionService.SendNotification(PrinterNotifications.PrintFailureStatus, PrinterNotifications.DocumentsJamedMessage));
                }
            }

            return new ApiResult()
            {
                IsSuccess = false,
                ErrorMessage = "Operation has been canceled."
            };
        }
        catch (Exception exc) when (exc is HardwareAccessException
                                        or SoftwareOperationException
                                        or DeviceTimeoutException
                                        or HardwareOperationException
                                        or ValidationException)
        {
            logger.LogError(exc, "Failed to {MemberName}.", memberName);
            return new ApiResult()
            {
                IsSuccess = false,
                ErrorMessage = exc.Message
            };
        }
        catch (Exception exc)
        {
            // Unlike the value-returning form, unexpected errors here are logged and returned as a
            // failed result carrying the exception message rather than rethrown.
            logger.LogError(exc, "Unexpected error trying to {MemberName}.", memberName);
            return new ApiResult()
            {
                IsSuccess = false,
                ErrorMessage = exc.Message
            };
        }
        finally
        {
            semaphore.Release();
        }
    }
}
