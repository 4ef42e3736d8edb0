/*
 * Exposes the machine's operations to this app over HTTP. GetMachineCode stores the code in the
 * static Machine.MachineCode, and every other call is a POST through Post<T>, some with a PDF as a
 * multipart body. Post never throws: an exception, or a body that deserialises to null, becomes a
 * failed response built by Failed<T>.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelfService.Services.Abstraction;
using System.Net.Http.Headers;

namespace SelfService.Services;

/// <summary>
/// Calls the machine API server on this machine ("machine" client, X-API-KEY header). Every call
/// returns the server's {isSuccess, errorMessage, data}; a failed call is returned as an
/// unsuccessful response with its message.
/// </summary>
public class MachineService : IMachineService
{
    private readonly IHttpClientFactory _httpFactory;
    private readonly ILogger<MachineService> _logger;

    public MachineService(IHttpClientFactory httpFactory, ILogger<MachineService> logger)
    {
        _httpFactory = httpFactory;
        _logger = logger;
    }

    public async Task GetMachineCode()
    {
        try
        {
            var result = await _httpFactory.CreateClient("machine").GetStringAsync("Machine/MachineCode");
            // A missing machineCode property leaves an empty string. On any error
            // Machine.MachineCode keeps its previous value, since the exception is only logged.
            Machine.MachineCode = JObject.Parse(result)["machineCode"]?.ToString() ?? string.Empty;
            _logger.LogInformation($"Machine code {Machine.MachineCode}");
        }
        catch (Exception ex)
        {
            _logger.LogError($"Machine code error {ex.Message}");
        }
    }

    public Task<MachineApiResponse> GetPayedVoucher(string voucherNumber) =>
        Post<MachineApiResponse>($"Machine/GetPosPaymentResult?voucherNumber={Uri.EscapeDataString(voucherNumber)}");

    public Task<MachineApiResponse> PayWithPOS(decimal amount, string voucherNumber) =>
        Post<MachineApiResponse>($"Machine/PayWithPos?amount={amount.ToString(System.Globalization.CultureInfo.InvariantCulture)}&voucherNumber={Uri.EscapeDataString(voucherNumber)}");

    public Task<MachineApiResponse> ScanID() => Post<MachineApiResponse>("Machine/ScanIdentityCard");

    public Task<MachineScanResponse> ScanDocuments() => Post<MachineScanResponse>("Machine/ScanDocument");

    public Task<MachineApiResponse> OpenDepositDoor() => Post<MachineApiResponse>("Machine/OpenDepositDoor");

    public Task<MachineApiResponse> CloseDepositDoor() => Post<MachineApiResponse>("Machine/CloseDepositDoor");

    /// <summary>
    /// FileContent runs before Post is entered, so a missing or unreadable file throws from Print
    /// or PrintAndDeposit directly instead of becoming a failed response.
    /// </summary>
    public Task<MachineApiResponse> Print(string filePath) => Post<MachineApiResponse>("Machine/PrintDocument", FileContent(filePath));

    public Task<MachineApiResponse> PrintAndDeposit(string filePath) => Post<MachineApiResponse>("Machine/PrintAndDeposit", FileContent(filePath));

    /// <summary>
    /// The server reads the PDF from the form field "file".
    /// </summary>
    private static MultipartFormDataContent FileContent(string filePath)
    {
        var file = new ByteArrayContent(File.ReadAllBytes(filePath));
        file.Headers.ContentType = new MediaTypeHeaderValue("application/pdf");
        return new MultipartFormDataContent { { file, "file", Path.GetFileName(filePath) } };
    }

    private async Task<T> Post<T>(string url, HttpContent? content = null)
    {
        try
        {
            var response = await _httpFactory.CreateClient("machine").PostAsync(url, content);
            var result = await response.Content.ReadAsStringAsync();
            _logger.LogInformation($"Machine {url} -> {response.StatusCode}");
            // The body is deserialised whatever the status code. Only a null result, such as from
            // an empty body, is replaced by a failure carrying the status name, e.g.
            // InternalServerError.
            return JsonConvert.DeserializeObject<T>(result) ?? Failed<T>(response.StatusCode.ToString());
        }
        catch (Exception ex)
        {
            _logger.LogError($"Machine {url} error {ex.Message}");
            return Failed<T>(ex.Message);
        }
    }

    private static T Failed<T>(string message) =>
        (T)(typeof(T) == typeof(MachineScanResponse) ? new MachineScanResponse(false, message, null) : (object)new MachineApiResponse(false, message));
}
