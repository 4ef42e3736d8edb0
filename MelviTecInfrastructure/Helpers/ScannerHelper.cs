/*
 * Starts and stops the TwainScanServer executable in a ScannerClient folder beside the running
 * program. Starting does nothing if a process of that name is already running or the file is
 * absent. Stopping kills every process of that name and waits for each to exit.
 */
using MelviTec.Domain.Exceptions;
using MelviTec.Infrastructure.Exceptions;
using System.Diagnostics;


namespace MelviTec.Infrastructure.Helpers
{
    public static class ScannerHelper
    {
        public static void StartScanServer()
        {
            try
            {
                // ProcessPath can be null, in which case the method does nothing.
                var applicationPath = Path.GetDirectoryName(Environment.ProcessPath);
                if (applicationPath != null)
                {
                    var scanServerPath = Path.Combine(applicationPath, "ScannerClient", "TwainScanServer.exe");
                    // The name check matches any process called TwainScanServer, whichever path it
                    // was started from.
                    var running = Process.GetProcessesByName("TwainScanServer");
                    var alreadyRunning = running.Length != 0;
                    foreach (var process in running) process.Dispose();
                    var serverExists = File.Exists(scanServerPath);

                    if (alreadyRunning || !serverExists) return;

                    var psi = new ProcessStartInfo()
                    {
                        FileName = scanServerPath,
                        UseShellExecute = false,
                        CreateNoWindow = true
                    };

                    // The server runs on; only this handle to it is released.
                    Process.Start(psi)?.Dispose();
                }
            }
            catch
            {
                // Every failure, including errors enumerating or starting processes, becomes this
                // exception with no inner exception attached.
                throw new SoftwareOperationException("Something went wrong when starting TwainScanServer!");
            }
        }

        public static void StopScanServer()
        {
            var scanServerProcesses = Process.GetProcessesByName("TwainScanServer");

            // GetProcessesByName returns an empty array when nothing matches.
            if (scanServerProcesses != null)
            {
                foreach (Process proc in scanServerProcesses)
                {
                    try
                    {
                        // Errors from Kill or WaitForExit are swallowed, for example for a process
                        // that has already exited, so the remaining processes are still handled.
                        proc.Kill();
                        // WaitForExit has no timeout, so this call blocks until the process ends.
                        proc.WaitForExit();
                    }
                    catch { }
                    finally
                    {
                        proc.Dispose();
                    }
                }
            }
        }
    }
}
