/*
 * Sends every request through Send, which builds an HttpRequestMessage for a path relative to the
 * named client's base address and attaches a bearer token fetched from the auth service for that
 * call. The GET helpers all go through Get<T>, which deserialises the body with Newtonsoft.Json
 * only after EnsureSuccessStatusCode. A token error, transport error, non-success status or
 * malformed JSON is therefore logged and becomes default(T). SaveRequest posts one JSON body and
 * returns the raw response text.
 */
using Newtonsoft.Json;
using SelfService.Models;
using SelfService.Models.BPI;
using SelfService.Models.Dtos;
using SelfService.Services.Auth;
using System.Net.Http.Headers;

namespace SelfService.Services;

/// <summary>
/// Calls the BPI system ("bpi" client) with a bearer token of the internal identity server: persons,
/// their addresses and e-mails, the nomenclatures of a request, and the saving of a request. A call
/// that fails returns null.
/// </summary>
public class BPIService
{
    private readonly HttpClient _httpClient;
    private readonly ILogger<BPIService> _logger;
    private readonly AuthService<InternalKeycloakConfig> _authService;

    public BPIService(IHttpClientFactory httpFactory, ILogger<BPIService> logger, AuthService<InternalKeycloakConfig> authService)
    {
        _httpClient = httpFactory.CreateClient("bpi");
        _logger = logger;
        _authService = authService;
    }

    public Task<SearchPerson> GetPerson(string identificationCode) => Get<SearchPerson>($"persons?identificationCode={identificationCode}");
    public Task<PersonAddress> GetPersonAddress(string personId) => Get<PersonAddress>($"persons/{personId}/addresses");
    public Task<PersonEmailResult> GetPersonEmail(string personId) => Get<PersonEmailResult>($"persons/{personId}/emails");
    public Task<BPIApplicationTypes> GetApplicationTypes() => Get<BPIApplicationTypes>("application-types");
    public Task<BPIDebtorPerson> GetPersonDebtor(string identificationCode, string applicationTypeId) => Get<BPIDebtorPerson>($"debtors?identificationCode={identificationCode}&applicationTypeId={applicationTypeId}");
    public Task<VirtualAddressTypes> GetVirtualAddressTypes() => Get<VirtualAddressTypes>("virtual-address-types");
    public Task<Languages> GetLanguages() => Get<Languages>("languages");
    public Task<DocumentTypes> GetDocumentTypes() => Get<DocumentTypes>("document-types");
    public Task<UploadDocumentTypes> GetDocumentTypesForUploadDocument(string applicationTypeId) => Get<UploadDocumentTypes>($"application-types/{applicationTypeId}/upload-document-types");
    public Task<ApplicationApplicantTypeData> GetApplicationApplicantTypes(string applicationTypeId) => Get<ApplicationApplicantTypeData>($"application-types/{applicationTypeId}/applicant-types");
    public Task<ResponseMethods> GetResponseMethods(string applicationTypeId) => Get<ResponseMethods>($"application-types/{applicationTypeId}/response-methods");
    public Task<RegimeSupplies> GetRegimeSupplies() => Get<RegimeSupplies>("regime-supplies");
    public Task<Countries> GetCountries() => Get<Countries>("countries");
    public Task<EligibleApplicants> GetEligibleApplicant(string identificationCode, string applicantTypeId, string countryId) => Get<EligibleApplicants>($"eligible-applicants?identificationCode={identificationCode}&applicantTypeId={applicantTypeId}&countryId={countryId}");
    public Task<BPIUserRole> GetUserRole() => Get<BPIUserRole>("user-role");
    /// <summary>
    /// For this list result too, a failure gives null rather than an empty sequence, so callers
    /// must check before enumerating.
    /// </summary>
    public Task<IEnumerable<County>> GetCounties() => Get<IEnumerable<County>>("counties");
    public Task<BPIRequestDetailsResponse> GetRequestDetailsResponse(string requestId) => Get<BPIRequestDetailsResponse>($"requests/{requestId}");

    /// <summary>
    /// Returns the id of the saved request, or null when it was not saved.
    /// </summary>
    public async Task<string> SaveRequest(BPIRequestObject request, MachineScanResponse scanData, BPIPerson person, string documentTypeId)
    {
        try
        {
            // The anonymous object fixes the JSON property names request, documents, person and
            // documentTypeId; documents is scanData.data, or null when scanData is null.
            var body = JsonConvert.SerializeObject(new { request, documents = scanData?.data, person, documentTypeId });
            var response = await Send(HttpMethod.Post, "requests", new StringContent(body, System.Text.Encoding.UTF8, "application/json"));
            // The whole response body, unparsed, is the id, so a body that is a JSON string keeps
            // its quotes. A non-success status returns null without a log entry, unlike an
            // exception.
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
        }
        catch (Exception ex)
        {
            _logger.LogError($"BPI save request error {ex.Message}");
            return null;
        }
    }

    private async Task<T> Get<T>(string url)
    {
        try
        {
            var response = await Send(HttpMethod.Get, url);
            // EnsureSuccessStatusCode throws for a non-success status, so HTTP errors reach the
            // same catch as network and parse errors; a body of literal null deserialises to null
            // without an error.
            return JsonConvert.DeserializeObject<T>(await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync());
        }
        catch (Exception ex)
        {
            _logger.LogError($"BPI {url} error {ex.Message}");
            return default;
        }
    }

    private async Task<HttpResponseMessage> Send(HttpMethod method, string url, HttpContent? content = null)
    {
        var request = new HttpRequestMessage(method, url) { Content = content };
        // GetToken is awaited for each request, so a failure to get a token surfaces as an
        // exception caught by Get or SaveRequest, and the request is never sent.
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await _authService.GetToken());
        return await _httpClient.SendAsync(request);
    }
}
