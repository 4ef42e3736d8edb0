using Newtonsoft.Json;
using SelfService.Services.Auth;
using System.Text;

namespace SelfService.Services;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers the clients of the machine API, the back-ends and the internal identity server,
    /// each with the base address its setting names, and the two identity server configs.
    /// </summary>
    public static IServiceCollection AddHttpClients(this IServiceCollection services, IConfiguration config)
    {
        var internalKeycloak = config.GetSection("InternalKeycloak").Get<InternalKeycloakConfig>() ?? new InternalKeycloakConfig("", "", "", "", "");
        services.AddSingleton(internalKeycloak);
        // Same base64 JSON setting that PortalService reads.
        var externalKeycloak = JsonConvert.DeserializeObject<ExternalKeycloakConfig>(Encoding.UTF8.GetString(Convert.FromBase64String(config.GetValue<string>("ExternalKeycloakData") ?? "")));
        services.AddSingleton(externalKeycloak ?? new ExternalKeycloakConfig("", "", "", "", ""));

        services.AddHttpClient();
        services.AddHttpClient("internal-keycloak", c => c.BaseAddress = new Uri(internalKeycloak.Url));
        services.AddHttpClient("machine", c =>
        {
            c.BaseAddress = new Uri(config.GetValue<string>("MachineApiUrl") ?? "");
            c.DefaultRequestHeaders.Add("X-API-KEY", config.GetValue<string>("MachineApiKey"));
        })
            // The machine API server serves loopback callers only, with its own self-signed certificate.
            .ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler { ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator });
        services.AddHttpClient("admin", c => c.BaseAddress = new Uri(config.GetValue<string>("AdminUrl") ?? ""));
        services.AddHttpClient("ixridex", c => c.BaseAddress = new Uri(config.GetValue<string>("IXRIDEXUrl") ?? ""));
        services.AddHttpClient("bpi", c => c.BaseAddress = new Uri(config.GetValue<string>("BPIUrl") ?? ""));
        return services;
    }
}
