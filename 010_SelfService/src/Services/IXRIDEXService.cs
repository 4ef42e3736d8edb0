using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SelfService.Services;

/// <summary>
/// Calls the IXRIDEX registry ("ixridex" client): the calculation note of a voucher and the report
/// of its card payment.
/// </summary>
public class IXRIDEXService
{
    private readonly HttpClient _httpClient;
    private readonly ILogger<IXRIDEXService> _logger;

    public IXRIDEXService(IHttpClientFactory httpFactory, ILogger<IXRIDEXService> logger)
    {
        _httpClient = httpFactory.CreateClient("ixridex");
        _logger = logger;
    }

    /// <summary>
    /// Error is a localization key when the note cannot be read.
    /// </summary>
    public async Task<NoteDataView> GetNoteData(string voucherNumber)
    {
        try
        {
            var response = await _httpClient.GetAsync($"notes/{Uri.EscapeDataString(voucherNumber)}");
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogInformation($"Note {voucherNumber} -> {response.StatusCode}");
                return new NoteDataView(null, "ERROR_NOTE_NOT_FOUND");
            }
            return new NoteDataView(JObject.Parse(await response.Content.ReadAsStringAsync()), string.Empty);
        }
        catch (Exception ex)
        {
            _logger.LogError($"Note {voucherNumber} error {ex.Message}");
            return new NoteDataView(null, "ERROR_LOADING_NOTE");
        }
    }

    public async Task PosPaymentCompleteV2(string voucherNumber, string email, string posResponseJson)
    {
        try
        {
            var body = JsonConvert.SerializeObject(new { email, posResponse = JToken.Parse(posResponseJson) });
            var response = await _httpClient.PostAsync($"notes/{Uri.EscapeDataString(voucherNumber)}/pos-payment", new StringContent(body, System.Text.Encoding.UTF8, "application/json"));
            _logger.LogInformation($"Payment of {voucherNumber} reported -> {response.StatusCode}");
        }
        catch (Exception ex)
        {
            _logger.LogError($"Payment report of {voucherNumber} error {ex.Message}");
        }
    }
}
