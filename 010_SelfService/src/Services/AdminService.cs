using Newtonsoft.Json;

namespace SelfService.Services;

/// <summary>
/// Calls the admin back-end ("admin" client): the machine's ping, its configuration (county and
/// disabled flows) and the static information pages.
/// </summary>
public class AdminService
{
    private readonly HttpClient _httpClient;
    private readonly ILogger<AdminService> _logger;

    public AdminService(IHttpClientFactory httpFactory, ILogger<AdminService> logger)
    {
        _httpClient = httpFactory.CreateClient("admin");
        _logger = logger;
    }

    public async Task Ping()
    {
        try
        {
            var response = await _httpClient.PostAsync($"machines/ping?machineCode={Uri.EscapeDataString(Machine.MachineCode)}", null);
            _logger.LogInformation($"Ping {response.StatusCode}");
        }
        catch (Exception ex)
        {
            _logger.LogError($"Ping error {ex.Message}");
        }
    }

    /// <summary>
    /// Keeps the last known configuration when the back-end cannot be read.
    /// </summary>
    public async Task GetConfig()
    {
        try
        {
            var result = await _httpClient.GetStringAsync($"machines/config?machineCode={Uri.EscapeDataString(Machine.MachineCode)}");
            var config = JsonConvert.DeserializeObject<MachineConfig>(result)!;
            var settings = JsonConvert.DeserializeObject<MachineSettings>(config.MachineSettings) ?? new MachineSettings();
            Machine.County = config.County;
            Machine.DisabledFlows = settings.DisabledFlows;
        }
        catch (Exception ex)
        {
            _logger.LogError($"Config error {ex.Message}");
        }
    }

    public async Task<IEnumerable<StaticPageItem>> GetStaticPages(string type)
    {
        try
        {
            var result = await _httpClient.GetStringAsync($"static-pages/{Uri.EscapeDataString(type)}");
            return JsonConvert.DeserializeObject<List<StaticPageItem>>(result) ?? new List<StaticPageItem>();
        }
        catch (Exception ex)
        {
            _logger.LogError($"Static pages {type} error {ex.Message}");
            return new List<StaticPageItem>();
        }
    }
}
