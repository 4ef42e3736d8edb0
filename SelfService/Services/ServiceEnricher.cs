using Serilog.Core;
using Serilog.Events;

namespace SelfService.Services;

/// <summary>
/// Adds the machine code to every log event, so the telemetry of several kiosks can be told apart.
/// </summary>
public class ServiceEnricher : ILogEventEnricher
{
    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("MachineCode", Machine.MachineCode));
    }
}
