using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelfService.Services.Auth;

namespace SelfService.Services;

/// <summary>
/// Calls the IXRIDEX registry ("ixridex" client) with a token of the external identity server: the
/// calculation note of a voucher and the report of its card payment.
/// </summary>
public class IXRIDEXService
{
    private readonly HttpClient _httpClient;
    private readonly AuthService<ExternalKeycloakConfig> _authService;
    private readonly ILogger<IXRIDEXService> _logger;

    public IXRIDEXService(IHttpClientFactory httpFactory, AuthService<ExternalKeycloakConfig> authService, ILogger<IXRIDEXService> logger)
    {
        _httpClient = httpFactory.CreateClient("ixridex");
        _authService = authService;
        _logger = logger;
    }

    /// <summary>
    /// Error is a localization key when the note cannot be read.
    /// </summary>
    public async Task<NoteDataView> GetNoteData(string voucherNumber)
    {
        try
        {
            var response = await Send(new HttpRequestMessage(HttpMethod.Get, $"api/v1/calculation-notes/voucher/{Uri.EscapeDataString(voucherNumber)}"));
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

    /// <summary>
    /// Reports the terminal's answer, paid or not, with the email the receipt goes to.
    /// </summary>
    public async Task PosPaymentCompleteV2(string voucherNumber, string email, string posResponseJson)
    {
        try
        {
            var body = JsonConvert.SerializeObject(new { voucherNumber, email, posResponse = JToken.Parse(posResponseJson) });
            var response = await Send(new HttpRequestMessage(HttpMethod.Post, "api/v1/calculation-notes/pos-payment-complete/v2") { Content = new StringContent(body, System.Text.Encoding.UTF8, "application/json") });
            _logger.LogInformation($"Payment of {voucherNumber} reported -> {response.StatusCode}");
        }
        catch (Exception ex)
        {
            _logger.LogError($"Payment report of {voucherNumber} error {ex.Message}");
        }
    }

    private async Task<HttpResponseMessage> Send(HttpRequestMessage request)
    {
        request.Headers.Add("Authorization", "Bearer " + await _authService.GetToken());
        return await _httpClient.SendAsync(request);
    }
}
