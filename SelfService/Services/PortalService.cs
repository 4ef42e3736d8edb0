/*
 * Wraps a portal's HTTP API. Each public call first gets a client-credentials access token from a
 * Keycloak token endpoint, then sets it as the Bearer header on the shared portal client and sends
 * its request. Connection settings come from configuration, and the Keycloak settings are stored
 * as base64-encoded JSON. GetToken rethrows its errors; every other method logs failures and
 * returns an empty result, null or a fixed error string instead of throwing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelfService.Services.Auth;
using System.Text;
using System.Web;

namespace SelfService.Services
{
    internal class PortalService
    {
        private readonly HttpClient _httpClient;
        /// <summary>
        /// One handler serves both clients. The Manual option means only certificates placed in its
        /// ClientCertificates collection are sent; none is picked automatically.
        /// </summary>
        private readonly HttpClientHandler _handler;
        private readonly HttpClient _keycloakHttpClient;
        private readonly ILogger<IXRIDEXService> _logger;
        private readonly ExternalKeycloakConfig _keycloakConfig;

        public PortalService(IConfiguration config,ILogger<IXRIDEXService> logger)
        {
            _logger = logger;
            _handler = new HttpClientHandler()
            {
                ClientCertificateOptions = ClientCertificateOption.Manual
            };
            _httpClient = new HttpClient(_handler)
            {
                BaseAddress = new Uri(config.GetValue<string>("PortalUrl") ?? "")
            };
            // The setting is decoded from base64, read as UTF-8 JSON and parsed. A missing setting
            // becomes empty bytes and an empty string, which parses to null, so the record with
            // five empty fields is used instead.
            byte[] base64EncodedBytes = System.Convert.FromBase64String(config.GetSection("ExternalKeycloakData").Get<string>() ?? "");
            _keycloakConfig = JsonConvert.DeserializeObject<ExternalKeycloakConfig>(Encoding.UTF8.GetString(base64EncodedBytes) ?? "") ?? new ExternalKeycloakConfig("", "", "","","");
            _keycloakHttpClient = new HttpClient(_handler)
            {
                BaseAddress = new Uri(_keycloakConfig.Url)
            };
        }

        /// <summary>
        /// Posts grant type, client id and secret as a form body to TokenUrl, resolved against the
        /// Keycloak base address. The status code is logged but does not change the outcome. The
        /// result is the parsed body's AccessToken, or null when the body parses to null.
        /// </summary>
        public async Task<string> GetToken()
        {
            var values = new Dictionary<string, string>
            {
                { "grant_type", _keycloakConfig.GrantType },
                { "client_id", _keycloakConfig.ClientId },
                { "client_secret", _keycloakConfig.Secret }
            };
            try
            {
                var tokenResponse = await _keycloakHttpClient.PostAsync(_keycloakConfig.TokenUrl, new FormUrlEncodedContent(values));
                var stringResult = await tokenResponse.Content.ReadAsStringAsync();
                var resultObject = JsonConvert.DeserializeObject<Token>(stringResult);

                _logger.LogInformation($"Token response {tokenResponse.StatusCode} ");

                return resultObject?.AccessToken;
            }
            catch (Exception ex)
            {
                _logger.LogInformation($"Token error {ex.Message}");
                // Rethrown so that each caller's catch block turns a token failure into its own
                // empty or error result.
                throw ex;
            }
        }

        /// <summary>
        /// Asks for the first page, up to 100 active companies, filtered by cui and/or rc.
        /// </summary>
        public async Task<List<CompanySearchResultItem>> Search(string cui,string rc)
        {
            try
            {
                _logger.LogInformation($"Search with cui={cui}/nrOrdineRc={rc} started");
                var token = await GetToken();

                // Each call swaps a fresh token into the shared client's default headers. Remove
                // comes first because Authorization holds a single value and Add does not replace
                // one that is already there.
                _httpClient.DefaultRequestHeaders.Remove("Authorization");
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                // A filter is appended only when it is non-blank. For example, cui "123" with a
                // blank rc ends the query in active=true&companyCui=123, with no companyRcNr.
                var response = await _httpClient.GetAsync($"api/v1/portal-core/interf/rc-core/companies/recom/search/company?page=0&size=100&active=true{(string.IsNullOrWhiteSpace(cui) ? "" : "&companyCui=" + cui)}{(string.IsNullOrWhiteSpace(rc) ? "" : "&companyRcNr=" + rc)}");
                if (response.IsSuccessStatusCode)
                {
                    using var responseStream = await response.Content.ReadAsStreamAsync();
                    using var currReader = new StreamReader(responseStream);
                    var result = currReader.ReadToEnd();
                    var companySearchResult = JsonConvert.DeserializeObject<CompanySearchResult>(result);
                    _logger.LogDebug($"Search result {result}");
                    // A literal null body leaves companySearchResult null. The dereference then
                    // throws, and the catch returns an empty list.
                    return companySearchResult!.Content;
                }
                else
                {
                    _logger.LogInformation($"Search failed for cui={cui}/nrOrdineRc={rc} failed with status code {response.StatusCode} - content {await response.Content.ReadAsStringAsync()}");
                    // A failed status and an exception both give the same empty list as a search
                    // with no matches.
                    return new List<CompanySearchResultItem>();
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($"Search error {ex.Message}");
                return new List<CompanySearchResultItem>();
            }
        }

        public async Task<PersonSearchResult> SearchPersonInPortal(string cnp)
        {
            try
            {
                _logger.LogInformation($"Search person with {cnp} started");
                var token = await GetToken();

                _httpClient.DefaultRequestHeaders.Remove("Authorization");
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                // This path starts with a slash, so it resolves from the root of PortalUrl's host.
                // Any path segment in PortalUrl is dropped, unlike with the other, relative paths.
                var response = await _httpClient.GetAsync($"/api/v1/portal-core/interf/rc-core/persons/natural/search?code={cnp}");
                // A non-success status throws here and goes to the catch, which returns an empty
                // result.
                response.EnsureSuccessStatusCode();

                using var responseStream = await response.Content.ReadAsStreamAsync();
                using var currReader = new StreamReader(responseStream);
                var result = currReader.ReadToEnd();
                // A null body still gives an object whose Content list is empty.
                return JsonConvert.DeserializeObject<PersonSearchResult>(result) ?? new PersonSearchResult();
            }
            catch (Exception ex)
            {
                _logger.LogError($"Search person error {ex.Message}");
                return new PersonSearchResult();
            }
        }

        public async Task<string> GetTNC()
        {
            // The language comes from the current thread's culture; en-US gives language=en.
            var culture = Thread.CurrentThread.CurrentCulture;
            // Built outside the try so that the catch can log it.
            string url = "api/v1/portal-core/interf/document-menus/menu-code/TNC_FI?language=" + culture.TwoLetterISOLanguageName;
            try
            {
                
                var token = await GetToken();

                _httpClient.DefaultRequestHeaders.Remove("Authorization");
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                var response = await _httpClient.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    using var responseStream = await response.Content.ReadAsStreamAsync();
                    using var currReader = new StreamReader(responseStream);
                    var result = currReader.ReadToEnd();
                    JObject? tncDocument = JsonConvert.DeserializeObject<JObject>(result);
                    return tncDocument!.SelectToken("docHtml")!.Value<string>()!;
                }
                else
                {
                    _logger.LogInformation($"Failed loading TNC with from {url} with status code={response.StatusCode}, content = {await response.Content.ReadAsStringAsync()}");
                    // Failures return this fixed marker instead of HTML, so callers must compare
                    // against it to detect an error.
                    return "ERROR_LOADING_TNC";
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($"Exception loading TNC from {url} with message {ex.Message}");
                return "ERROR_LOADING_TNC";
            }
        }

        public async Task<List<DictionaryItem>> GetReasons()
        {
            try
            {
                var token = await GetToken();

                _httpClient.DefaultRequestHeaders.Remove("Authorization");
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                // Requests up to 999 active reason entries.
                var response = await _httpClient.GetAsync($"api/v1/common-nomen/cc-reasons/active?maxResult=999");
                if (response.IsSuccessStatusCode)
                {
                    using var responseStream = await response.Content.ReadAsStreamAsync();
                    using var currReader = new StreamReader(responseStream);
                    var result = currReader.ReadToEnd();
                    // The body must be a JSON array; any other shape throws, and the catch returns
                    // an empty list.
                    return JsonConvert.DeserializeObject<List<DictionaryItem>>(result);
                }
                else
                {
                    _logger.LogInformation($"Error loading reasons {response.StatusCode} {await response.Content.ReadAsStringAsync()}");
                    return new List<DictionaryItem>();
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($"Reasons loading error {ex.Message}");
                return new List<DictionaryItem>();
            }
        }

        /// <summary>
        /// Returns the parsed voucher whose header carries the VoucherNumber. Null stands for
        /// either a failed status or an exception, and the two cannot be told apart from the return
        /// value.
        /// </summary>
        public async Task<NewVoucher?> GenerateVoucher(string serializedData)
        {
            try
            {
                _logger.LogInformation($"Generate voucher with {serializedData} started");
                var token = await GetToken();

                _httpClient.DefaultRequestHeaders.Remove("Authorization");
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                // The caller's string is sent unchanged as UTF-8 with an application/json content
                // type.
                var stringContent = new StringContent(serializedData, System.Text.Encoding.UTF8, "application/json");

                var response = await _httpClient.PostAsync("api/v1/portal-core/interf/complex-requests/generate-nc-request", stringContent);
                if (response.IsSuccessStatusCode)
                {
                    using var responseStream = await response.Content.ReadAsStreamAsync();
                    using var currReader = new StreamReader(responseStream);
                    var result = currReader.ReadToEnd();

                    return JsonConvert.DeserializeObject<NewVoucher>(result);
                }
                else
                {
                    _logger.LogInformation($"HTTP Error generating voucher {response.StatusCode} {await response.Content.ReadAsStringAsync()}");
                    return null;
                }
               
               
            }
            catch (Exception ex)
            {
                _logger.LogError($"Error generating voucher {ex.Message}");
                return null;
            }
        }
    }
}
