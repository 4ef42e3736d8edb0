using System.Net;

namespace MachineApi.Tests;

/// <summary>
/// The signature read runs through the controller, the operation handler, the service, the pad
/// wrapper and its layout to the pad SDK stand-in, which refuses the code's placeholder licence when
/// the wizard is displayed. The handler rethrows that unexpected error, so the caller gets HTTP 500
/// (the test host's development error page shows the exception).
/// </summary>
public class SignaturePadTests(MachineApiServer server) : IClassFixture<MachineApiServer>
{
    [Fact]
    public async Task ReadSignatureReachesThePadSdkWhichRefusesTheLicence()
    {
        var client = server.Factory.CreateClient();
        client.DefaultRequestHeaders.Add("X-API-KEY", "kiosk-machine-api-key");

        var response = await client.PostAsync("Machine/ReadSignature", null);
        var body = await response.Content.ReadAsStringAsync();

        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Contains("COMException (0x80004005): Signature SDK licence refused", body);
        Assert.Contains("SignaturePadWrapper.DisplayOnPad()", body);
        Assert.Contains("ModernSignaturePadService.ReadSignatureAsync()", body);
        Assert.Contains("OperationHandler.ExecuteAsync", body);
    }
}
