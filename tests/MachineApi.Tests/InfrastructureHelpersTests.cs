/*
 * Checks two infrastructure helpers. The TLV decoder is fed records with a 4-byte big-endian tag,
 * a 4-byte length and the value, including one tag it must skip. The CMS response formatter must
 * put the status name before the body.
 */
using System.Net;
using MelviTec.Infrastructure.Extensions;
using MelviTec.Services.Framework48.Helpers;

namespace MachineApi.Tests;

public class InfrastructureHelpersTests
{
    /// <summary>
    /// Builds one TLV record. Only the lowest length byte is filled, so a value must stay under 256
    /// bytes; for example, three value bytes give the length field 0,0,0,3.
    /// </summary>
    private static byte[] Record(int tag, params byte[] value) =>
        [(byte)(tag >> 24), (byte)(tag >> 16), (byte)(tag >> 8), (byte)tag, 0, 0, 0, (byte)value.Length, .. value];

    [Fact]
    public void TlvDecoderReadsTextBcdAndContactlessTagsAndSkipsUnknownOnes()
    {
        // The record with tag 12345 sits between known ones, so a decoder that misreads its length
        // would lose every record after it.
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
        // The packed bytes 0x25 0x12 0x23 come back as the digits "251223", one hex nibble per
        // digit.
        Assert.Equal("251223", tags.TransactionDate);
        Assert.Equal("090559", tags.TransactionTime);
        Assert.True(tags.IsContactless);
        // A null buffer gives an empty result object rather than throwing.
        Assert.Null(PaymentHelpers.TlvObjectDecode(null).RRN);
    }

    [Fact]
    public void CmsResponseTextCarriesTheStatusCode()
    {
        // The status is written by its enum name, NotFound, not by its number 404.
        Assert.Equal("Request to CMS failed with status NotFound: gone", "gone".ToInterpolatedResponse(HttpStatusCode.NotFound));
    }
}
