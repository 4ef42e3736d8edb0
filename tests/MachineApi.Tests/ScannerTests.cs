/*
 * Runs scanner routes of the machine API against a separate TwainScanServer process that this
 * fixture starts. The fixture picks a free port, publishes it through the TwainScanServer__Port
 * environment variable and passes the server a temporary card folder. Before each scan a test
 * empties that folder and copies in at most one sample image. The scanned file's name and bytes
 * then come back through the API. The port variable is read both by the child process, which
 * inherits it, and by the API host through its environment configuration.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using MelviTec.Domain.Entities;
using MelviTec.Domain.Entities.Scan;
using Microsoft.AspNetCore.Mvc.Testing;

namespace MachineApi.Tests;

/// <summary>
/// The scan server stand-in on a free port that the scanner client reads too (TwainScanServer__Port);
/// started here, since under the test host ScannerHelper finds no ScannerClient folder. Its card
/// folder is the scanner's card slot, which each test fills.
/// </summary>
public class ScanServer : IDisposable
{
    /// <summary>
    /// A new temporary folder per fixture, deleted with everything in it on Dispose.
    /// </summary>
    public readonly string CardSlot = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// The API host is built lazily on the first CreateClient, after the port variable has been
    /// set.
    /// </summary>
    internal readonly WebApplicationFactory<Program> Factory = new();
    private readonly Process process;

    public ScanServer()
    {
        // The variable must be set before Process.Start so the child inherits it. The double
        // underscore maps to the TwainScanServer:Port configuration key.
        Environment.SetEnvironmentVariable("TwainScanServer__Port", FreePort().ToString());
        // The server's DLL is expected in the test output folder and is run with the dotnet host.
        process = Process.Start("dotnet", [Path.Combine(AppContext.BaseDirectory, "TwainScanServer.dll"), "--CardSamples=" + CardSlot]);
    }

    /// <summary>
    /// Binds to port 0 so the OS picks a port, then releases it. Nothing listens on the returned
    /// port until someone binds it.
    /// </summary>
    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose()
    {
        // The scan server is killed before the folder it reads is deleted.
        process.Kill();
        Factory.Dispose();
        Directory.Delete(CardSlot, true);
    }
}

public class ScannerTests(ScanServer scanner) : IClassFixture<ScanServer>
{
    private static string Sample(string name) => Path.Combine(AppContext.BaseDirectory, "samples", name);

    /// <summary>
    /// Reads ApiResult&lt;T&gt; from every response, including error responses, so ErrorMessage can
    /// be asserted.
    /// </summary>
    private async Task<ApiResult<T>> Scan<T>(string route, string? card = null)
    {
        // Empties the card slot first, so a card left by an earlier test cannot be scanned again.
        foreach (var file in Directory.GetFiles(scanner.CardSlot)) File.Delete(file);
        // The sample keeps its file name, for example front.png, and the returned scan name is
        // expected to end with it.
        if (card != null) File.Copy(Sample(card), Path.Combine(scanner.CardSlot, Path.GetFileName(card)));
        var client = scanner.Factory.CreateClient(new() { BaseAddress = new Uri("https://localhost") });
        client.DefaultRequestHeaders.Add("X-API-KEY", "kiosk-machine-api-key");
        var response = await client.PostAsync(route, null);
        return (await response.Content.ReadFromJsonAsync<ApiResult<T>>())!;
    }

    [Fact]
    public async Task DocumentScanReturnsThePagesTheScanServerWrote()
    {
        // No card is placed for the document route; the page comes from the scan server's own
        // sample.
        var pages = (await Scan<FileScan[]>("Machine/ScanDocument")).Data;

        Assert.EndsWith("_page1.png", Assert.Single(pages).FileName);
        Assert.Equal(File.ReadAllBytes(Sample("document/page1.png")), pages[0].Content);
    }

    [Fact]
    public async Task OldCardScanReadsNameCnpAndCardNumber()
    {
        // MyFile2.bmp is looked for in the current working directory and removed first, so the
        // later assertion proves the scan left no such file.
        File.Delete("MyFile2.bmp");
        var result = (await Scan<ScanAndReadResult<IdentityCardData>>("Machine/ScanIdentityCard", "card-old/front.png")).Data;

        Assert.EndsWith("_front.png", result.FileScan.FileName);
        // The expected text follows ReadInformation.ToString: name, CNP, validity and card series,
        // ending with a newline.
        Assert.Equal("Nume: POPESCU ION MIHAI, CNP: 1850312400012, Valid: True, CI: RX 123456\n", result.ReadInformation.ToString());
        Assert.False(File.Exists("MyFile2.bmp"));
    }

    [Fact]
    public async Task NewCardFrontReturnsTheScan()
    {
        // The front route is fed the back sample, and only the returned scan bytes are asserted.
        var result = (await Scan<ScanAndReadResult<NewCIFrontResponse>>("/scan/ci/new/front", "card-new/back.png")).Data;

        Assert.Equal(File.ReadAllBytes(Sample("card-new/back.png")), result.FileScan.Content);
    }

    [Fact]
    public async Task NewCardBackReadsTheMachineReadableZone()
    {
        var result = (await Scan<ScanAndReadResult<IdentityCardData>>("/scan/ci/new/back", "card-new/back.png")).Data;

        Assert.Equal("Nume: POPESCU ION MIHAI, CNP: 1850312400012, Valid: True, CI: XB 1234567\n", result.ReadInformation.ToString());
        // IsNameValid is set when the name read from the machine-readable zone passes its check.
        Assert.True(result.ReadInformation.IsNameValid);
    }

    [Fact]
    public async Task ScanWithTheFeederEmptyOrTheServerDownAnswersWithTheError()
    {
        // With an empty slot the scan server reports FeederEmptyError, and the API forwards it as
        // a warning text.
        var empty = await Scan<ScanAndReadResult<IdentityCardData>>("Machine/ScanIdentityCard");
        Assert.Equal("Could not complete scan (warning): MessageType.FeederEmptyError: No card in the scanner.", empty.ErrorMessage);

        var port = Environment.GetEnvironmentVariable("TwainScanServer__Port");
        // Points the API at a free port where nothing listens, so the scanner client cannot reach
        // the server.
        Environment.SetEnvironmentVariable("TwainScanServer__Port", ScanServer.FreePort().ToString());
        var down = await Scan<ScanAndReadResult<IdentityCardData>>("/scan/ci/new/back", "card-new/back.png");
        // The old port is put back before the assertion, so a failed assertion does not strand
        // later scans on the dead port.
        Environment.SetEnvironmentVariable("TwainScanServer__Port", port);
        Assert.Equal("No file scanned", down.ErrorMessage);
    }
}
