namespace MelviTec.Domain.Constants.Notifications
{
	/// <summary>
	/// Statuses and messages sent to the CMS about printing, the deposit and the stapler.
	/// </summary>
	public static class PrinterNotifications
	{
		public const string PrintFailureStatus = "PrintFailure";
		public const string StorageFailureStatus = "StorageFailure";
		public const string StorageFullStatus = "StorageFull";
		public const string BlockPrintStatus = "BlockPrint";
		public const string WarningPrintStatus = "WarningPrint";
		public const string BlockStaplerStatus = "BlockStapler";
		public const string WarningStaplerStatus = "WarningStapler";
		public const string ClosedDoorMessage = "The deposit door is closed.";
		public const string MissingFilesMessage = "The printed pages did not reach the deposit.";
		public const string StaplerJamedFilesMessage = "The pages are jammed at the stapler.";
		public const string DocumentsJamedMessage = "The documents are jammed.";
		public const string PrinterFailureMessage = "The printer reported: {0}";
	}

	public static class MicroControllerNotifications
	{
		public const string MicroControllerFailureStatus = "MicroControllerFailure";
		public const string MotorUseFailureMessage = "A motor was used before the board was initialized.";
	}

	/// <summary>
	/// How full the deposit is, as the CMS names the FillStatus values.
	/// </summary>
	public static class FillNotification
	{
		public const string Full = "full";
		public const string Almost = "almost";
		public const string Normal = "normal";
	}
}
