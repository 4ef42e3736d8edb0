/*
 * Declares the machine operations: voucher lookup, card payment, ID and document scanning, deposit
 * door control, and printing. Each runs asynchronously.
 */
namespace SelfService.Services.Abstraction
{
    public interface IMachineService
    {
        Task<MachineApiResponse> GetPayedVoucher(string voucherNumber);
        Task<MachineApiResponse> PayWithPOS(decimal amount, string voucherNumber);
        /// <summary>
        /// Unlike the other members, this one returns no response value.
        /// </summary>
        Task GetMachineCode();
        Task<MachineApiResponse> ScanID();
        Task<MachineApiResponse> OpenDepositDoor();
        Task<MachineApiResponse> CloseDepositDoor();
        Task<MachineApiResponse> Print(string filePath);
        Task<MachineApiResponse> PrintAndDeposit(string filePath);
        Task<MachineScanResponse> ScanDocuments();
    }
}
