using HardwareAccess.Domain;
using HardwareAccess.Exceptions;
using HardwareAccess.Services;
using LiteDB;
using Microsoft.Extensions.Logging;
using O2S.Components.PDFView4NET;
using O2S.Components.PDFView4NET.Printing;
using MelviTec.DataTransfer;
using MelviTec.Services;
using System;
using System.Diagnostics;
using System.IO;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace MelviTec
{
	/// <summary>
	/// The class that contains methods for interacting with the machine.
	/// </summary>
	/// <remarks>It is recommended that MelviTec object to be a singleton.
	/// </remarks>
	internal class MelviTecDevelopment : IMelviTec
	{
		/// <summary>
		/// Set by the first constructor call. A second instance in the same process throws, so DI
		/// must register this type as a singleton.
		/// </summary>
		private static bool SingletonCreated = false;
		private readonly Random random = new Random();
		private static readonly TimeSpan OperationDuration = TimeSpan.FromSeconds(10);
		private static readonly string PrintPdfFilePath;
		private static readonly string ScanDocFilePath;
		private static readonly string ScanCardFilePath;
		private static readonly string ReadSignFilePath;
		private const string PdfDocumentLicense = "YOUR-PDFVIEW4NET-SERIAL-NUMBER";
		private readonly ILogger<MelviTecDevelopment> _logger;
		private readonly ILogger<PosPaymentService> _posLogger;
		private readonly System.Threading.Timer _proximityTimer;
		private readonly Mutex _operationLock = new Mutex();
		private int _scanIndex;
		private bool _isBusy;

		/// <summary>
		/// Sample files are found relative to the executable's folder, not the working directory,
		/// so the Content folder must be deployed beside the exe.
		/// </summary>
		static MelviTecDevelopment()
		{
			var rootPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule?.FileName);
			PrintPdfFilePath = Path.Combine(rootPath, "Content\\Lorem_ipsum.pdf");
			ScanDocFilePath = Path.Combine(rootPath, "Content\\DocumentScan.jpg");
			ScanCardFilePath = Path.Combine(rootPath, "Content\\run.jpg");
			ReadSignFilePath = Path.Combine(rootPath, "Content\\SampleSignature.png");
		}

		/// <summary>
		/// Constructor that initializes the MelviTec.
		/// </summary>
		/// <exception cref="ApplicationException">Thrown if more than one instance of this component is attempted to be created.</exception>
		public MelviTecDevelopment(ILogger<MelviTecDevelopment> logger, ILogger<PosPaymentService> posLogger)
		{
			// Makes the code-page encodings available, which the .NET Framework does not provide
			// by default.
			System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
			// The type lock makes the check-and-set atomic, so two instances built at the same
			// moment cannot both pass.
			lock (typeof(MelviTecDevelopment))
			{
				if (SingletonCreated)
					throw new ApplicationException("Service implementing IMelviTec must be singleton.");
				SingletonCreated = true;
			}
			_logger = logger;
			_posLogger = posLogger;
			// The timer is created stopped. It only fires once StartProximityTimer has been
			// called.
			_proximityTimer = new System.Threading.Timer(_ =>
			{
				CheckProximityPresence();
			});
		}

		/// <summary>
		/// Contoller makes an execute command that will call on the pos the 'Pay' command
		/// The POS with the contoller and keypad will start the payment process
		/// </summary>
		/// <param name="decimalAmount"></param>
		/// <param name="voucherNumber"></param>
		/// <returns></returns>
		public async Task<PosPaymentResponse> PayWithPos(decimal decimalAmount, string voucherNumber, uint currencyCode, CancellationToken token)
		{
			// Converts to minor units, and the cast truncates: 12.345 becomes 1234, so 12.34 is
			// what gets charged.
			long amount = (long)(decimalAmount * 100);

			var tempConfig = new HardwareConfiguration
			{
				PosTimeout = TimeSpan.FromSeconds(15)
			};

			// The current tick count is passed as the third argument.
			PosMessage paymentResponse = await new PosPaymentService(tempConfig, _posLogger).Pay(amount, DateTime.Now.Ticks, currencyCode);
			paymentResponse.VoucherNumber = voucherNumber;
			// The saved record carries the currency the sale was made in; only 946 has its ISO code here.
			paymentResponse.Currency = (int)currencyCode;
			paymentResponse.CurrencyISO = currencyCode == 946 ? "RON" : null;
			// The payment is saved before the response is built, then read back by voucher number.
			// The returned values are therefore what was stored.
			LiteDbService.Save(paymentResponse);

			PosMessage response = LiteDbService.Get(paymentResponse.VoucherNumber);

			return new PosPaymentResponse()
			{
				Result = response.Result,
				RRN = response.TlvObject?.RRN,
				IsContactless = response.TlvObject?.IsContactless,
				ReceiptNumber = response.Receipt,
				Operation = response.Operation,
				Amount = response.Amount.Value / 100m,
				CRN = response.CRN,
				Message = response.Message,
				TransactionDate = PosPaymentService.DateAndTimeToDateTime(paymentResponse),
				Currency = response.Currency,
				CurrencyISO = response.CurrencyISO
			};
		}
		/// <summary>
		/// Reads a saved payment from the local database by its voucher number.
		/// </summary>
		/// <returns>The payment response (result, RRN, etc...)</returns>
		public PosPaymentResponse ReadPayment(string voucherNumber, CancellationToken token)
		{
			// The result is only as complete as the stored record, and currency fields are not
			// copied here.
			var response = LiteDbService.Get(voucherNumber);
			return new PosPaymentResponse
			{
				Result = response.Result,
				RRN = response.TlvObject?.RRN,
				IsContactless = response.TlvObject?.IsContactless,
				ReceiptNumber = response.Receipt,
				Operation = response.Operation,
				Amount = response.Amount / 100m,
				CRN = response.CRN,
				Message = response.Message,
				TransactionDate = PosPaymentService.DateAndTimeToDateTime(response),
			};
		}
		/// <summary>
		/// Open the depositing door.
		/// </summary>
		/// <remarks>This function opens the depositing door.</remarks>
		public Task OpenDepositDoor(CancellationToken token)
		{
			return LogLockAndExecute(token, async () =>
			{
				await Task.Delay(OperationDuration, token);
			});
		}

		/// <summary>
		/// Close the depositing door.
		/// </summary>
		/// <remarks>This function closes the depositing door.</remarks>
		public Task CloseDepositDoor(CancellationToken token)
		{
			return LogLockAndExecute(token, async () =>
			{
				await Task.Delay(OperationDuration, token);
			});
		}

		/// <summary>
		/// Print and deposit a document or a set of documents.
		/// </summary>
		/// <remarks>This function prints and deposits the documents.</remarks>
		public Task PrintAndDeposit(Stream pdfContent, CancellationToken token)
		{
			return LogLockAndExecute(token, async () =>
			{
				await Task.Delay(OperationDuration, token);
			});
		}

		/// <summary>
		/// Print a document on the laser printer.
		/// </summary>
		/// <returns>The status of the print queue after printing.</returns>
		private string InternalPrintLaser(Stream pdfContent, ILogger logger, CancellationToken token)
		{
			using PDFDocument pdfDocument = new PDFDocument
			{
				SerialNumber = PdfDocumentLicense,
				PrerenderDocumentPages = false,
				IncrementalLoad = false
			};
			pdfDocument.Load(pdfContent);

			Exception exception = null;
			var printStatus = "";
			// Printing runs on a dedicated STA thread. Join blocks the caller until it finishes,
			// so this method is synchronous.
			System.Threading.Thread thread = new System.Threading.Thread(() =>
			{
				try
				{
					using var printServer = new PrintServer();
					using var queue = new PrintQueue(printServer, "Brother DCP-T720DW Printer");
					pdfDocument.Print(new PDFPrintSettings(queue));
					printStatus = PrintStatus.GetPrintQueueStatus(queue);
				}
				catch (Exception ex)
				{
					// Captured here and rethrown on the calling thread, because an exception
					// escaping the worker thread would not reach the caller.
					exception = ex;
				}
			});
			thread.SetApartmentState(System.Threading.ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();
			thread.Join();

			if (exception != null)
				throw new HardwareOperationException("Printing exception!", exception);

			return printStatus;
		}

		public Task PrintDocument(Stream pdfContent, CancellationToken token)
		{
			return LogLockAndExecute(token, async () =>
			{
				// Motor steps run before and after printing. Further steps run only if the queue
				// reports success; otherwise the queue status is put into the exception message.
				await SendMotorWithDelay(2, MotorDestinations.Printer);
				var printerStatus = InternalPrintLaser(pdfContent, _logger, token);

				await SendMotorWithDelay(3, MotorDestinations.Printer);
				await SendMotorWithDelay(1, MotorDestinations.Printer);

				if (printerStatus == PrintStatus.Success)
				{
					await Task.Delay(1500);

					await SendMotorWithDelay(2, MotorDestinations.ScanDoorBack);

					await SendMotorWithDelay(2, MotorDestinations.Stashing);
					await SendMotorWithDelay(1, MotorDestinations.ScanDoorBack);
				}
				else
				{
					throw new HardwareOperationException("Failed to print " + printerStatus);
				}
			});
		}

		/// <summary>
		/// Read the signature.
		/// </summary>
		/// <remarks>This function reads the signature from the client.</remarks>
		public Task<FileScan> ReadSignature(CancellationToken token)
		{
			return LogLockAndExecute(token, async () =>
			{
				await Task.Delay(OperationDuration, token);
				return new FileScan
				{
					FileName = $"Scan{_scanIndex++:000}.png",
					Content = System.IO.File.ReadAllBytes(ReadSignFilePath)
				};
			});
		}

		/// <summary>
		/// Reset the machine.
		/// </summary>
		/// <remarks>This function resets the machine mechanics.</remarks>
		public Task ResetMechanics(CancellationToken token)
		{
			return LogLockAndExecute(token, async () =>
			{
				await Task.Delay(OperationDuration, token);
			});
		}

		/// <summary>
		/// Method for opening the scanning door.
		/// </summary>
		/// <remarks>This function will open the scanning door.</remarks>
		public Task OpenScannerDoor(CancellationToken token)
		{
			return LogLockAndExecute(token, async () =>
			{
				await Task.Delay(OperationDuration, token);
			});
		}

		/// <summary>
		/// Method for closing the scanning door.
		/// </summary>
		/// <remarks>This function will close the scanning door.</remarks>
		public Task CloseScannerDoor(CancellationToken token)
		{
			return LogLockAndExecute(token, async () =>
			{
				await Task.Delay(OperationDuration, token);
			});
		}

		/// <summary>
		/// Perform a document scanning action.
		/// </summary>
		/// <remarks>This function will scan a document.</remarks>
		public Task<FileScan[]> ScanDocument(CancellationToken token)
		{
			return LogLockAndExecute(token, async () =>
			{
				await Task.Delay(OperationDuration, token);
				return new[]
				{
					new FileScan
					{
						// Two pages come from one call and use two indices, for example
						// Scan004.jpg and Scan005.jpg.
						FileName = $"Scan{_scanIndex++:000}.jpg",
						Content = System.IO.File.ReadAllBytes(ScanDocFilePath)
					},
					new FileScan
					{
						FileName = $"Scan{_scanIndex++:000}.jpg",
						Content = System.IO.File.ReadAllBytes(ScanDocFilePath)
					}
				};
			});
		}

		/// <summary>
		/// Perform a card scanning action.
		/// </summary>
		/// <remarks>This function will scan a card file.</remarks>
		public Task<FileScan> ScanIdentityCard(CancellationToken token)
		{
			return LogLockAndExecute(token, async () =>
			{
				await Task.Delay(OperationDuration, token);
				return new FileScan
				{
					FileName = $"Scan{_scanIndex++:000}.png",
					Content = System.IO.File.ReadAllBytes(ScanCardFilePath)
				};
			});
		}

		/// <summary>
		/// Start measuring proximity.
		/// </summary>
		/// <remarks>This function will start the proximity sensor.</remarks>
		public void StartProximityTimer()
		{
			// The first check runs at once, then one runs every second.
			_proximityTimer.Change(0, 1000);
		}

		/// <summary>
		/// Stop measuring proximity.
		/// </summary>
		/// <remarks>This function will stop the proximity sensor.</remarks>
		public void StopProximityTimer()
		{
			// Infinite due time and period stop the timer at once, with no further check.
			_proximityTimer.Change(Timeout.Infinite, Timeout.Infinite);
		}

		/// <summary>
		/// Measure the document depth in Millimeters.
		/// </summary>
		/// <returns>The depth in millimeters on success, -1 on fail.</returns>
		/// <remarks>This function will read the position of the sensor.</remarks>
		public int MeasureDocumentDepthMm()
		{
			// Returns a random value from 0 to 299 and never returns -1.
			return random.Next(300);
		}

		/// <summary>
		/// Event for proximity status update.
		/// </summary>
		public event Action<bool> ProximityStatusUpdate;

		/// <summary>
		/// Each call gives absent, present or unknown with equal chance. The event is raised only
		/// for the first two; unknown returns null without notifying anyone.
		/// </summary>
		public bool? CheckProximityPresence()
		{
			var option = random.Next(3);
			switch (option)
			{
				case 0:
					{
						ProximityStatusUpdate?.Invoke(false);
						return false;
					}
				case 1:
					{
						ProximityStatusUpdate?.Invoke(true);
						return true;
					}
				default:
					{
						return null;
					}
			}
		}

		/// <summary>
		/// Send a motor by index.
		/// </summary>
		/// <param name="motorIndex">The index of the motor from the configuration file.</param>
		/// <remarks>This function will send a motor.</remarks>
		public Task SendMotorWithDelay(int motorIndex, MotorDestinations destination, TimeSpan delay = default)
		{
			// Completes immediately. The motor index, destination and delay are all ignored.
			return Task.CompletedTask;
		}

		/// <summary>
		/// Only one operation may run at a time, and a second call fails at once instead of
		/// waiting. The mutex guards only the check and set of _isBusy and is released before the
		/// await. That keeps the release on the thread that acquired it, as Mutex requires. During
		/// the await, _isBusy alone is what rejects other calls.
		/// </summary>
		private async Task LogLockAndExecute(CancellationToken token, Func<Task> handler, [CallerMemberName] string memberName = "Undefined")
		{
			_logger.LogInformation("Executing IMelviTec." + memberName + " method.");

			var lockResult = false;
			try
			{
				// A zero timeout means the call never blocks.
				lockResult = _operationLock.WaitOne(0);
				if (!lockResult || _isBusy)
					throw new HardwareOperationException("Another operation is already in progress.");
				// _isBusy is set only when both checks passed, so the finally below never clears a
				// flag that belongs to another running operation.
				_isBusy = true;
			}
			finally
			{
				if (lockResult)
					_operationLock.ReleaseMutex();
			}

			try
			{
				await handler();
				_logger.LogInformation("Completed IMelviTec." + memberName + " method.");
			}
			catch
			{
				_logger.LogWarning("Failed executing IMelviTec." + memberName + " method.");
				throw;
			}
			finally
			{
				// Cleared on success, failure and cancellation alike, so a failed operation does
				// not leave the machine locked.
				_isBusy = false;
			}
		}
		/// <summary>
		/// Same locking rules as the overload above, but it returns the handler's result.
		/// </summary>
		private async Task<T> LogLockAndExecute<T>(CancellationToken token, Func<Task<T>> handler, [CallerMemberName] string memberName = "Undefined")
		{
			_logger.LogInformation("Executing IMelviTec." + memberName + " method.");

			var lockResult = false;
			try
			{
				lockResult = _operationLock.WaitOne(0);
				if (!lockResult || _isBusy)
					throw new HardwareOperationException("Another operation is already in progress.");
				_isBusy = true;
			}
			finally
			{
				if (lockResult)
					_operationLock.ReleaseMutex();
			}

			try
			{
				var result = await handler();
				_logger.LogInformation("Completed IMelviTec." + memberName + " method.");
				return result;
			}
			catch
			{
				_logger.LogWarning("Failed executing IMelviTec." + memberName + " method.");
				throw;
			}
			finally
			{
				_isBusy = false;
			}
		}
	}
}
