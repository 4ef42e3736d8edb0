
/*
 * Pairs a PosPaymentResponse with a MachineCode string.
 */
namespace MelviTec.Domain.Entities;

public class PosResult
{
    public PosPaymentResponse PosResponse { get; set; }
    public string MachineCode { get; set; }
}
