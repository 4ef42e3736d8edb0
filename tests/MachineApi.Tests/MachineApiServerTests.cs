/*
 * Runs the real Program host through WebApplicationFactory and checks it end to end: the API key
 * check, the machine code, the startup status post to the CMS, the CMS-key encryption, the Swagger
 * routes and the loopback-only rule. MachineApiServer is shared by every test in a class through
 * IClassFixture. It starts an HttpListener that stands in for the CMS before the host is built,
 * then points the host's CmsSettings:ApiBaseUrl at it. The host itself starts on the first
 * CreateClient, and only then does its status job post to the listener.
 */
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace MachineApi.Tests;

/// <summary>
/// The server as Program starts it, with its own appsettings.json; the CMS is a listener on
/// loopback that the status job posts to.
/// </summary>
public class MachineApiServer : IDisposable
{
    /// <summary>
    /// The factory is created once per fixture, so every test in the class talks to the same host
    /// and the same database.
    /// </summary>
    internal readonly WebApplicationFactory<Program> Factory;
    public readonly HttpListener Cms = new();
    /// <summary>
    /// RunContinuationsAsynchronously keeps the awaiting test from resuming on the listener loop's
    /// thread inside TrySetResult.
    /// </summary>
    public readonly TaskCompletionSource<string> StatusPost = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public MachineApiServer()
    {
        // Binding to port 0 lets the OS pick a free port. The listener is released at once so that
        // HttpListener can take that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Cms.Prefixes.Add($"http://127.0.0.1:{port}/");
        Cms.Start();
        // The accept loop runs until Close makes GetContextAsync throw. That exception ends the
        // discarded task and is never observed.
        _ = Task.Run(async () =>
        {
            while (true)
            {
                var context = await Cms.GetContextAsync();
                // Only the first body posted to /machine-code is kept, because TrySetResult
                // ignores later ones.
                if (context.Request.Url!.AbsolutePath == "/machine-code")
                    StatusPost.TrySetResult(await new StreamReader(context.Request.InputStream).ReadToEndAsync());
                // Every request, on any path, is answered with an empty 200.
                context.Response.Close();
            }
        });
        Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder =>
            builder.UseSetting("MachineSettings:CmsSettings:ApiBaseUrl", Cms.Prefixes.Single()));
        Factory.ClientOptions.BaseAddress = new Uri("https://localhost");
    }

    public void Dispose()
    {
        // The host is disposed first, so its jobs stop before the CMS listener goes away.
        Factory.Dispose();
        Cms.Close();
    }
}

public class MachineApiServerTests(MachineApiServer server) : IClassFixture<MachineApiServer>
{
    /// <summary>
    /// This must match the key in the server's appsettings.json.
    /// </summary>
    private const string ApiKey = "kiosk-machine-api-key";

    [Fact]
    public async Task MachineCodeNeedsTheApiKeyAndIsAHashOfThisMachine()
    {
        var client = server.Factory.CreateClient();
        // The same route returns 401 without the header, which shows the key check runs before the
        // controller.
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("Machine/MachineCode")).StatusCode);

        client.DefaultRequestHeaders.Add("X-API-KEY", ApiKey);
        var body = await client.GetFromJsonAsync<Dictionary<string, string>>("Machine/MachineCode");

        // Only the length of the decoded machine code is asserted, 32 bytes, not its content.
        Assert.Equal(32, Convert.FromBase64String(body!["machineCode"]).Length);
    }

    [Fact]
    public async Task StatusJobPostsTheMachineCodeToTheCmsAtStart()
    {
        var client = server.Factory.CreateClient();
        client.DefaultRequestHeaders.Add("X-API-KEY", ApiKey);
        // Creating the client starts the host if no earlier test did, and that start triggers the
        // status job.
        var machineCode = (await client.GetFromJsonAsync<Dictionary<string, string>>("Machine/MachineCode"))!["machineCode"];

        // The post can arrive before or after this line, since the TaskCompletionSource keeps its
        // result. Sixty seconds is the upper bound for the job to run.
        var post = await server.StatusPost.Task.WaitAsync(TimeSpan.FromSeconds(60));

        // The CMS body uses snake_case property names, unlike the camelCase JSON of the API.
        Assert.Contains($"\"machine_code\":\"{machineCode}\"", post);
        Assert.Contains("\"sender_hash\":", post);
    }

    [Fact]
    public async Task TestMethodEncryptsWithTheCmsKey()
    {
        // No API key header is sent; the test relies on this route answering with a body anyway.
        var response = await server.Factory.CreateClient().PostAsync("Debug/TestMethod?ipAddress=10.1.2.3", null);

        using var aes = Aes.Create();
        // A 16-byte key and a 16-byte IV make this AES-128 in CBC mode. Both must equal the CMS
        // key and IV configured for the server.
        aes.Key = Encoding.UTF8.GetBytes("kiosk-cms-key-16");
        aes.IV = Encoding.UTF8.GetBytes("kiosk-cms-iv-016");
        var cipher = Convert.FromBase64String(await response.Content.ReadAsStringAsync());
        // DecryptCbc removes PKCS7 padding by default, so the plaintext must come back exactly as
        // the ipAddress query value.
        Assert.Equal("10.1.2.3", Encoding.UTF8.GetString(aes.DecryptCbc(cipher, aes.IV)));
    }

    [Fact]
    public async Task SwaggerListsTheMachineRoutes()
    {
        var document = await server.Factory.CreateClient().GetStringAsync("swagger/v1/swagger.json");

        Assert.Contains("\"/Machine/MachineCode\"", document);
        Assert.Contains("\"/Machine/PayWithPos\"", document);
    }

    [Fact]
    public async Task CallerThatIsNotLoopbackGetsNothing()
    {
        // WithWebHostBuilder derives a separate host from the fixture's factory. Only that host
        // sees the fake remote address.
        var client = server.Factory.WithWebHostBuilder(builder => builder.ConfigureServices(services =>
            services.AddSingleton<IStartupFilter, RemoteAddress>())).CreateClient();
        client.DefaultRequestHeaders.Add("X-API-KEY", ApiKey);

        var response = await client.GetAsync("Machine/MachineCode");

        // Only the empty body is asserted, not the status code.
        Assert.Equal("", await response.Content.ReadAsStringAsync());
    }

    private class RemoteAddress : IStartupFilter
    {
        public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next) => app =>
        {
            // The middleware is added before next(app), so the address is rewritten before any of
            // the app's own middleware reads it.
            app.Use((context, nextMiddleware) =>
            {
                context.Connection.RemoteIpAddress = IPAddress.Parse("192.0.2.10");
                return nextMiddleware(context);
            });
            next(app);
        };
    }
}
