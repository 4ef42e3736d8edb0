/*
 * Polls the state of one Windows printer through WMI and reports it as text through an event. The
 * constructor starts a background loop at once. The loop checks the name with PrinterSettings and
 * raises "Ready". Then every 500 ms it reads Win32_Printer and raises the mapped status. It stops
 * after a status IsTerminalStatus accepts, or once Dispose has set the disposed flag. Handlers run
 * on that background thread, and statuses raised before anyone subscribes reach no handler.
 */
using System.Drawing.Printing;
using System.Runtime.Versioning;
using System.Management;

namespace MelviTec.Services.Services;

public class PrintJobMonitorService : IDisposable
{
    private readonly string printerName;
    /// <summary>
    /// Set by Dispose and read by the polling loop, which exits at its next check, so up to one
    /// sleep and one WMI query later.
    /// </summary>
    private bool disposed;

    public event EventHandler<string>? OnJobStatusChange;

    [SupportedOSPlatform("windows")]
    public PrintJobMonitorService(string printerName)
    {
        this.printerName = printerName;
        StartMonitoring();
    }

    [SupportedOSPlatform("windows")]
    private void StartMonitoring()
    {
        // Task.Run returns at once and the task is not kept, so the constructor never waits for a
        // status, and an exception inside the loop ends polling without reaching the caller.
        Task.Run(() =>
        {
            var printerSettings = new PrinterSettings { PrinterName = printerName };
            if (!printerSettings.IsValid)
            {
                OnJobStatusChange?.Invoke(this, "Invalid Printer");
                return;
            }

            OnJobStatusChange?.Invoke(this, "Ready");
            bool shouldContinue = true;

            // The same status is raised again on every cycle, for example "Printing" every 500 ms,
            // so subscribers see each reading, not only changes.
            while (!disposed && shouldContinue)
            {
                string printerStatus = GetPrinterStatus(printerSettings);
                OnJobStatusChange?.Invoke(this, printerStatus);
                // "Printer Not Found" and "Invalid Printer" are not terminal, so for those the
                // loop keeps polling until disposed.
                shouldContinue = !IsTerminalStatus(printerStatus);
                Thread.Sleep(500);
            }
        });
    }

    /// <summary>
    /// Must stay in step with the error list in PrintService, which sends a failure notification
    /// for every terminal status except "Completed"; low toner and the statuses the printer does
    /// not name are no error there and no end here.
    /// </summary>
    private static bool IsTerminalStatus(string status)
    {
        return status switch
        {
            "Completed" or
            "Paper Jam" or
            "Paper Out" or
            "Door Open" or
            "Paper Problem" or
            "Printer Error" or
            "Offline" or
            "No Toner" or
            "Error" or
            "Stopped Printing" => true,
            _ => false
        };
    }

    [SupportedOSPlatform("windows")]
    private string GetPrinterStatus(PrinterSettings settings)
    {
        if (!settings.IsValid)
        {
            return "Invalid Printer";
        }

        // Backslashes and single quotes are escaped for the WQL string literal, so \\srv\hp is
        // written as \\\\srv\\hp inside the quotes.
        string escapedPrinterName = settings.PrinterName.Replace("\\", "\\\\").Replace("'", "\\'");

        // Only the printer of this very name is read.
        using (var searcher = new ManagementObjectSearcher($"SELECT * FROM Win32_Printer WHERE Name = '{escapedPrinterName}'"))
        using (var printers = searcher.Get())
        {
            // Only the first matching instance is read; when the query matches nothing, the loop
            // is skipped and "Printer Not Found" is returned.
            foreach (ManagementObject printer in printers)
            {
                using (printer)
                {
                    int printerStatus = Convert.ToInt32(printer["PrinterStatus"]);

                    if (printerStatus == 4) // Printing
                    {
                        return "Printing";
                    }

                    // Any value outside 1–14 maps to "Error", which IsTerminalStatus treats as an
                    // end of polling.
                    return printerStatus switch
                    {
                        1 => "Other",
                        2 => "Unknown",
                        3 => "Ready",
                        5 => "Warmup",
                        6 => "Stopped Printing",
                        7 => "Offline",
                        8 => "Paper Jam",
                        9 => "Paper Out",
                        10 => "Paper Problem",
                        11 => "Toner Low",
                        12 => "No Toner",
                        13 => "Door Open",
                        14 => "Printer Error",
                        _ => "Error",
                    };
                }
            }

            return "Printer Not Found";
        }
    }

    #region IDisposable implementation
    /// <summary>
    /// A second call does nothing. Only the managed path clears the event, but both paths set
    /// disposed, which is what stops the polling loop.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!this.disposed)
        {
            if (disposing)
            {
                this.OnJobStatusChange = null;
            }

            disposed = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    ~PrintJobMonitorService()
    {
        Dispose(false);
    }
    #endregion
}
