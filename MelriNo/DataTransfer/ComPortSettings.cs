/*
 * Holds the PosCom and MicroControllerCom strings, which are empty rather than null until
 * configuration sets them.
 */
namespace MelriNo.DataTransfer;

public class ComPortSettings
{
    public string PosCom { get; set; } = "";
    public string MicroControllerCom { get; set; } = "";
}
