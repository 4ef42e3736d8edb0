/*
 * Runs a scan by connecting to a scanner server over TCP, asking it to scan into the document or
 * identity-card directory, and collecting the image file names it reports. Event handlers on the
 * TCP client record pages and messages, and set a reset event when a final message, a parse
 * failure or a connection error arrives. The returned task waits on that event, clears the busy
 * flag, and turns the outcome into files or an exception. Static flags behind a shared lock allow
 * at most one scan of each type at a time across all instances.
 */
using HardwareAccess.Domain;
using HardwareAccess.Exceptions;
using HardwareAccess.Services.Scanner;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace HardwareAccess.Services
{
    public class ScannerService
    {
        /// <summary>
        /// Static, so the one-scan-per-type rule holds across every ScannerService instance; read
        /// and set through GetIsScanning and SetIsScanning.
        /// </summary>
        private static bool IsScanningDocument = false;
        private static bool IsScanningIdentityCard = false;
        private static object LockObject = new object();

        private readonly ApplicationPaths _appPaths;
        private readonly IServiceProvider _serviceProvider;

        public ScannerService(ApplicationPaths appPaths,
            IServiceProvider serviceProvider)
        {            
            _appPaths = appPaths;
            _serviceProvider = serviceProvider;
        }


        public Task<FileScan[]> ScanFromDeviceAsync(ScanType scanType)
        {
            // Resolved per call from the service provider and also handed to the TCP client.
            var logger = _serviceProvider.GetRequiredService<ILogger<ScannerService>>();

            // scanType shouldn't have the invalid value after retrieving the value after import.
            if (scanType == ScanType.Invalid) throw new HardwareAccessException("Invalid scan type.");

            // lock to check whether there is already other scanner (of the same type) in progress.
            // if yes is in progress, throw exception so user won't perform scanning again.
            // else set is scanning as true so other thread can't perform scanning again
            // until it's finished.
            lock (LockObject)
            {
                if (GetIsScanning(scanType)) throw new HardwareAccessException("Another document scan is already in progress");
                SetIsScanning(scanType, true);
            }

            logger.LogDebug($"Starting {scanType} scan.");

            // Only Document selects the document directory; IdentityCard, the other accepted type,
            // uses the identity-card one.
            string scanDirectory = scanType == ScanType.Document ? 
                _appPaths.DocumentScanDir : _appPaths.IdentityCardScanDir;
            // Set by whichever handler sees the end of the scan; the waiting task disposes it
            // after waking.
            ManualResetEvent scanCompletedEvent = new ManualResetEvent(false);
            string errorMessage = null;
            string warningMessage = null;
            // Filled by the message handler in arrival order, front image before back image for
            // each sheet, and read by the task only after the event is set.
            List<string> scanSheetPages = new List<string>();

            TCPClient tcpClient = new TCPClient(logger);
            // The start request goes out only once the connection is made; the scan type picks the
            // message type, and the directory tells the server where to write the images.
            tcpClient.ConnectedEvent += (object s, EventArgs e) =>
            {
                logger.LogDebug("TCPClient ConnectedEvent");
                StartScanMessage message = new StartScanMessage
                {
                    MessageType = scanType == ScanType.Document ? MessageType.StartScan : MessageType.StartScanCI,
                    Directory = scanDirectory
                };

                tcpClient.sendMessage(StartScanMessage.ToString(message));
            };

            // A failed connection ends the wait without setting an error, so the task returns
            // whatever pages were collected, an empty array if none.
            tcpClient.ConnectErrorEvent += (object s, EventArgs e) =>
            {
                logger.LogDebug("TCPClient ConnectErrorEvent");
                scanCompletedEvent.Set();
            };

            tcpClient.MessageReceivedEvent += (object sender, MessageReceivedEventArgs args) =>
            {
                logger.LogDebug("TCPClient MessageReceivedEvent");

                try
                {
                    MessageBase message = MessageBase.FromString<MessageBase>(args.MessageString);
                    // Message types without a case here are ignored, and the wait continues.
                    switch (message.MessageType)
                    {
                        case MessageType.PageScanned:
                            PageScannedMessage pageScannedMessage =
                                MessageBase.FromString<PageScannedMessage>(args.MessageString);
                            
                            logger.LogDebug($"MessageType.PageScanned. front:" +
                                $"{pageScannedMessage.ImageFront} back:{pageScannedMessage.ImageBack} {pageScannedMessage.OutputFolder}");

                            // A page is kept only if its name is non-empty and the file already
                            // exists in the scan directory when the message arrives. Paths are
                            // joined with a backslash.
                            if (!string.IsNullOrEmpty(pageScannedMessage.ImageFront) 
                                && File.Exists(scanDirectory + "\\" + pageScannedMessage.ImageFront)) 
                                scanSheetPages.Add(pageScannedMessage.ImageFront);

                            if (!string.IsNullOrEmpty(pageScannedMessage.ImageBack) 
                                && File.Exists(scanDirectory + "\\" + pageScannedMessage.ImageBack))
                                scanSheetPages.Add(pageScannedMessage.ImageBack);

                            break;
                        case MessageType.ScanError:
                            ScanErrorMessage scanErrorMessage = MessageBase.FromString<ScanErrorMessage>(args.MessageString);
                            errorMessage = "MessageType.ScanError: " + scanErrorMessage.Message;
                            logger.LogDebug(errorMessage);

                            tcpClient.shutDown();
                            scanCompletedEvent.Set();
                            break;
                        case MessageType.FeederEmptyError:
                            ScanErrorMessage feederEmptyMessage = MessageBase.FromString<ScanErrorMessage>(args.MessageString);
                            // A feeder-empty report is stored as a warning, so the caller gets a
                            // HardwareOperationException instead of a HardwareAccessException and
                            // can tell the two apart.
                            warningMessage = "MessageType.FeederEmptyError: " + feederEmptyMessage.Message;
                            logger.LogInformation(warningMessage);

                            tcpClient.shutDown();
                            scanCompletedEvent.Set();
                            break;
                        case MessageType.ScanFinished:
                            logger.LogDebug($"MessageType.ScanFinished.");

                            tcpClient.shutDown();

                            scanCompletedEvent.Set();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // A message that fails to parse ends the wait and shuts the connection to the
                    // server down, as the other final messages do.
                    errorMessage = "Scanner error handling MessageReceivedEvent: " + ex.Message;
                    
                    logger.LogDebug(errorMessage);
                    tcpClient.shutDown();
                    scanCompletedEvent.Set();
                }
            };

            // All handlers are attached before connecting, so any event from this connection finds
            // them in place.
            tcpClient.ConnectToServer();

            // The blocking WaitOne runs on a pool thread, so the caller gets a task at once; the
            // task ends only when some handler sets the event.
            return Task.Run(()=>
            {
                scanCompletedEvent.WaitOne();
                scanCompletedEvent.Dispose();

                // The scan for specific scanType is finished here. Therefore, update it
                // in the boolean.
                SetIsScanning(scanType, false);

                // There may be either error or warning messages during scanning. 
                // When either error or warning message occurs, after all connection is shut
                // down and scanCompletedEvent is set, it will go to these two if statements.
                // Therefore, depending on which message is set, it will throw different
                // exception to display the proper message.
                if (errorMessage != null) throw new HardwareAccessException("Could not complete scan (error): " + errorMessage);
                // The error check comes first, so if both messages were set, the error wins.
                if (warningMessage != null) throw new HardwareOperationException("Could not complete scan (warning): " + warningMessage);

                // All scanned results are read here.
                int index = 0;
                // Each file is read fully into memory; a file removed after its page message makes
                // ReadAllBytes throw out of the task.
                FileScan[] files = new FileScan[scanSheetPages.Count];
                foreach (string file in scanSheetPages)
                {
                    files[index++] = new FileScan()
                    {
                        FileName = file,
                        Content = File.ReadAllBytes(scanDirectory + "\\" + file)
                    };
                }
                return files;
            });
        }

        /// <summary>
        /// Invalid throws ArgumentException, and any value outside the named cases throws
        /// ArgumentOutOfRangeException; ScanFromDeviceAsync rejects Invalid before calling this.
        /// </summary>
        private bool GetIsScanning(ScanType scanType)
        {
            switch (scanType)
            {
                case ScanType.Invalid:
                    throw new ArgumentException("Expecting proper scan type value.");
                case ScanType.Document:
                    return IsScanningDocument;
                case ScanType.IdentityCard:
                    return IsScanningIdentityCard;
                default:
                    throw new ArgumentOutOfRangeException(nameof(scanType));
            }
        }

        /// <summary>
        /// Same cases as GetIsScanning. Called under the lock when a scan starts, and from the
        /// waiting task when it ends.
        /// </summary>
        private void SetIsScanning(ScanType scanType, bool value)
        {
            switch (scanType)
            {
                case ScanType.Invalid:
                    throw new ArgumentException("Expecting proper scan type value.");
                case ScanType.Document:
                    IsScanningDocument = value;
                    break;
                case ScanType.IdentityCard:
                    IsScanningIdentityCard = value;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(scanType));
            }
        }
    }
}
