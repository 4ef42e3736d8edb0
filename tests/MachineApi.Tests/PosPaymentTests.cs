/*
 * Drives card payments through the HTTP API and, in one test, through IPosPaymentService directly,
 * against the shared MachineApiServer host. Each test uses a fresh GUID voucher number, because
 * the LiteDB file persists across runs. Variants of the host are made with WithWebHostBuilder,
 * either to swap the storage repository for one that throws on save or to point the POS port at a
 * device that does not exist. Responses are read as raw JSON, so the tests depend on the camelCase
 * property names.
 */
using System.Text.Json;
using MelviTec.AplicationCore.Contracts;
using MelviTec.Domain.Entities;
using MelviTec.Infrastructure.Exceptions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;

namespace MachineApi.Tests;

/// <summary>
/// Card payments through PosController, the payment service, LiteDB (the server's MyData.db, with a
/// new voucher number per run) and the terminal stand-in behind soldetec.
/// </summary>
public class PosPaymentTests(MachineApiServer server) : IClassFixture<MachineApiServer>
{
    /// <summary>
    /// Sends a POST with no body under the Machine route, with the API key attached.
    /// EnsureSuccessStatusCode makes any non-2xx answer throw, so business failures must come back
    /// as 200 with isSuccess false.
    /// </summary>
    private static async Task<JsonElement> Post(WebApplicationFactory<Program> factory, string route)
    {
        var client = factory.CreateClient();
        client.DefaultRequestHeaders.Add("X-API-KEY", "kiosk-machine-api-key");
        var response = await client.PostAsync("Machine/" + route, null);
        return JsonDocument.Parse(await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync()).RootElement;
    }

    [Fact]
    public async Task PaymentIsApprovedOnceAndStored()
    {
        var voucher = Guid.NewGuid().ToString("N");

        var paid = await Post(server.Factory, $"PayWithPos?amount=12.34&voucherNumber={voucher}");
        // The same voucher is paid a second time, right after an approved payment.
        var again = await Post(server.Factory, $"PayWithPos?amount=12.34&voucherNumber={voucher}");
        var stored = await Post(server.Factory, $"GetPosPaymentResult?voucherNumber={voucher}");
        // The "unknown" prefix yields a voucher that no test has stored.
        var unknown = await Post(server.Factory, $"GetPosPaymentResult?voucherNumber=unknown{voucher}");

        Assert.True(paid.GetProperty("isSuccess").GetBoolean());
        var response = paid.GetProperty("data").GetProperty("posResponse");
        Assert.Equal("00", response.GetProperty("responseCode").GetString());
        Assert.Equal(12.34m, response.GetProperty("amount").GetDecimal());
        Assert.Equal(12, response.GetProperty("rrn").GetString()!.Length);
        Assert.Equal(DateTime.Today, response.GetProperty("transactionDate").GetDateTime().Date);
        Assert.NotEmpty(paid.GetProperty("data").GetProperty("machineCode").GetString()!);
        // The repeat payment is refused, and the refusal is carried in posResponse.message rather
        // than in errorMessage.
        Assert.False(again.GetProperty("isSuccess").GetBoolean());
        Assert.Contains("already been made", again.GetProperty("data").GetProperty("posResponse").GetProperty("message").GetString());
        // The stored record is found by voucher number and has the same crn as the live answer.
        Assert.Equal(response.GetProperty("crn").GetInt64(), stored.GetProperty("data").GetProperty("posResponse").GetProperty("crn").GetInt64());
        Assert.False(unknown.GetProperty("isSuccess").GetBoolean());
        // A lookup that finds nothing still returns a posResponse, with amount 0 and isSuccess
        // false.
        Assert.Equal(0, unknown.GetProperty("data").GetProperty("posResponse").GetProperty("amount").GetDecimal());
    }

    [Fact]
    public async Task DeclinedSaleCanBePaidAgain()
    {
        var voucher = Guid.NewGuid().ToString("N");

        var declined = await Post(server.Factory, $"PayWithPos?amount=0&voucherNumber={voucher}");
        // A decline does not block the voucher, so the same voucher can be paid next.
        var paid = await Post(server.Factory, $"PayWithPos?amount=5&voucherNumber={voucher}");

        Assert.Equal("13", declined.GetProperty("data").GetProperty("posResponse").GetProperty("responseCode").GetString());
        Assert.True(paid.GetProperty("isSuccess").GetBoolean());
    }

    [Fact]
    public async Task ChargedPaymentReachesTheCallerWhenCancelledOnceStoredOrWhenItCannotBeStored()
    {
        // The token expires after 1 s, possibly while the terminal is still working.
        using var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(1));
        // The service is resolved from the host's container and called without HTTP. The number
        // 946 is passed as it stands.
        var paid = await server.Factory.Services.GetRequiredService<IPosPaymentService>().PayWithPosAsync(7, Guid.NewGuid().ToString("N"), 946, cancel.Token);
        var factory = server.Factory.WithWebHostBuilder(builder => builder.ConfigureTestServices(services =>
            services.AddSingleton<IPaymentStorageRepository, StoreThatCannotSave>()));
        var unsaved = await Post(factory, $"PayWithPos?amount=4&voucherNumber={Guid.NewGuid():N}");

        // The charged result reaches the caller whether or not cancellation arrived during the
        // sale.
        Assert.True(paid.Result);
        Assert.Equal(7m, paid.Amount);
        // The payment is still reported as successful, with an RRN, even though saving it threw.
        Assert.True(unsaved.GetProperty("isSuccess").GetBoolean());
        Assert.Equal(12, unsaved.GetProperty("data").GetProperty("posResponse").GetProperty("rrn").GetString()!.Length);
    }

    /// <summary>
    /// GetAsync returns null, so no earlier payment is found and the sale goes ahead. SaveAsync
    /// always throws HardwareAccessException.
    /// </summary>
    private class StoreThatCannotSave : IPaymentStorageRepository
    {
        public Task<PosMessage> GetAsync(string correlationNumber, bool checkForSuccess) => Task.FromResult<PosMessage>(null!);

        public Task SaveAsync(PosMessage posMessage) => throw new HardwareAccessException("Database error");
    }

    [Fact]
    public async Task TerminalThatCannotBeOpenedGivesAFailedResult()
    {
        // The POS COM port is set to a path that cannot be opened, only in this derived host.
        var factory = server.Factory.WithWebHostBuilder(builder => builder.UseSetting("MachineSettings:ComPortSettings:PosCom", "/nonexistent/tty"));

        var result = await Post(factory, $"PayWithPos?amount=1&voucherNumber={Guid.NewGuid():N}");

        // The failure comes back as a 200 response whose errorMessage carries the configuration
        // error.
        Assert.Equal("Invalid POS configuration.", result.GetProperty("errorMessage").GetString());
    }
}
