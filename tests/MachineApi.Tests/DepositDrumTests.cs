/*
 * Starts the server under test against a simulated microcontroller board and a loopback CMS, then
 * drives the Machine endpoints over HTTP and checks three things: the board's output lines, the
 * bodies posted to the CMS and the replies. BoardServer is one class fixture shared by every test
 * in DepositDrumTests, so sensor state set through Control carries over from test to test, and
 * each test sets the readings it depends on before acting. The board must print its LD_PRELOAD
 * line before the CMS listener and the factory are built. The factory points the server's serial
 * port setting at the board's device path and its CMS base URL at the listener.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using MelviTec.Domain.Entities;
using MelviTec.Services.Services;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace MachineApi.Tests;

/// <summary>
/// The server as Program starts it, on the simulated board (stubs/MicroControllerBoard/start.sh on a
/// pty of its own, control lines on its stdin) and the CUPS queue "Kiosk" (.ci/run makes it); the CMS
/// is a loopback listener that keeps the notifications and answers the stapler reset.
/// </summary>
public class BoardServer : IDisposable
{
    /// <summary>
    /// Internal so tests can resolve services from it and derive factories with other settings.
    /// </summary>
    internal readonly WebApplicationFactory<Program> Factory;
    public readonly HttpListener Cms = new();
    /// <summary>
    /// Notifications keeps each body posted to /notifications; BoardLog keeps every stdout and
    /// stderr line of the board script in arrival order, which tests search for command echoes such
    /// as "M1R=2 -&gt; K".
    /// </summary>
    public readonly ConcurrentQueue<string> Notifications = new(), BoardLog = new();
    /// <summary>
    /// Served by /stapler-reset and later expected inside stapler.json after a print and deposit.
    /// </summary>
    public readonly Guid StaplerReset = Guid.NewGuid();
    private readonly Process board;
    /// <summary>
    /// Holds the process id so concurrent test runs use different paths; Dispose deletes every /tmp
    /// file whose name starts with this one.
    /// </summary>
    private readonly string device = $"/tmp/kiosk-board-test-{Environment.ProcessId}";

    public BoardServer()
    {
        // The script path is relative to the test output folder, five levels up.
        board = Process.Start(new ProcessStartInfo("bash", ["../../../../../stubs/MicroControllerBoard/start.sh"])
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            Environment = { ["BOARD_DEVICE"] = device }
        })!;
        // Completes once the board prints a line starting with "LD_PRELOAD="; the constructor
        // waits up to 120 seconds, then throws with all output captured so far.
        var started = new TaskCompletionSource();
        board.OutputDataReceived += (_, line) =>
        {
            // A null line, sent when the stream ends, is recorded as an empty string.
            BoardLog.Enqueue(line.Data ?? "");
            if (line.Data?.StartsWith("LD_PRELOAD=") == true) started.TrySetResult();
        };
        board.ErrorDataReceived += (_, line) => BoardLog.Enqueue(line.Data ?? "");
        board.BeginOutputReadLine();
        board.BeginErrorReadLine();
        if (!started.Task.Wait(TimeSpan.FromSeconds(120))) throw new Exception(string.Join("\n", BoardLog));

        // Port 0 lets the system pick a free loopback port; the TcpListener is stopped so the
        // HttpListener can bind that same port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Cms.Prefixes.Add($"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/");
        listener.Stop();
        Cms.Start();
        // Runs for the fixture's lifetime; every request gets an empty response except the stapler
        // reset, and each response is closed so the server's call completes.
        _ = Task.Run(async () =>
        {
            while (true)
            {
                var context = await Cms.GetContextAsync();
                if (context.Request.Url!.AbsolutePath == "/notifications")
                    Notifications.Enqueue(await new StreamReader(context.Request.InputStream).ReadToEndAsync());
                if (context.Request.Url.AbsolutePath == "/stapler-reset")
                    await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes($"\"{StaplerReset}\""));
                context.Response.Close();
            }
        });
        // Only these two settings are overridden; everything else comes from the configuration
        // Program loads.
        Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder => builder
            .UseSetting("MachineSettings:CmsSettings:ApiBaseUrl", Cms.Prefixes.Single())
            .UseSetting("MachineSettings:ComPortSettings:MicroControllerCom", device));
        Factory.ClientOptions.BaseAddress = new Uri("https://localhost");
    }

    public HttpClient Client()
    {
        var client = Factory.CreateClient();
        // Every request carries this key; the no-board test adds the same header to the client it
        // builds itself.
        client.DefaultRequestHeaders.Add("X-API-KEY", "kiosk-machine-api-key");
        return client;
    }

    /// <summary>A control line for the simulated board (print N, paper I N, presence I 0|1, depth MM).</summary>
    public void Control(string line)
    {
        // The line goes to the board script's stdin, and the 300 ms pause lets the board apply it
        // before the next request reads the sensors.
        board.StandardInput.WriteLine(line);
        Thread.Sleep(300);
    }

    public void Dispose()
    {
        // The server is disposed before the board is killed; Kill(true) also ends the processes
        // start.sh launched.
        Factory.Dispose();
        Cms.Close();
        board.Kill(true);
        foreach (var link in Directory.GetFiles("/tmp", Path.GetFileName(device) + "*"))
            File.Delete(link);
    }
}

/// <summary>
/// The LD_PRELOAD of board.runsettings (./ptymodem.so, relative to the test output folder) is for the
/// test host alone: the processes that tests start, in other folders, don't get it.
/// </summary>
internal static class PtyModem
{
    /// <summary>
    /// Runs when the test assembly loads and removes LD_PRELOAD from this process's environment, so
    /// the board script and its children start without it.
    /// </summary>
    [ModuleInitializer]
    internal static void ForTheTestHostOnly() => Environment.SetEnvironmentVariable("LD_PRELOAD", null);
}

/// <summary>
/// IClassFixture gives every test here the same BoardServer instance.
/// </summary>
public class DepositDrumTests(BoardServer server) : IClassFixture<BoardServer>
{
    /// <summary>
    /// Posts to Machine/route and reads the reply as an ApiResult; the null-forgiving operator
    /// assumes every reply has a JSON body.
    /// </summary>
    private static async Task<ApiResult> Post(HttpClient client, string route, HttpContent? content = null) =>
        (await (await client.PostAsync("Machine/" + route, content)).Content.ReadFromJsonAsync<ApiResult>())!;

    /// <summary>
    /// Sends the bytes as a multipart part named "file" under the given file name.
    /// </summary>
    private static MultipartFormDataContent Upload(string name, byte[] bytes) =>
        new() { { new ByteArrayContent(bytes), "file", name } };

    [Fact]
    public async Task DepositDoorIsRefusedWhilePaperIsInTheDrumThenOpensAndCloses()
    {
        var client = server.Client();
        // With sensor 2 reporting paper, the open is refused and a StorageFailure notification is
        // sent; once it is cleared, opening logs M1R=2 and closing logs M1R=1.
        server.Control("paper 2 1");

        var refused = await Post(client, "OpenDepositDoor");

        Assert.Equal("Nu se poate incepe procesul.Verificati cuva!", refused.ErrorMessage);
        Assert.Contains(server.Notifications, n => n.Contains("StorageFailure"));
        server.Control("paper 2 0");
        Assert.True((await Post(client, "OpenDepositDoor")).IsSuccess);
        // Last is used because the shared log still holds lines from earlier tests.
        Assert.Contains("M1R=2 -> K", server.BoardLog.Last(l => l.Contains("M1R=")));
        Assert.True((await Post(client, "CloseDepositDoor")).IsSuccess);
        Assert.Contains("M1R=1 -> K", server.BoardLog.Last(l => l.Contains("M1R=")));
    }

    [Fact]
    public async Task ResetMechanicsHomesTheStaplerMotorsOnlyWhenTheirSensorsAreClear()
    {
        server.Control("paper 2 0");
        server.Control("paper 3 1");
        // Only lines logged after this count are inspected, so earlier tests' commands don't
        // count.
        var before = server.BoardLog.Count;

        Assert.True((await Post(server.Client(), "ResetMechanics")).IsSuccess);

        var commands = string.Join("\n", server.BoardLog.Skip(before));
        // With sensor 3 reporting paper, motor 3 still gets its home command and motor 4 gets
        // none; sensor 3 is cleared afterwards for later tests.
        Assert.Contains("M3R=1 -> K", commands);
        Assert.DoesNotContain("M4R=1", commands);
        server.Control("paper 3 0");
    }

    [Fact]
    public async Task StopAllOperationsCancelsTheRunningOperationAndTestStopMotorTurnsTheMotorOff()
    {
        var client = server.Client();
        // Deliberately not awaited; the one-second delay lets the door operation be under way when
        // StopAllOperations arrives.
        var open = Post(client, "OpenDepositDoor");
        await Task.Delay(1000);

        await client.PostAsync("Machine/StopAllOperations", null);

        Assert.Equal("Operation has been canceled.", (await open).ErrorMessage);
        Assert.Equal(HttpStatusCode.OK, (await client.PostAsync("Machine/TestStopMotor?index=3", null)).StatusCode);
        // Motor 3 receiving command 4 is the board's echo of the test stop.
        Assert.Contains(server.BoardLog, l => l.EndsWith("M3R=4 -> K"));
    }

    [Fact]
    public async Task DocumentDepthIsTheBoardsReading()
    {
        server.Control("depth 120");

        var response = await server.Client().PostAsync("Machine/MeasureDocumentDepth", null);

        Assert.Equal("{\"isAvailable\":true,\"depth\":120}", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task ProximityFollowsThePresenceSensorsAndTheTimerChecksThem()
    {
        var client = server.Client();
        server.Control("presence 1 1");
        // The endpoint answers with a JSON string, "Present" or "Absent", following presence
        // sensor 1.
        Assert.Equal("\"Present\"", await (await client.PostAsync("Machine/CheckProximityPresence", null)).Content.ReadAsStringAsync());
        server.Control("presence 1 0");
        Assert.Equal("\"Absent\"", await (await client.PostAsync("Machine/CheckProximityPresence", null)).Content.ReadAsStringAsync());

        var updates = 0;
        // Counts the service's update events directly; Interlocked guards the counter because the
        // timer raises them on another thread.
        server.Factory.Services.GetRequiredService<HpAndDrumService>().ProximityStatusUpdate += _ => Interlocked.Increment(ref updates);
        await client.PostAsync("Machine/StartProximityTimer", null);
        await Task.Delay(2500);
        await client.PostAsync("Machine/StopProximityTimer", null);
        await Task.Delay(500);
        // Taken 500 ms after the stop, so the next two seconds must add nothing; the second
        // StopProximityTimer must also add nothing.
        var seen = updates;
        await Task.Delay(2000);

        Assert.True(seen > 0);
        Assert.Equal(seen, updates);
        await client.PostAsync("Machine/StopProximityTimer", null);
        await Task.Delay(1500);
        Assert.Equal(seen, updates);
    }

    [Fact]
    public async Task MotorCommandsSentWhileTheStatusIsReadEachGetTheirOwnAnswer()
    {
        var client = server.Client();
        server.Control("depth 120");

        // Five depth queries and five stop commands are in flight at once; each must still get the
        // reply of its own kind.
        var depths = Enumerable.Range(0, 5).Select(_ => client.PostAsync("Machine/MeasureDocumentDepth", null)).ToArray();
        var stops = Enumerable.Range(0, 5).Select(_ => client.PostAsync("Machine/TestStopMotor?index=3", null)).ToArray();

        foreach (var depth in depths)
            Assert.Equal("{\"isAvailable\":true,\"depth\":120}", await (await depth).Content.ReadAsStringAsync());
        foreach (var stop in stops)
            Assert.Equal(HttpStatusCode.OK, (await stop).StatusCode);
    }

    [Fact]
    public async Task WithoutTheBoardAStatusQueryFailsInsteadOfWaitingForever()
    {
        // The derived factory points the serial port at a path nothing creates; WaitAsync fails
        // the test after 30 seconds instead of letting it hang, and the query must end with a 500.
        using var factory = server.Factory.WithWebHostBuilder(builder => builder
            .UseSetting("MachineSettings:ComPortSettings:MicroControllerCom", $"/tmp/kiosk-board-none-{Environment.ProcessId}"));
        var client = factory.CreateClient(new WebApplicationFactoryClientOptions { BaseAddress = new Uri("https://localhost") });
        client.DefaultRequestHeaders.Add("X-API-KEY", "kiosk-machine-api-key");

        var response = await client.PostAsync("Machine/MeasureDocumentDepth", null).WaitAsync(TimeSpan.FromSeconds(30));

        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
    }

    [Fact]
    public async Task PrintDocumentRefusesAFileThatIsNotAPdf()
    {
        var client = server.Client();

        // A form without a "file" part gets 400; a ".txt" name gets "Expecting PDF file".
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync("Machine/PrintDocument", new MultipartFormDataContent { { new StringContent(""), "other" } })).StatusCode);
        Assert.Equal("Expecting PDF file", (await Post(client, "PrintDocument", Upload("notes.txt", "text"u8.ToArray()))).ErrorMessage);
        // TMPDIR is pointed at a fresh empty folder for one upload, then restored, so the test can
        // check that the failed print leaves no temporary file behind.
        var tmpDir = Environment.GetEnvironmentVariable("TMPDIR");
        var temp = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("TMPDIR", temp);
        var notAPdf = await Post(client, "PrintDocument", Upload("notes.pdf", "not a PDF"u8.ToArray()));
        Environment.SetEnvironmentVariable("TMPDIR", tmpDir);
        Assert.Equal("Failed to print [0, Error: Error printing file in wrapper]", notAPdf.ErrorMessage);
        Assert.Empty(Directory.GetFiles(temp));
        Directory.Delete(temp);
    }

    [Fact]
    public async Task PrintAndDepositPrintsStaplesCountsAndReportsTheFillStatus()
    {
        // Depth 50 and paper on sensor 2 are set first; the run must log "2 pages" and "stapled 3
        // sheets", write a count of 1 with the CMS reset id to stapler.json, and notify both
        // WarningPrint and the "almost" status.
        server.Control("depth 50");
        server.Control("paper 2 1");

        var result = await Post(server.Client(), "PrintAndDeposit", Upload("two-pages.pdf", await File.ReadAllBytesAsync("two-pages.pdf")));

        Assert.True(result.IsSuccess, result.ErrorMessage);
        Assert.Contains(server.BoardLog, l => l.EndsWith("2 pages"));
        Assert.Contains(server.BoardLog, l => l.EndsWith("stapled 3 sheets"));
        Assert.Equal($"{{\"Count\":1,\"Reset\":\"{server.StaplerReset}\"}}", await File.ReadAllTextAsync("stapler.json"));
        Assert.Contains(server.Notifications, n => n.Contains("\"WarningPrint\""));
        Assert.Contains(server.Notifications, n => n.Contains("\"status\":\"almost\""));
    }
}
