/*
 * A settings tree for binding from configuration, with flags, ApiKey, paths, device and port
 * settings, a cron string, and CmsSettings holding ApiBaseUrl, Key and IV.
 */
using HardwareAccess.Domain;

namespace MelriNo.DataTransfer;

public class MachineSettings
{
    public bool ShowSwagger { get; set; }
    public bool IsDevelopment { get; set; }
    public string ApiKey { get; set; }
    public ApplicationPaths ApplicationPaths { get; set; }
    /// <summary>
    /// Inside this namespace, DeviceConfiguration resolves to the derived class declared here, so
    /// the depth and timeout settings bind too.
    /// </summary>
    public DeviceConfiguration DeviceConfiguration { get; set; }
    public ComPortSettings ComPortSettings { get; set; }
    public string MachineStatusCron { get; set; }
    public CmsSettings CmsSettings { get; set; }
}

public class CmsSettings
{
    public string ApiBaseUrl { get; set; }
    public string Key { get; set; }
    public string IV { get; set; }
}
