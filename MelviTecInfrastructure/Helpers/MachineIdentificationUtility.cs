/*
 * Reads hardware identifiers through WMI on Windows: the baseboard serial number and the first
 * processor's ID. Each method throws HardwareOperationException when no value can be obtained. The
 * returned strings are the raw WMI values.
 */
using System.Runtime.Versioning;
using MelviTec.Infrastructure.Exceptions;
using System.Management;

namespace MelviTec.Infrastructure.Helpers
{
    public static class MachineIdentificationUtility
    {
        [SupportedOSPlatform("windows")]
        public static string GetMotherboardSerialNumber()
        {
            // WQL query over Win32_BaseBoard that fetches only the SerialNumber property.
            using (var searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BaseBoard"))
            {
                using (var collection = searcher.Get())
                {
                    // Returns the serial of the first board whose value is not blank. If every
                    // instance is blank or none exist, the loop ends and the throw below runs.
                    foreach (ManagementObject obj in collection)
                    {
                        // Obtain the SerialNumber property
                        using (obj)
                        {
                            var serialNumber = obj["SerialNumber"]?.ToString();
                            if(!String.IsNullOrWhiteSpace(serialNumber))
                            {
                                return serialNumber;
                            }
                        }
                    }
                    throw new HardwareOperationException("Cannot read motherboard serial number.");
                }
            }
        }

        [SupportedOSPlatform("windows")]
        public static string GetProcessorId()
        {
            // Any failure inside is replaced by one "Cannot read CPU ID." exception with no inner
            // exception. This covers a missing processorID property, a null value and the explicit
            // throw below.
            try
            {
                using ManagementClass processorClass = new ManagementClass("win32_processor");
                using ManagementObjectCollection processors = processorClass.GetInstances();
                using (var enumerator = processors.GetEnumerator())
                {
                    // Only the first processor instance is read; any further ones are ignored.
                    if (enumerator.MoveNext())
                    {
                        // A null Value makes ToString throw, which the catch turns into the
                        // generic error.
                        return enumerator.Current.Properties["processorID"].Value.ToString();
                    }
                }
                throw new HardwareOperationException("Must throw if cannot find CPU ID.");
            }
            catch
            {
                throw new HardwareOperationException("Cannot read CPU ID.");
            }
        }
    }
}
