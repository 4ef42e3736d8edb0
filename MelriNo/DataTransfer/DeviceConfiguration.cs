/*
 * Extends the base DeviceConfiguration with a depth-sensor flag, two integer depth thresholds and
 * a PosTimeout.
 */
using MelviTec.DataTransfer;

namespace MelriNo.DataTransfer;

public class DeviceConfiguration : MelviTec.DataTransfer.DeviceConfiguration
{
    public bool IsDepthSensorAvailable { get; set; }
    public int DepthWarningThreshold { get; set; }
    public int DepthBlockThreshold { get; set; }
    public TimeSpan PosTimeout { get; set; }
}
