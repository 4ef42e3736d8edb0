using HardwareAccess.Domain;
using HardwareAccess.Services;
using MelviTec.DataTransfer;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace MelviTec
{
    /// <summary>
    /// Hardware operations of the kiosk. Every async method takes a token so a caller can cancel an
    /// operation that is waiting on the hardware.
    /// </summary>
    public interface IMelviTec
    {

        /// <summary>
        /// Abre a porta que da acesso ao scanner na máquina.
        /// </summary>
        /// <exception cref="DoorOpeningFailedException">Thrown if the door opening procedure failed.</exception>
        Task OpenScannerDoor(CancellationToken token);

        /// <summary>
        /// Fecha a porta que da acesso ao scanner na máquina.
        /// </summary>
        /// <exception cref="DoorClosingFailedException">Thrown if the door closing procedure failed.</exception>
        Task CloseScannerDoor(CancellationToken token);

        /// <summary>
        /// Efetua o scan de um documento para um ficheiro PDF.
        /// </summary>
        /// <returns>Um array de FileScan com os resultados do scan.</returns>
        Task<FileScan[]> ScanDocument(CancellationToken token);

        /// <summary>
        /// Efetua o scan de um documento de identificação.
        /// </summary>
        /// <returns>Um FileScan com o resultado do scan.</returns>
        Task<FileScan> ScanIdentityCard(CancellationToken token);

        /// <summary>
        /// Efetua o pagamento no terminal de pagamento.
        /// </summary>
        /// <param name="amount">O montante do pagamento.</param>
        /// <param name="voucherNumber">O número do talão.</param>
        /// <param name="currencyCode">O código da moeda a ser paga.</param>
        /// <returns>Uma instância de <see cref="PosPaymentResponse"/> que contêm informações sobre o pagamento.</returns>

        Task<PosPaymentResponse> PayWithPos(decimal amount, string voucherNumber, uint currencyCode, CancellationToken token);

        /// <summary>
        /// Lê o pagamento no terminal de pagamento.
        /// </summary>
        /// <param name="voucherNumber">O número do talão.</param>
        /// <returns>Uma instância de <see cref="PosPaymentResponse"/> que contêm informações sobre o pagamento.</returns>
        PosPaymentResponse ReadPayment(string voucherNumber, CancellationToken token);

        /// <summary>
        /// Lê a assinatura do Utilizador.
        /// </summary>
        /// <returns>Um FileScan com a imagem da assinatura.</returns>
        Task<FileScan> ReadSignature(CancellationToken token);

        /// <summary>
        /// Abre a porta de depósito.
        /// </summary>
        /// <exception cref="DoorOpeningFailedException">Thrown if the door opening procedure failed.</exception>
        Task OpenDepositDoor(CancellationToken token);

        /// <summary>
        /// Fecha a porta de depósito.
        /// </summary>
        /// <exception cref="DoorClosingFailedException">Thrown if the door closing procedure failed.</exception>
        Task CloseDepositDoor(CancellationToken token);

        /// <summary>
        /// Reset mechanical components of machine.
        /// </summary>
        Task ResetMechanics(CancellationToken token);

        /// <summary>
        /// Faz print de um ficheiro .pdf.
        /// </summary>
        /// <param name="pdfContent">Content of the pdf file to print</param>
        #nullable enable
        Task PrintDocument(Stream pdfContent, CancellationToken token);
        #nullable disable

        /// <summary>
        /// Faz print de um ficheiro .pdf e deposita-o.
        /// </summary>
        /// <param name="pdfContent">Content of the pdf file to print</param>
        Task PrintAndDeposit(Stream pdfContent, CancellationToken token);

        /// <summary>
        /// Starts the proximity status query timer.
        /// </summary>
        void StartProximityTimer();

        /// <summary>
        /// Stops the proximity status query timer.
        /// </summary>
        void StopProximityTimer();

        /// <summary>
        /// Calcula a profundidade do documento inserido.
        /// </summary>
        /// <returns>Profundidade do documento inserido em milímetros.</returns>
        int MeasureDocumentDepthMm();

        /// <summary>
        /// Verifica se o sensor de proximidade deteta algum objeto.
        /// </summary>
        bool? CheckProximityPresence();

        /// <summary>
        /// Event raised when there is a change in proximity status.
        /// </summary>
        event Action<bool> ProximityStatusUpdate;

        /// <summary>
        /// Sends a command to an electrical motor.
        /// </summary>
        /// <param name="motorIndex">The motor index. Check the physical components model (Physical_Components_IXRIDEX_v8_20.pdf) for values.</param>
        /// <param name="destination">The motor destination (O, ON, OFF, I).</param>
        /// <param name="delay">The delay before sending the command message.</param>
        Task SendMotorWithDelay(int motorIndex, MotorDestinations destination, TimeSpan delay = default(TimeSpan));
    }
}
