using Newtonsoft.Json;

namespace SelfService.Services;

/// <summary>
/// Calls the admin back-end ("admin" client): the machine's ping, its configuration (county and
/// disabled flows, print page limit), the static information pages and the forms to print.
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
            Machine.MaxNumberOfPrintPages = settings.MaxNumberOfPrintPages;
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

    /// <summary>
    /// The forms of one register (App: RC, RBR or BPI).
    /// </summary>
    public async Task<IEnumerable<FormItem>> GetForms(string app)
    {
        try
        {
            var result = await _httpClient.GetStringAsync($"forms?app={Uri.EscapeDataString(app)}");
            return JsonConvert.DeserializeObject<List<FormItem>>(result) ?? new List<FormItem>();
        }
        catch (Exception ex)
        {
            _logger.LogError($"Forms {app} error {ex.Message}");
            return new List<FormItem>();
        }
    }

    /// <summary>
    /// Saves the form's PDF file in the temporary folder and returns its path, or null when it
    /// cannot be read.
    /// </summary>
    public async Task<string?> GetFormFile(FormItem form)
    {
        try
        {
            var filePath = Path.Combine(Path.GetTempPath(), $"{form.FormId}.pdf");
            await File.WriteAllBytesAsync(filePath, await _httpClient.GetByteArrayAsync($"forms/{form.FormId}/file"));
            return filePath;
        }
        catch (Exception ex)
        {
            _logger.LogError($"Form {form.FormId} error {ex.Message}");
            return null;
        }
    }
}
