namespace SelfService.Services;

/// <summary>
/// What the kiosk knows about the machine it runs on: its code from the machine API, and its county,
/// disabled flows and print page limit from the admin back-end's configuration.
/// </summary>
public static class Machine
{
    public static string MachineCode { get; set; } = string.Empty;
    public static string County { get; set; } = string.Empty;
    public static List<string> DisabledFlows { get; set; } = new List<string>();
    public static int MaxNumberOfPrintPages { get; set; } = new MachineSettings().MaxNumberOfPrintPages;
}
