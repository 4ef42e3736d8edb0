/*
 * Prints an uploaded PDF on a named Windows printer and reports the page count and outcome.
 * PrintPdfAsync writes the upload to a temp file and checks the printer. It then attaches a
 * handler to a PrintJobMonitorService that completes a shared TaskCompletionSource on the first
 * terminal status. Next it runs PrintWrapper.Print and compares total and printed pages. Whichever
 * completes the source first decides the result, and failures also send a CMS notification in the
 * background.
 */
using System.Drawing.Printing;
using System.Runtime.Versioning;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using MelviTec.AplicationCore.Contracts;
using MelviTec.Services.Framework48;

namespace MelviTec.Services.Services;

public class PrintService : IPrintService
{
    private readonly ILogger<PrintService> logger;
    private readonly ICmsInteractionService cmsInteractionService;
    private readonly PrintWrapper printWrapper;

    public PrintService(ILogger<PrintService> logger, ICmsInteractionService cmsInteractionService, PrintWrapper printWrapper)
    {
        this.logger = logger;
        this.cmsInteractionService = cmsInteractionService;
        this.printWrapper = printWrapper;
    }

    [SupportedOSPlatform("windows")]
    public async Task<KeyValuePair<int, string>> PrintPdfAsync(IFormFile formFile, string printerName, CancellationToken token)
    {
        // Every completion uses TrySetResult, so only the first of the status handler, the page
        // comparison and SetError decides the result; later calls leave it unchanged.
        var taskCompletionSource = new TaskCompletionSource<KeyValuePair<int, string>>();
        // GetTempFileName creates the empty file that the upload is written into and that finally
        // deletes.
        string tempFilePath = Path.GetTempFileName();
        // Captured by the handler and SetError; until Print returns it is 0, so an error status
        // seen during printing reports 0 pages.
        int totalPages = 0;
        int printedPages = 0;

        try
        {
            await using (var fileStream = new FileStream(tempFilePath, FileMode.Create))
            {
                await formFile.CopyToAsync(fileStream, token);
                // Close releases the handle before the wrapper reads the file; disposal at the end
                // of the block then has nothing left to do.
                fileStream.Close();

                var printerSettings = new PrinterSettings { PrinterName = printerName };
                if (!printerSettings.IsValid)
                {
                    // Returning here still runs the finally block, so the temp file is removed.
                    return new KeyValuePair<int, string>(0, "Invalid printer");
                }

                using (var printJobMonitor = new PrintJobMonitorService(printerSettings.PrinterName))
                {
                    // Runs on the monitor's polling thread; "Completed" finishes with the
                    // totalPages known at that moment, and each failure status goes through
                    // SetError.
                    printJobMonitor.OnJobStatusChange += (sender, status) =>
                    {
                        logger.LogInformation("Print status changed to: {status}", status);

                        var result = status switch
                        {
                            "Completed" => taskCompletionSource.TrySetResult(new KeyValuePair<int, string>(totalPages, "Completed")),
                            "Paper Jam" or
                            "Paper Out" or
                            "Door Open" or
                            "Paper Problem" or
                            "Printer Error" or
                            "Offline" or
                            "No Toner" or
                            "Error" or
                            "Stopped Printing" => SetError(status),
                            // Low toner and a status the printer does not name ("Unknown", "Other")
                            // don't stop a job, so the page count below decides its outcome.
                            _ => false
                        };
                    };

                    // The token is only checked before the delegate starts, so it does not stop a
                    // print already running.
                    await Task.Run(async () =>
                    {
                        var printCount = await printWrapper.Print(printerName, tempFilePath);
                        totalPages = printCount.TotalPages;
                        printedPages = printCount.PrintedPages;
                    }, token);

                    // Equal counts mean success unless a failure status already completed the
                    // source. For example, 3 total and 2 printed sends "Incomplete print" and sets
                    // Error, unless something set the result first.
                    if (totalPages == printedPages)
                    {
                        taskCompletionSource.TrySetResult(new KeyValuePair<int, string>(totalPages, "Completed"));
                    }
                    else
                    {
                        _ = Task.Run(async () => await cmsInteractionService.SendNotification(Domain.Constants.Notifications.PrinterNotifications.PrintFailureStatus, string.Format(Domain.Constants.Notifications.PrinterNotifications.PrinterFailureMessage, "Incomplete print")), token);
                        taskCompletionSource.TrySetResult(new KeyValuePair<int, string>(totalPages, "Error"));
                    }

                    // Ends polling before the wait; the using block calls Dispose again, which
                    // then does nothing.
                    printJobMonitor.Dispose();

                    // Both branches above leave the source completed, so the wait returns at once;
                    // a cancellation or the 120-second limit would surface as an exception caught
                    // below.
                    using (var cts = CancellationTokenSource.CreateLinkedTokenSource(token))
                    {
                        cts.CancelAfter(TimeSpan.FromSeconds(120));
                        return await taskCompletionSource.Task.WaitAsync(cts.Token);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception, cancellation included, becomes a returned result carrying the message
            // and the pages known so far.
            logger.LogError(ex, "Error printing PDF: {ex.Message}", ex.Message);
            return new KeyValuePair<int, string>(totalPages, $"Error: {ex.Message}");
        }
        finally
        {
            // Clean up temporary file if it exists
            if (System.IO.File.Exists(tempFilePath))
            {
                try
                {
                    System.IO.File.Delete(tempFilePath);
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, "Failed to delete temporary file: {tempFilePath}", tempFilePath);
                }
            }
        }

        // Used by the status handler: the notification runs detached, so its failure is not seen
        // here, and the result becomes Error with the current totalPages.
        bool SetError(string status)
        {
            _ = Task.Run(async () => await cmsInteractionService.SendNotification(Domain.Constants.Notifications.PrinterNotifications.PrintFailureStatus, string.Format(Domain.Constants.Notifications.PrinterNotifications.PrinterFailureMessage, status)), token);
            return taskCompletionSource.TrySetResult(new KeyValuePair<int, string>(totalPages, "Error"));
        }
    }
}
