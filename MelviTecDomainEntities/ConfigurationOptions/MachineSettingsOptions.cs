namespace MelviTec.Domain.ConfigurationOptions
{
	/// <summary>
	/// The "MachineSettings" section; its subsections bind to the other options types.
	/// </summary>
	public class MachineSettingsOptions
	{
		public bool ShowSwagger { get; set; }

		public string MachineStatusCron { get; set; }
	}

	public class ApplicationPathsOptions
	{
		public string DocumentScanDir { get; set; }

		public string IdentityCardScanDir { get; set; }

		public string OcrTrainingData { get; set; }

		public string SignaturesDir { get; set; }
	}

	public class DeviceConfigurationOptions
	{
		public string LaserPrinterName { get; set; }

		public int ProximityMinimumChecks { get; set; }

		public TimeSpan ProximityCheckInterval { get; set; }

		public bool IsDepthSensorAvailable { get; set; }

		public int DepthWarningThreshold { get; set; }

		public int DepthBlockThreshold { get; set; }

		public TimeSpan PosTimeout { get; set; }
	}

	public class ComPortSettingsOptions
	{
		public string PosCom { get; set; }

		public string MicroControllerCom { get; set; }
	}

	/// <summary>
	/// ApiBaseUrl ends with "/"; Key and IV are the AES key (16, 24 or 32 bytes) and IV (16 bytes).
	/// </summary>
	public class CmsSettingsOptions
	{
		public string ApiBaseUrl { get; set; }

		public string Key { get; set; }

		public string IV { get; set; }
	}

	/// <summary>
	/// The card terminal's network address, used when ComPortSettings:PosCom is empty.
	/// </summary>
	public class PosSettingsOptions
	{
		public string Host { get; set; }

		public int Port { get; set; }
	}

	public class StaplerOptions
	{
		public int Capacity { get; set; }

		public int Warninglevel { get; set; }
	}
}
