/*
 * Tests the SelfService kiosk web app in two ways. One runs the full host from Program.cs, with
 * both named HttpClients, machine and admin, answered by one in-memory Backends handler that
 * records every request. The other renders single components with bUnit and registers only the
 * services each component needs. The Backends handler can hold back the static-pages answers until
 * a TaskCompletionSource completes, which lets a test see a page before and after its sections
 * load. Several assertions read static Machine fields, so the state they hold is shared across
 * tests in the process.
 */
using System.Globalization;
using System.Net;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using SelfService.Components.Layout;
using SelfService.Components.Pages;
using SelfService.Services;
using SelfService.Services.Abstraction;
using SelfService.Services.Translate;

namespace SelfService.Tests;

/// <summary>
/// The web app as Program.cs starts it, with the machine API and the admin back-end answered by
/// <see cref="Backends"/>.
/// </summary>
public class KioskAppTests : IClassFixture<KioskAppTests.App>
{
    private readonly App _app;

    /// <summary>
    /// xUnit passes in the one App fixture, so all tests share one running host and one request
    /// log.
    /// </summary>
    public KioskAppTests(App app) => _app = app;

    [Fact]
    public async Task PingJobFetchesTheMachineCodeAndPingsTheAdminBackend()
    {
        // Program.cs schedules the first ping 5 s after the start.
        for (var i = 0; i < 100 && !_app.Backends.Requests.Contains("POST /machines/ping?machineCode=MC-1"); i++)
            await Task.Delay(200);

        // The log entry includes the X-API-KEY header, which shows that the MachineApiKey setting
        // is sent with the machine-code request.
        Assert.Contains("GET /Machine/MachineCode key=api-key", _app.Backends.Requests);
        Assert.Contains("POST /machines/ping?machineCode=MC-1", _app.Backends.Requests);
        // The fetched code is kept in the static Machine.MachineCode and reused in the ping query.
        Assert.Equal("MC-1", Machine.MachineCode);
    }

    [Fact]
    public async Task MenuShowsTheFlowsOfTheConfigurationAsDisabled()
    {
        // Loads the configuration the handler serves: county "40" and one disabled flow,
        // PRINT_BPI.
        await _app.Services.GetRequiredService<AdminService>().GetConfig();

        var html = await _app.CreateClient().GetStringAsync("/home");

        Assert.Equal("40", Machine.County);
        // A single overlay in the menu matches the single disabled flow.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(html, "disable-option-overlay"));
    }

    [Fact]
    public async Task StaticPageShowsItsSections()
    {
        var html = await _app.CreateClient().GetStringAsync("/static/FAQ");

        Assert.Contains("Question 1", html);
        // PageContent is rendered as HTML, not escaped.
        Assert.Contains("<p>Answer 2</p>", html);
    }

    [Fact]
    public void StaticPageSetsUpTheAccordionOnceItsSectionsAreLoaded()
    {
        // Holds back the static-pages answer until SetResult, so the page can be checked before
        // its sections exist.
        var answer = new TaskCompletionSource();
        var backends = new Backends { StaticPagesAnswered = answer.Task };
        using var ctx = new BunitContext();
        // Loose mode answers any JS call with a default value and records it, so initAccordion can
        // be counted without a script.
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        // The admin client gets an absolute base address; only the path and query reach Backends.
        ctx.Services.AddLogging().AddHttpClient("admin", c => c.BaseAddress = new Uri("http://127.0.0.1:5081/")).ConfigurePrimaryHttpMessageHandler(() => backends);
        ctx.Services.AddTransient<AdminService>();
        ctx.Services.AddLocalization(o => o.ResourcesPath = "Resources");
        ctx.Services.AddSingleton<IStringLocalizerFactory, JsonStringLocalizerFactory>();

        var page = ctx.Render<StaticPage>(p => p.Add(x => x.type, "FAQ"));
        // Before the answer arrives, initAccordion has not been called even once.
        Assert.Empty(ctx.JSInterop.Invocations["initAccordion"]);
        answer.SetResult();

        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".accordion").Count));
        // After the two sections render, initAccordion is called exactly once.
        page.WaitForAssertion(() => Assert.Single(ctx.JSInterop.Invocations["initAccordion"]));
    }

    [Fact]
    public void StartPageShowsRomanianAndSwitchesToEnglish()
    {
        using var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().Build());
        ctx.Services.AddLocalization(o => o.ResourcesPath = "Resources");
        ctx.Services.AddSingleton<IStringLocalizerFactory, JsonStringLocalizerFactory>();
        // Reuses the running host's singletons, so the component sees the machine state the host
        // already loaded.
        ctx.Services.AddSingleton(_app.Services.GetRequiredService<IMachineService>());
        ctx.Services.AddSingleton(_app.Services.GetRequiredService<AdminService>());
        // The default UI culture is saved because it applies to every new thread in the process,
        // not just this test.
        var culture = CultureInfo.DefaultThreadCurrentUICulture;
        CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("ro-RO");
        try
        {
            // Start is rendered inside MainLayout, because the language buttons live in the
            // layout.
            var layout = ctx.Render<MainLayout>(p => p.Add(l => l.Body, (RenderFragment)(b => { b.OpenComponent<Start>(0); b.CloseComponent(); })));
            Assert.Contains("Bine ați venit", layout.Markup);

            layout.Find("#en-US").Click();

            // The switch re-renders asynchronously, so the English text is awaited rather than
            // read at once.
            layout.WaitForAssertion(() => Assert.Contains("Welcome to the self-service terminal!", layout.Markup));
        }
        finally
        {
            // Both the default culture and the default UI culture are put back to the saved UI
            // culture, so later tests do not inherit ro-RO or en-US.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
        }
    }

    public class App : IDisposable
    {
        /// <summary>
        /// One Backends instance serves both named clients, so a single Requests list shows the
        /// whole call sequence.
        /// </summary>
        public Backends Backends { get; } = new();
        private readonly WebApplicationFactory<Program> _factory;

        public App()
        {
            _factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder =>
            {
                builder.UseSetting("MachineApiKey", "api-key");
                builder.ConfigureTestServices(services =>
                {
                    // Replacing the primary handler keeps each client's base address and other
                    // settings from Program.cs while routing its requests to Backends.
                    services.AddHttpClient("machine").ConfigurePrimaryHttpMessageHandler(() => Backends);
                    services.AddHttpClient("admin").ConfigurePrimaryHttpMessageHandler(() => Backends);
                });
            });
            // StartServer starts the host at once, so its scheduled ping job runs even in tests
            // that create no client.
            _factory.StartServer();
        }

        public IServiceProvider Services => _factory.Services;

        public HttpClient CreateClient() => _factory.CreateClient();

        public void Dispose() => _factory.Dispose();
    }

    /// <summary>
    /// Answers the machine code and the admin back-end's configuration and static pages (these once
    /// <see cref="StaticPagesAnswered"/> is done), and keeps the requests it got.
    /// </summary>
    public class Backends : HttpMessageHandler
    {
        /// <summary>
        /// Requests may arrive from the background job and from page renders at the same time, so
        /// writes are made under a lock.
        /// </summary>
        public List<string> Requests { get; } = new();
        public Task StaticPagesAnswered { get; init; } = Task.CompletedTask;

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var path = request.RequestUri!.PathAndQuery;
            // Only static-pages requests wait; all other paths are answered at once.
            if (path.StartsWith("/static-pages"))
                await StaticPagesAnswered;
            lock (Requests)
                Requests.Add($"{request.Method} {path}" + (request.Headers.TryGetValues("X-API-KEY", out var key) ? " key=" + key.First() : ""));
            // The configuration is matched by prefix, since its query string may vary. Any unknown
            // path gets "{}".
            var body = path switch
            {
                "/Machine/MachineCode" => """{"machineCode":"MC-1"}""",
                _ when path.StartsWith("/machines/config") => """{"County":"40","MachineSettings":"{\"DisabledFlows\":[\"PRINT_BPI\"]}"}""",
                "/static-pages/FAQ" => """[{"PageId":"8f1b6f0e-1d2a-4c55-9a51-1f0d2a6c0006","PageTitle":"Question 1","PageContent":"<p>Answer 1</p>"},{"PageId":"8f1b6f0e-1d2a-4c55-9a51-1f0d2a6c0007","PageTitle":"Question 2","PageContent":"<p>Answer 2</p>"}]""",
                _ => "{}"
            };
            // Every request is answered with 200, so error handling in the app is never exercised
            // here.
            return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(body) };
        }
    }
}
