/*
 * Carries SenderHash and MachineCode, both null until set.
 */
namespace MelviTec.Domain.Entities;

public class MachineStatus
{
    public string SenderHash { get; set; } = null;
    public string MachineCode { get; set; } = null;
}
