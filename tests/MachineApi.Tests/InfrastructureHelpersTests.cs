using System.Net;
using System.Security.Cryptography;
using System.Text;
using MelviTec.Infrastructure.Extensions;
using MelviTec.Infrastructure.Helpers;

namespace MachineApi.Tests;

public class InfrastructureHelpersTests
{
    private static byte[] Record(int tag, params byte[] value) =>
        [(byte)(tag >> 24), (byte)(tag >> 16), (byte)(tag >> 8), (byte)tag, 0, 0, 0, (byte)value.Length, .. value];

    [Fact]
    public void TlvDecoderReadsTextBcdAndContactlessTagsAndSkipsUnknownOnes()
    {
        byte[] data =
        [
            .. Record(40969, "123456789012"u8.ToArray()),
            .. Record(12345, 1, 2, 3),
            .. Record(45072, 0x25, 0x12, 0x23),
            .. Record(45073, 0x09, 0x05, 0x59),
            .. Record(45106, 0, 0, 0, 1),
        ];

        var tags = PaymentHelpers.TlvObjectDecode(data);

        Assert.Equal("123456789012", tags.RRN);
        Assert.Equal("251223", tags.TransactionDate);
        Assert.Equal("090559", tags.TransactionTime);
        Assert.True(tags.IsContactless);
    }

    [Fact]
    public void TlvDecoderStopsAtATruncatedValue()
    {
        byte[] data = [.. Record(45071, "AUTH"u8.ToArray()), .. Record(40969, "RRN"u8.ToArray())[..9]];

        var tags = PaymentHelpers.TlvObjectDecode(data);

        Assert.Equal("AUTH", tags.AuthID);
        Assert.Null(tags.RRN);
        Assert.Null(PaymentHelpers.TlvObjectDecode(null).AuthID);
    }

    [Theory]
    [InlineData("10.1.2.3", true)]
    [InlineData("172.16.0.1", true)]
    [InlineData("172.32.0.1", false)]
    [InlineData("192.168.1.1", true)]
    [InlineData("127.0.0.1", true)]
    [InlineData("fd00::1", true)]
    [InlineData("febf::1", true)]
    [InlineData("fec0::1", false)]
    [InlineData("::1", true)]
    public void PrivateAddressFilterKeepsPrivateAndLoopbackRanges(string address, bool isPrivate)
    {
        Assert.Equal(isPrivate, IpAddressHelper.IsPrivateIPAddress(IPAddress.Parse(address)));
    }

    [Fact]
    public async Task EncryptionGivesAesCbcCipherTextThatDecryptsBack()
    {
        const string key = "0123456789abcdef0123456789abcdef", iv = "abcdef9876543210";

        var cipherText = await EncryptionHelper.EncryptToBase64Async("192.168.1.20", key, iv);

        using var aes = Aes.Create();
        aes.Key = Encoding.UTF8.GetBytes(key);
        var plain = aes.DecryptCbc(Convert.FromBase64String(cipherText), Encoding.UTF8.GetBytes(iv));
        Assert.Equal("192.168.1.20", Encoding.UTF8.GetString(plain));
        await Assert.ThrowsAsync<CryptographicException>(() => EncryptionHelper.EncryptToBase64Async("x", "short", iv));
    }

    [Fact]
    public void CmsResponseTextCarriesTheStatusCode()
    {
        Assert.Equal("Request to CMS failed with status NotFound: gone", "gone".ToInterpolatedResponse(HttpStatusCode.NotFound));
    }

    [Fact]
    public async Task SemaphoreLockIsReleasedOnDisposeAndNotTakenWhenCancelled()
    {
        var semaphore = new SemaphoreSlim(1, 1);

        using (await semaphore.LockAsync(CancellationToken.None))
        {
            Assert.Equal(0, semaphore.CurrentCount);
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => semaphore.LockAsync(new CancellationToken(true)));
        }

        Assert.Equal(1, semaphore.CurrentCount);
    }
}
