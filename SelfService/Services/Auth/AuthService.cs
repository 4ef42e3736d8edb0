/*
 * Obtains an access token by posting client credentials as a form to the configured token URL and
 * reading access_token from the JSON reply. The type parameter picks which injected config the
 * service uses.
 */
using Newtonsoft.Json;

namespace SelfService.Services.Auth;

public class AuthService<T> where T : IAuthConfig
{
    private readonly HttpClient _keycloakHttpClient;
    private readonly ILogger _logger;
    private readonly IAuthConfig _keycloakConfig;

    public AuthService(IHttpClientFactory httpFactory, ILogger<AuthService<T>> logger, T config)
    {
        _keycloakHttpClient = httpFactory.CreateClient("internal-keycloak");
        _logger = logger;
        _keycloakConfig = config;
    }

    public async Task<string?> GetToken()
    {
        var parameters = new Dictionary<string, string>
        {
            { "grant_type", _keycloakConfig.GrantType },
            { "client_id", _keycloakConfig.ClientId },
            { "client_secret", _keycloakConfig.Secret }
        };

        try
        {
            var tokenResponse = await _keycloakHttpClient.PostAsync(_keycloakConfig.TokenUrl,
                new FormUrlEncodedContent(parameters));

            // The body is read and parsed whatever the status code, so an error reply without
            // access_token returns null instead of throwing.
            var rawData = await tokenResponse.Content.ReadAsStringAsync();

            var data = JsonConvert.DeserializeObject<Token>(rawData);

            _logger.LogDebug($"Auth token response from {_keycloakConfig.Url} -> {tokenResponse.StatusCode}");

            return data?.AccessToken;
        }
        catch (Exception e)
        {
            // Only transport or parse failures reach here; they are logged and then rethrown to
            // the caller unchanged.
            _logger.LogError($"Auth error response from {_keycloakConfig.Url} with error {e.Message}");
            throw;
        }
    }
}
