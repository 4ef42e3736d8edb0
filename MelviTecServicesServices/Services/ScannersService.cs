/*
 * Runs one scan through a local scan server and returns the scanned image files.
 * ScanFromDeviceAsync starts the server and claims a busy flag for the scan kind under a static
 * lock. It then connects a TcpScannerClient whose events send the start request and collect page
 * file names. They signal a ManualResetEvent on finish, error, empty feeder, bad message or
 * connect failure. The returned task waits for that signal and clears the flag, then throws on an
 * error or warning or reads each collected file into a FileScan.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MelviTec.AplicationCore.Contracts;
using MelviTec.Domain.ConfigurationOptions;
using MelviTec.Domain.Emuns;
using MelviTec.Domain.Entities;
using MelviTec.Domain.Entities.Scan;
using MelviTec.Domain.Enums;
using MelviTec.Domain.Exceptions;
using MelviTec.Infrastructure.Helpers;
using MelviTec.Infrastructure.Exceptions;
using MelviTec.Services.Helpers;

namespace MelviTec.Services.Services;

public class ScannersService : IScannersService
{
    /// <summary>
    /// Static, so busy state is shared by every instance; documents have one flag and all
    /// identity-card types share the other.
    /// </summary>
    static bool isScanningDocument;
    static bool isScanningIdentityCard;
    private readonly ILogger<ScannersService> logger;
    private readonly ApplicationPathsOptions applicationPathsOptions;

    public ScannersService(ILogger<ScannersService> logger, IOptions<ApplicationPathsOptions> applicationPathsOptions)
    {
        this.logger = logger;
        this.applicationPathsOptions = applicationPathsOptions.Value;
    }
    public Task<FileScan[]> ScanFromDeviceAsync(ScanType scanType)
    {
        // The server is started before validation, so each early exit below stops it again.
        ScannerHelper.StartScanServer();

        //step 1: validate input
        if (scanType == ScanType.None)
        {
            ScannerHelper.StopScanServer();
            throw new HardwareAccessException("Invalid scan type.");
        }

        lock (scanLock)
        {
            // Test and set happen under one lock, so only one caller can claim a kind; a second
            // call for the same kind gets HardwareAccessException.
            if (GetIsScanning(scanType))
            {
                ScannerHelper.StopScanServer();
                throw new HardwareAccessException("Another document scan is already in progress");
            }
            SetIsScanning(scanType, true);
        }

        logger.LogInformation("Starting {scanType} scan.", scanType);

        string scanDirectory = scanType == ScanType.Document ? applicationPathsOptions.DocumentScanDir : applicationPathsOptions.IdentityCardScanDir;
        // Set once the scan ends for any reason; the returned task waits on it with no timeout.
        ManualResetEvent scanCompletedEvent = new(false);
        string? errorMessage = null;
        string? warningMessage = null;
        // Filled by the message handler and read only after the wait; a page name is added only if
        // that file exists in scanDirectory, front before back.
        List<string> scanSheetPages = new();

        TcpScannerClient tcpClient = new(logger);

        // The start request is sent only once connected; every identity-card type, back and both
        // sides included, requests scanIDCardFront.
        tcpClient.ConnectedEvent += (s, e) =>
        {
            logger.LogInformation("TCPClient ConnectedEvent");
            var startScanMessage = new StartScanMessage
            {
                MessageType = scanType == ScanType.Document ? MessageType.scanDocument : MessageType.scanIDCardFront,
                Directory = scanDirectory
            };
            tcpClient.SendMessage(ScannerBaseMessage.ToString(startScanMessage));
        };

        // Sets the event with no error or warning, so a failed connection yields an empty FileScan
        // array rather than an exception.
        tcpClient.ConnectErrorEvent += (s, e) =>
        {
            logger.LogInformation("TCPClient ConnectErrorEvent");
            scanCompletedEvent.Set();
        };

        tcpClient.MessageReceivedEvent += (sender, args) =>
        {
            logger.LogInformation("TCPClient MessageReceivedEvent");
            try
            {
                // A message that parses to null becomes None, which reaches default and ends the
                // scan as an error through the catch below.
                var messageType = ScannerBaseMessage.FromString<ScannerBaseMessage>(args.MessageString)?.MessageType ?? MessageType.None;

                switch (messageType)
                {
                    case MessageType.scanFinished:
                        logger.LogInformation("MessageType.ScanFinished.");
                        tcpClient.ShutDown();
                        scanCompletedEvent.Set();

                        break;
                    case MessageType.pageScanned:

                        var pageScannedMessage = ScannerBaseMessage.FromString<PageScannedMessage>(args.MessageString);
                        logger.LogInformation("MessageType.PageScanned. front:" + pageScannedMessage?.ImageFront + " back:" + pageScannedMessage?.ImageBack + " " + pageScannedMessage?.OutputFolder);
                        if (!string.IsNullOrEmpty(pageScannedMessage?.ImageFront) && File.Exists(Path.Combine(scanDirectory, pageScannedMessage.ImageFront)))
                        {
                            scanSheetPages.Add(pageScannedMessage.ImageFront);
                        }
                        if (!string.IsNullOrEmpty(pageScannedMessage?.ImageBack) && File.Exists(Path.Combine(scanDirectory, pageScannedMessage?.ImageBack)))
                        {
                            scanSheetPages.Add(pageScannedMessage.ImageBack);
                        }
                        break;
                    case MessageType.error:
                        var errorMessageObject = ScannerBaseMessage.FromString<ScanErrorMessage>(args.MessageString);
                        errorMessage = "MessageType.ScanError: " + errorMessageObject?.Message;
                        logger.LogInformation(errorMessage);
                        tcpClient.ShutDown();
                        scanCompletedEvent.Set();
                        break;
                    // An empty feeder is kept apart from errors and later raises
                    // HardwareOperationException instead of HardwareAccessException.
                    case MessageType.feederEmptyError:
                        var warningMessageObject = ScannerBaseMessage.FromString<ScanErrorMessage>(args.MessageString);
                        warningMessage = "MessageType.FeederEmptyError: " + warningMessageObject?.Message;
                        logger.LogInformation(warningMessage);
                        tcpClient.ShutDown();
                        scanCompletedEvent.Set();
                        break;
                    default:
                        // Caught just below and turned into errorMessage, which ends the scan.
                        throw new HardwareOperationException($"Error - ScanFromDevice: MessageType is: {messageType}");
                }
            }
            catch (Exception exception)
            {
                errorMessage = "Scanner error handling MessageReceivedEvent: " + exception.Message;
                logger.LogInformation(errorMessage);
                scanCompletedEvent.Set();
            };
        };

        tcpClient.ConnectToServer();

        return Task.Run(() =>
        {
            // Blocks a thread-pool thread until one of the handlers above sets the event.
            scanCompletedEvent.WaitOne();

            // Cleared before any throw, so a failed scan does not block the next one of its kind.
            SetIsScanning(scanType, false);

            // The error is tested first, so if both messages were set the error wins.
            if (errorMessage != null)
            {
                tcpClient.ShutDown();
                ScannerHelper.StopScanServer();
                throw new HardwareAccessException("Could not complete scan (error): " + errorMessage);
            }
            else if (warningMessage != null)
            {
                tcpClient.ShutDown();
                ScannerHelper.StopScanServer();
                throw new HardwareOperationException("Could not complete scan (warning): " + warningMessage);
            }

            int i = 0;
            // Pages keep arrival order; a sheet whose front and back files both exist gives two
            // entries, front first.
            FileScan[] fileScans = new FileScan[scanSheetPages.Count];

            foreach (string fileName in scanSheetPages)
            {
                fileScans[i++] = new FileScan
                {
                    FileName = fileName,
                    Content = File.ReadAllBytes(Path.Combine(scanDirectory, fileName))
                };
            }

            tcpClient.ShutDown();
            ScannerHelper.StopScanServer();
            return fileScans;
        });
    }

    /// <summary>
    /// Throws for None and for any value not listed, so a new ScanType must be added here and in
    /// SetIsScanning.
    /// </summary>
    static bool GetIsScanning(ScanType scanType)
    {
        switch (scanType)
        {
            case ScanType.None: throw new SoftwareOperationException("Expecting proper scan type value.");
            case ScanType.Document: return isScanningDocument;
            case ScanType.IdentityCardBothSides:
            case ScanType.IdentityCardFront:
            case ScanType.IdentityCardBack: return isScanningIdentityCard;
            default: throw new NotImplementedException();
        };
    }
    static void SetIsScanning(ScanType scanType, bool value)
    {
        switch (scanType)
        {
            case ScanType.None: throw new SoftwareOperationException("Expecting proper scan type value.");
            case ScanType.Document: isScanningDocument = value; break;
            case ScanType.IdentityCardBothSides:
            case ScanType.IdentityCardFront:
            case ScanType.IdentityCardBack: isScanningIdentityCard = value; break;
            default: throw new NotImplementedException();
        };
    }

    /// <summary>
    /// Guards the check-and-set of the busy flags across all instances.
    /// </summary>
    static object scanLock = new();
}
