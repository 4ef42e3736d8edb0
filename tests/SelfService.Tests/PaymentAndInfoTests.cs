/*
 * Drives the pay and information pages with bUnit against a real loopback Kestrel server that
 * answers every back-end, records each request and returns fixed JSON per path. InitializeAsync
 * starts that server on a free port, then points every URL setting, including the external token
 * endpoint, at it. It also registers the app's HTTP clients and services much as Program.cs does.
 * Payment tests render NoteInfo for vouchers the server reports as READY or CANCELED. They check
 * that a payment is requested only once, that it is reported back with the email, and that invalid
 * input sends nothing. The information test walks a search, a reason pick and a period pick, and
 * checks how dates are sent under a UTC+2 time zone.
 */
using System.Globalization;
using System.Text;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using SelfService.Components.Layout;
using SelfService.Components.Pages;
using SelfService.Services;
using SelfService.Services.Abstraction;
using SelfService.Services.Auth;
using SelfService.Services.Translate;

namespace SelfService.Tests;

/// <summary>
/// The pay and information flows through the app's services, registered as Program.cs does, with
/// the token server, the portal, IXRIDEX and the machine API answered by one loopback server of
/// the test (the portal client builds its own HttpClient, so it needs a real address).
/// </summary>
public class PaymentAndInfoTests : IAsyncLifetime
{
    /// <summary>
    /// The request log is written from Kestrel threads and read by the tests, so additions are
    /// locked.
    /// </summary>
    private readonly List<string> _requests = new();
    private WebApplication _server = null!;
    private BunitContext _ctx = null!;

    // The texts of ro-RO, as Program.cs sets the culture; a culture flows to the renderer's calls.
    public PaymentAndInfoTests() => CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("ro-RO");

    [Fact]
    public void PayFlowPaysAReadyNoteAndReportsThePayment()
    {
        // Voucher 10000000000001 is answered as READY, 10.5 RON, so the note is payable.
        var note = _ctx.Render<NoteInfo>(p => p.Add(n => n.VoucherNumber, "10000000000001"));
        PayButton(note);
        note.Find("#email").Input("client@example.com");
        // A second tap while the terminal is busy starts no second payment.
        PayButton(note).Click();
        // The first click is still waiting on the 500 ms terminal delay when this second click
        // lands.
        PayButton(note).Click();

        note.WaitForAssertion(() => Assert.Contains("mat-toast-info", note.Markup));
        // Exactly one PayWithPos request proves the second tap was ignored.
        Assert.Single(_requests, r => r.Contains("PayWithPos"));
        // The amount is sent as 10.5 with a dot even though the culture is ro-RO, whose decimal
        // separator is a comma.
        Assert.Contains("POST /Machine/PayWithPos?amount=10.5&voucherNumber=10000000000001", _requests);
        // The completion report carries the bearer token tok from the token route, the email the
        // user typed and the terminal's success flag.
        Assert.Contains(_requests, r => r.StartsWith("POST /api/v1/calculation-notes/pos-payment-complete/v2 Bearer tok") && r.Contains("\"email\":\"client@example.com\"") && r.Contains("\"isSuccess\":true"));
    }

    [Fact]
    public void PayFlowRefusesANoteInAWrongStateAndABadEmail()
    {
        var canceled = _ctx.Render<NoteInfo>(p => p.Add(n => n.VoucherNumber, "10000000000004"));
        // Voucher 10000000000004 is answered as CANCELED, and the error toast names that state.
        canceled.WaitForAssertion(() => Assert.Contains("CANCELED", canceled.Find(".mat-toast-error").TextContent));
        Assert.DoesNotContain(canceled.FindAll("button"), b => b.TextContent.Contains("payment"));

        var ready = _ctx.Render<NoteInfo>(p => p.Add(n => n.VoucherNumber, "10000000000001"));
        PayButton(ready);
        // "abc@" has no domain, so the pay click must be refused before any terminal call.
        ready.Find("#email").Input("abc@");
        PayButton(ready).Click();
        ready.WaitForAssertion(() => Assert.Single(ready.FindAll(".mat-toast-error")));
        Assert.DoesNotContain(_requests, r => r.Contains("PayWithPos"));
    }

    [Fact]
    public void InfoFlowGeneratesAVoucherForThePersonAndReasonOrPeriodAndOpensItsNote()
    {
        // A time zone ahead of UTC, as the kiosk's.
        var tz = Environment.GetEnvironmentVariable("TZ");
        // On Unix, TZ decides TimeZoneInfo.Local. The cache is cleared after setting it so the new
        // zone is actually read.
        Environment.SetEnvironmentVariable("TZ", "Europe/Bucharest");
        TimeZoneInfo.ClearCachedData();
        try
        {
            InfoFlow();
        }
        finally
        {
            // TZ and the cache are restored in finally, so a failing flow does not leave later
            // tests in the Bucharest zone.
            Environment.SetEnvironmentVariable("TZ", tz);
            TimeZoneInfo.ClearCachedData();
        }
    }

    private void InfoFlow()
    {
        // Info is rendered inside MainLayout, as in the app.
        var layout = _ctx.Render<MainLayout>(p => p.Add(l => l.Body, (RenderFragment)(b => { b.OpenComponent<Info>(0); b.CloseComponent(); })));
        layout.Find("#search").Input("1800101221144");
        // The first button starts the person search for the typed code.
        layout.FindAll("button")[0].Click();
        // The button in the result row picks the person the server returned.
        layout.WaitForElement("td button").Click();
        // Both reason lists load at once on the shared portal client: wait for both.
        layout.WaitForAssertion(() => Assert.Equal(2, layout.FindAll("select option[value='0']").Count));
        // Value "0" picks the first reason in the list, the only one the server returns, id r1.
        layout.FindAll("select")[0].Change("0");
        layout.FindAll("button").First(b => b.TextContent.Contains("arrow_right_alt")).Click();

        // The voucher number from the generate response becomes the note route, so the page
        // navigates to that note.
        layout.WaitForAssertion(() => Assert.EndsWith("/noteInfo/20260101000001", _ctx.Services.GetRequiredService<NavigationManager>().Uri));
        // The generate request carries the person's code and the chosen reason's id.
        Assert.Contains(_requests, r => r.StartsWith("POST /api/v1/portal-core/interf/complex-requests/generate-nc-request Bearer tok") && r.Contains("\"code\":\"1800101221144\"") && r.Contains("\"id\":\"r1\""));

        // The days picked for a period reach the portal as picked.
        layout.FindAll("select")[1].Change("0");
        layout.FindAll("input[type=date]")[0].Change("2026-12-10");
        layout.FindAll("input[type=date]")[1].Change("2026-12-11");
        // The second arrow button belongs to the period form.
        layout.FindAll("button").Where(b => b.TextContent.Contains("arrow_right_alt")).ElementAt(1).Click();
        // Midnight local time with a +02:00 offset shows that each date is sent as the local day
        // picked, not shifted to UTC. December in Bucharest is UTC+2.
        layout.WaitForAssertion(() => Assert.Contains(_requests, r => r.Contains("\"StartDate\":\"2026-12-10T00:00:00+02:00\",\"EndDate\":\"2026-12-11T00:00:00+02:00\"")));
    }

    /// <summary>
    /// The note loads after the first render; its pay button shows once it is payable.
    /// </summary>
    private static AngleSharp.Dom.IElement PayButton(IRenderedComponent<NoteInfo> note)
    {
        note.WaitForAssertion(() => Assert.Contains(note.FindAll("button"), b => b.TextContent.Contains("payment")));
        // Single also fails if more than one pay button is shown.
        return note.FindAll("button").Single(b => b.TextContent.Contains("payment"));
    }

    public async Task InitializeAsync()
    {
        var builder = WebApplication.CreateSlimBuilder();
        // Port 0 lets Kestrel pick a free port; the real address is read from Urls after the
        // start.
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        _server = builder.Build();
        // One terminal handler serves every path and method.
        _server.Run(async context =>
        {
            var body = await new StreamReader(context.Request.Body).ReadToEndAsync();
            var path = context.Request.Path + context.Request.QueryString;
            lock (_requests)
                _requests.Add($"{context.Request.Method} {path} {context.Request.Headers.Authorization} {body}".TrimEnd());
            // The terminal takes its time, as a card holder does.
            if (context.Request.Path == "/Machine/PayWithPos")
                await Task.Delay(500);
            // The answer is chosen by path alone, without the query. Any unlisted path gets "{}".
            await context.Response.WriteAsync(context.Request.Path.Value switch
            {
                "/realms/external/protocol/openid-connect/token" => """{"access_token":"tok"}""",
                "/api/v1/common-nomen/cc-reasons/active" => """[{"id":"r1","code":"C1","description":"Reason one"}]""",
                "/api/v1/portal-core/interf/rc-core/persons/natural/search" => """{"content":[{"code":"1800101221144","id":"3b0f1c2e-7a4d-4e55-9c1a-5d2b8e0a1001"}]}""",
                "/api/v1/portal-core/interf/complex-requests/generate-nc-request" => """{"header":{"voucherNumber":"20260101000001"}}""",
                "/api/v1/calculation-notes/voucher/10000000000001" => """{"stare":"READY","email":null,"moneda":"RON","valoare":10.5}""",
                "/api/v1/calculation-notes/voucher/10000000000004" => """{"stare":"CANCELED","email":null,"moneda":"RON","valoare":90}""",
                "/Machine/PayWithPos" => """{"isSuccess":true,"data":{"posResponse":{"transactionDate":"2026-12-14T10:00:00"}}}""",
                _ => "{}"
            });
        });
        await _server.StartAsync();
        // A trailing slash is added so that relative paths, such as the token route, resolve under
        // the server's root.
        var url = _server.Urls.First() + "/";
        // Every back-end URL points at the one loopback server. The internal token settings are
        // left empty, and the external one goes through ExternalKeycloakData, base64 of a JSON
        // object whose TokenUrl is the route answered with token tok.
        var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["PortalUrl"] = url,
            ["IXRIDEXUrl"] = url,
            ["MachineApiUrl"] = url,
            ["InternalKeycloak:Url"] = url,
            ["InternalKeycloak:ClientId"] = "",
            ["InternalKeycloak:Secret"] = "",
            ["InternalKeycloak:GrantType"] = "",
            ["InternalKeycloak:TokenUrl"] = "",
            ["ExternalKeycloakData"] = Convert.ToBase64String(Encoding.UTF8.GetBytes($$"""{"Url":"{{url}}","ClientId":"kiosk","Secret":"s","GrantType":"client_credentials","TokenUrl":"realms/external/protocol/openid-connect/token"}"""))
        }).Build();

        _ctx = new BunitContext();
        // DefaultWaitTimeout is static in bUnit, so these 10 s apply to every wait in the process
        // and leave room for the 500 ms terminal delays.
        BunitContext.DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        _ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        _ctx.Services.AddSingleton<IConfiguration>(config);
        // AddHttpClients is the app's own registration, so the named clients get the same base
        // addresses as in production.
        _ctx.Services.AddHttpClients(config);
        _ctx.Services.AddTransient<AuthService<ExternalKeycloakConfig>>();
        _ctx.Services.AddSingleton<IMachineService, MachineService>();
        _ctx.Services.AddSingleton<IXRIDEXService>();
        _ctx.Services.AddSingleton<PortalService>();
        _ctx.Services.AddLocalization(o => o.ResourcesPath = "Resources");
        _ctx.Services.AddSingleton<IStringLocalizerFactory, JsonStringLocalizerFactory>();
    }

    public async Task DisposeAsync()
    {
        // The renderer is disposed before the server, so no component is still calling it when it
        // stops.
        await _ctx.DisposeAsync();
        await _server.DisposeAsync();
    }
}
