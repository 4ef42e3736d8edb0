namespace SelfService.Services;

/// <summary>
/// Composes a message from a template of the admin back-end ("admin" client) by replacing each
/// placeholder key with its value.
/// </summary>
public class ResponseMessageService
{
    private readonly IHttpClientFactory _httpFactory;
    private readonly ILogger<ResponseMessageService> _logger;

    public ResponseMessageService(IHttpClientFactory httpFactory, ILogger<ResponseMessageService> logger)
    {
        _httpFactory = httpFactory;
        _logger = logger;
    }

    public async Task<string> ComposeResponseMessage(string templateCode, Dictionary<string, string> variables)
    {
        try
        {
            var template = await _httpFactory.CreateClient("admin").GetStringAsync($"templates/{templateCode}");
            return variables.Aggregate(template, (text, v) => text.Replace(v.Key, v.Value));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Template {templateCode} error {ex.Message}");
            return string.Empty;
        }
    }
}
