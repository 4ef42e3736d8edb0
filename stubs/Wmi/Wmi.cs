// A stand-in for WMI (System.Management), which has no Linux form: it answers the Win32 classes the
// code asks for from this machine's own identifiers. Win32_BaseBoard.SerialNumber is the board serial
// of /sys/class/dmi/id, or else /etc/machine-id; Win32_Processor.ProcessorId is built as Windows
// builds it, from the CPUID signature and feature flags that /proc/cpuinfo lists. Win32_Printer has
// one instance per CUPS queue that `lpstat -p` lists, with its Name and PrinterStatus. Other classes
// have no instances.
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;

namespace System.Management;

public class PropertyData
{
    internal PropertyData(object value) => Value = value;

    public object Value { get; }
}

public class PropertyDataCollection
{
    private readonly Dictionary<string, object> values;

    internal PropertyDataCollection(Dictionary<string, object> values) => this.values = values;

    public PropertyData this[string propertyName] => new(values.GetValueOrDefault(propertyName));
}

public class ManagementBaseObject : IDisposable
{
    private readonly Dictionary<string, object> values;

    internal ManagementBaseObject(Dictionary<string, object> values) => this.values = values;

    public object this[string propertyName] => values.GetValueOrDefault(propertyName);

    public PropertyDataCollection Properties => new(values);

    public void Dispose() { }
}

public class ManagementObject : ManagementBaseObject
{
    internal ManagementObject(Dictionary<string, object> values) : base(values) { }
}

public class ManagementClass : ManagementObject
{
    private readonly string className;

    public ManagementClass(string path) : base(new()) => className = path;

    public ManagementObjectCollection GetInstances() => new(Instances.Of(className));
}

public class ManagementObjectSearcher : IDisposable
{
    private readonly string className;
    private readonly string nameIs;

    /// <summary>
    /// The class after FROM and a WHERE Name = 'text' filter (text with WQL's backslash escapes)
    /// are read; the query's columns are not.
    /// </summary>
    public ManagementObjectSearcher(string queryString)
    {
        var words = queryString.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        className = words.SkipWhile(word => !word.Equals("FROM", StringComparison.OrdinalIgnoreCase)).Skip(1).FirstOrDefault() ?? "";
        var equals = Regex.Match(queryString, @"\sWHERE\s+Name\s*=\s*'(.*)'\s*$", RegexOptions.IgnoreCase);
        nameIs = equals.Success ? Regex.Replace(equals.Groups[1].Value, @"\\(.)", "$1") : null;
    }

    public ManagementObjectCollection Get() => new(Instances.Of(className)
        .Where(instance => nameIs == null || string.Equals(instance["Name"] as string, nameIs, StringComparison.OrdinalIgnoreCase)).ToList());

    public void Dispose() { }
}

public class ManagementObjectCollection : IEnumerable, IDisposable
{
    private readonly List<ManagementObject> objects;

    internal ManagementObjectCollection(List<ManagementObject> objects) => this.objects = objects;

    public int Count => objects.Count;

    public ManagementObjectEnumerator GetEnumerator() => new(objects.GetEnumerator());

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Dispose() { }

    public class ManagementObjectEnumerator : IEnumerator, IDisposable
    {
        private List<ManagementObject>.Enumerator enumerator;

        internal ManagementObjectEnumerator(List<ManagementObject>.Enumerator enumerator) => this.enumerator = enumerator;

        public ManagementBaseObject Current => enumerator.Current;

        object IEnumerator.Current => Current;

        public bool MoveNext() => enumerator.MoveNext();

        public void Reset() => throw new NotSupportedException();

        public void Dispose() => enumerator.Dispose();
    }
}

internal static class Instances
{
    internal static List<ManagementObject> Of(string className) => className.ToLowerInvariant() switch
    {
        "win32_baseboard" => [new(new(StringComparer.OrdinalIgnoreCase) { ["SerialNumber"] = BoardSerialNumber() })],
        "win32_processor" => [new(new(StringComparer.OrdinalIgnoreCase) { ["ProcessorId"] = ProcessorId() })],
        "win32_printer" => Printers(),
        _ => []
    };

    /// <summary>
    /// "printer NAME is idle." is Idle (3), "printer NAME now printing JOB." is Printing (4),
    /// "printer NAME disabled since ..." is Stopped Printing (6).
    /// </summary>
    private static List<ManagementObject> Printers()
    {
        try
        {
            using var lpstat = Process.Start(new ProcessStartInfo("lpstat", "-p") { RedirectStandardOutput = true, RedirectStandardError = true })!;
            return lpstat.StandardOutput.ReadToEnd().Split('\n').Select(line => line.Split(' ')).Where(words => words is ["printer", _, _, ..])
                .Select(words => new ManagementObject(new(StringComparer.OrdinalIgnoreCase)
                {
                    ["Name"] = words[1],
                    ["PrinterStatus"] = words[2] switch { "is" => 3, "now" => 4, "disabled" => 6, _ => 2 }
                })).ToList();
        }
        catch (Win32Exception)
        {
            return [];
        }
    }

    private static string BoardSerialNumber()
    {
        foreach (var file in new[] { "/sys/class/dmi/id/board_serial", "/etc/machine-id" })
        {
            try
            {
                var value = File.ReadAllText(file).Trim();
                if (value.Length > 0)
                    return value;
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
            }
        }
        return null;
    }

    /// <summary>
    /// The EDX feature bits of CPUID leaf 1 (named as /proc/cpuinfo names them) in hex, then the
    /// EAX signature (stepping, model, family with their extended parts) in hex.
    /// </summary>
    private static string ProcessorId()
    {
        string[] edxFlags = ["fpu", "vme", "de", "pse", "tsc", "msr", "pae", "mce", "cx8", "apic", "", "sep", "mtrr", "pge", "mca", "cmov",
            "pat", "pse36", "pn", "clflush", "", "dts", "acpi", "mmx", "fxsr", "sse", "sse2", "ss", "ht", "tm", "ia64", "pbe"];
        var fields = File.ReadLines("/proc/cpuinfo").TakeWhile(line => line.Trim().Length > 0)
            .Select(line => line.Split(':', 2)).Where(parts => parts.Length == 2)
            .GroupBy(parts => parts[0].Trim()).ToDictionary(group => group.Key, group => group.First()[1].Trim());
        int Number(string name) => int.TryParse(fields.GetValueOrDefault(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var number) ? number : 0;
        var flags = fields.GetValueOrDefault("flags", "").Split(' ').ToHashSet();
        var edx = 0u;
        for (var bit = 0; bit < edxFlags.Length; bit++)
            if (edxFlags[bit].Length > 0 && flags.Contains(edxFlags[bit]))
                edx |= 1u << bit;
        int family = Number("cpu family"), model = Number("model");
        var eax = Number("stepping") | (model & 0xF) << 4 | Math.Min(family, 15) << 8 | (model >> 4) << 16 | Math.Max(family - 15, 0) << 20;
        return $"{edx:X8}{eax:X8}";
    }
}
