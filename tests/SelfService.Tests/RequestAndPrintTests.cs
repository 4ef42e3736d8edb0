/*
 * Renders the Request, BPIRequestInfoPF and Print components in a bUnit context whose services are
 * registered from the application's own setup, with every named HTTP client routed to one
 * in-memory handler. The tests drive the UI by clicking and typing, wait for the markup to change,
 * then check the rendered text and the POSTs the handler recorded. xUnit builds a new class
 * instance for each test, so each test gets its own context, handler and request log.
 */
using System.Net;
using Bunit;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using SelfService.Components.Pages;
using SelfService.Components.Shared;
using SelfService.Services;
using SelfService.Services.Abstraction;
using SelfService.Services.Auth;
using SelfService.Services.Translate;

namespace SelfService.Tests;

/// <summary>
/// The request and print pages with their services registered as in Program.cs; the machine API, the
/// admin back-end, BPI and the token server are answered by <see cref="Backends"/>.
/// </summary>
public class RequestAndPrintTests : IDisposable
{
    /// <summary>
    /// A single handler instance answers all four named clients, so its Requests list collects
    /// POSTs from every back-end.
    /// </summary>
    private readonly Backends _backends = new();
    private readonly BunitContext _ctx = new();

    public RequestAndPrintTests()
    {
        var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["MachineApiUrl"] = "https://127.0.0.1:5001/", ["AdminUrl"] = "http://127.0.0.1:5081/", ["BPIUrl"] = "http://127.0.0.1:5085/", ["ExternalKeycloakData"] = "",
            ["InternalKeycloak:Url"] = "http://127.0.0.1:5084/", ["InternalKeycloak:ClientId"] = "kiosk", ["InternalKeycloak:Secret"] = "secret",
            ["InternalKeycloak:GrantType"] = "client_credentials", ["InternalKeycloak:TokenUrl"] = "realms/internal/protocol/openid-connect/token"
        }).Build();
        // The handler overrides come after AddHttpClients so they apply to the same client names,
        // and the primary handler they set is the one that is used.
        _ctx.Services.AddLogging().AddHttpClients(config);
        foreach (var client in new[] { "machine", "admin", "bpi", "internal-keycloak" })
            _ctx.Services.AddHttpClient(client).ConfigurePrimaryHttpMessageHandler(() => _backends);
        _ctx.Services.AddTransient<AuthService<InternalKeycloakConfig>>();
        _ctx.Services.AddSingleton<IMachineService, MachineService>();
        _ctx.Services.AddSingleton<BPIService>();
        _ctx.Services.AddTransient<AdminService>();
        _ctx.Services.AddSingleton<ResponseMessageService>();
        // Loose mode returns default results for JavaScript calls that no test sets up, so
        // components that call into JS still render.
        _ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        _ctx.Services.AddLocalization(o => o.ResourcesPath = "Resources");
        // This registration comes after AddLocalization, so resolving the factory returns the
        // JSON-based one.
        _ctx.Services.AddSingleton<IStringLocalizerFactory, JsonStringLocalizerFactory>();
    }

    [Fact]
    public void RequestGoesFromIdScanToTheReceiptAndStopsAtAnUnknownPerson()
    {
        var page = _ctx.Render<Request>();
        // The card click and the two button clicks run the ID and document scans. The scanned
        // identity number matches no case in /persons, which answers an empty list, so the
        // unknown-person message appears.
        page.Find(".mdc-card__primary-action").Click();
        page.Find("button").Click();
        page.Find("button").Click();
        page.WaitForAssertion(() => Assert.Contains("Nu am identificat in baza de date o persoana", page.Markup));

        // This number matches the first /persons case and gives person p1. The test then picks the
        // second of the two radio buttons and submits.
        page.Find("#cnp").Input("1800101400011");
        page.Find("button").Click();
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("input[type=radio]").Count));
        page.FindAll("input[type=radio]")[1].Change("");
        page.FindAll("button").Last().Click();

        // The receipt fills the /templates/recipisa placeholders from /requests/req-1. Replacing
        // dots with slashes lets the date match whether the culture prints it with dots or
        // slashes.
        page.WaitForAssertion(() => Assert.Contains("Recipisa 1001 din 14/12/2026: Ion Popescu, La ghiseu", page.Markup.Replace('.', '/')));
        // The scanned page's file name is in the posted body, so the log marks this POST with
        // page.jpg.
        Assert.Contains("POST /requests page.jpg", _backends.Requests);
    }

    [Fact]
    public void RequestDetailsOfAPersonWithoutAnAddressShowItsMessage()
    {
        // This number resolves to person p2. /persons/p2/addresses is not matched, so it gets the
        // default empty lists. The missing-address message and the absence of shimmer placeholders
        // show that loading finished.
        var details = _ctx.Render<BPIRequestInfoPF>(p => p.Add(x => x.IdData, new IdData { IdentityNumber = "1900303400033" }));

        details.WaitForAssertion(() => Assert.Contains("Nu am identificat o adresa fizica", details.Markup));
        Assert.Empty(details.FindAll(".shimmer"));
    }

    [Fact]
    public void RequestDetailsLoadWhenTheUserHasNoRoleOfThatName()
    {
        // This replaces the default role name before rendering. The test only checks that the
        // details still load and show two radio buttons.
        _backends.UserRole = """{"roles":[{"idRole":"r2","roleName":"Consultare"}]}""";
        var details = _ctx.Render<BPIRequestInfoPF>(p => p.Add(x => x.IdData, new IdData { IdentityNumber = "1800101400011" }));

        details.WaitForAssertion(() => Assert.Equal(2, details.FindAll("input[type=radio]").Count));
    }

    [Fact]
    public void PrintRefusesAFormOverThePageLimitAndPrintsTheOthers()
    {
        // /forms returns two forms, one of 2 pages and one of 12, and the page shows one button
        // for each.
        var page = _ctx.Render<Print>(p => p.Add(x => x.type, "RC"));
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("button").Count));

        // The second button belongs to the 12-page form. An error toast and no PrintDocument POST
        // show that it was refused before any print call.
        page.FindAll("button")[1].Click();
        page.WaitForAssertion(() => Assert.Contains("mat-toast-error", page.Markup));
        Assert.DoesNotContain(_backends.Requests, r => r.StartsWith("POST /Machine/PrintDocument"));

        page.FindAll("button")[0].Click();
        page.WaitForAssertion(() => Assert.Contains("mat-toast-info", page.Markup));
        Assert.Contains("POST /Machine/PrintDocument %PDF-1.4 form 1", _backends.Requests);
    }

    public void Dispose() => _ctx.Dispose();

    /// <summary>
    /// Answers each back-end's calls from fixed data (BPI only with a bearer token) and keeps the
    /// posts it got with a mark of their content.
    /// </summary>
    public class Backends : HttpMessageHandler
    {
        /// <summary>
        /// Each entry has the form "POST path mark". Adds are locked because component tasks can
        /// send requests at the same time.
        /// </summary>
        public List<string> Requests { get; } = new();
        public string UserRole { get; set; } = """{"roles":[{"idRole":"r","roleName":"Prelucrare CFPJ IXRIDEX"}]}""";

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var path = request.RequestUri!.PathAndQuery;
            // The body is read for every method, and before the BPI check, so a POST that the
            // check rejects is still logged.
            var content = request.Content == null ? "" : await request.Content.ReadAsStringAsync(cancellationToken);
            if (request.Method == HttpMethod.Post)
                lock (Requests) Requests.Add($"POST {path.Split('?')[0]} " + (content.Contains("%PDF") ? content[content.IndexOf("%PDF")..].Split('\r')[0] : content.Contains("page.jpg") ? "page.jpg" : ""));
            // Port 5085 is the configured BPIUrl. A call there succeeds only with the bearer value
            // "token", which is the access token returned by the token path below.
            if (request.RequestUri.Port == 5085 && request.Headers.Authorization?.Parameter != "token")
                return new HttpResponseMessage(HttpStatusCode.Unauthorized);
            // Routing ignores the query string. /persons instead looks at how the full path ends
            // to choose a person. The default answer has both "data" and "Data" keys, so either
            // casing reads as an empty list.
            var body = path.Split('?')[0] switch
            {
                "/realms/internal/protocol/openid-connect/token" => """{"access_token":"token"}""",
                "/Machine/ScanIdentityCard" => """{"isSuccess":true,"data":{"readInformation":{"familyName":"POPESCU","otherNames":"ION","identityNumber":"1111111111119"},"fileScan":{"content":"aWQ="}}}""",
                "/Machine/ScanDocument" => """{"isSuccess":true,"data":[{"fileName":"page.jpg","content":"cGFnZQ==","fileExtension":".jpg"}]}""",
                "/Machine/PrintDocument" => """{"isSuccess":true,"errorMessage":""}""",
                "/templates/recipisa" => "Recipisa [regNr] din [date]: [fullName], [reqMode]",
                "/forms" => """[{"FormId":"00000000-0000-0000-0000-000000000001","FormName":"Cerere","number":1,"NoOfPages":2},{"FormId":"00000000-0000-0000-0000-000000000002","FormName":"Model","number":2,"NoOfPages":12}]""",
                "/forms/00000000-0000-0000-0000-000000000001/file" => "%PDF-1.4 form 1",
                "/persons" => path.EndsWith("1800101400011") ? """{"data":[{"id":"p1","firstName":"Ion","lastName":"Popescu","identificationCode":"1800101400011"}]}"""
                    : path.EndsWith("1900303400033") ? """{"data":[{"id":"p2"}]}""" : """{"data":[]}""",
                "/persons/p1/addresses" => """{"Data":[{"partAddressId":"pa1"}]}""",
                "/persons/p1/emails" => """{"Data":[{"id":"e1","address":"ion@example.ro"}]}""",
                "/application-types" => """{"data":[{"id":"ibpf","mnemonic":"IBPF"}]}""",
                "/debtors" => """{"data":[{"applicationId":"d1"}]}""",
                "/document-types" => """{"Data":[{"id":"cfipf","name":"Cerere","mnemonic":"CFIPF"}]}""",
                "/application-types/cfipf/response-methods" => """{"Data":[{"id":"g","receivingMode":{"id":"rg","name":"La ghiseu","mnemonic":"G"}}]}""",
                "/user-role" => UserRole,
                "/counties" => "[]",
                "/requests" => "req-1",
                "/requests/req-1" => """{"inputNumberIxridex":1001,"inputDateIxridex":"2026-12-14","transmissionTypes":[{"name":"La ghiseu"}]}""",
                _ => """{"data":[],"Data":[]}"""
            };
            // Every path, whether listed or not, gets a 200 response.
            return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(body) };
        }
    }
}
