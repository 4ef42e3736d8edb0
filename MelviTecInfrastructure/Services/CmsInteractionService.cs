/*
 * Reports this machine to a content management service over HTTP and fetches its stapler-reset id,
 * identifying the machine by a hash of its hardware ids. GenerateMachineCode is called again for
 * every request instead of being cached, and the same hardware always yields the same code. Bodies
 * are serialized with snake_case property names and camelCase enum strings. Non-success responses
 * throw: a plain HttpRequestException from SendMachineStatus, and a SoftwareOperationException
 * carrying the response body from the other calls.
 */
using System.Net;
using Microsoft.Extensions.Options;
using MelviTec.AplicationCore.Contracts;
using MelviTec.Domain.ConfigurationOptions;
using MelviTec.Domain.Entities;
using MelviTec.Domain.Enums;
using MelviTec.Infrastructure.Extensions;
using MelviTec.Infrastructure.Helpers;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using MelviTec.Domain.Exceptions;

namespace MelviTec.Infrastructure.Services;

public class CmsInteractionService : ICmsInteractionService
{
    private readonly JsonSerializerOptions _serializerOptions;
    private readonly CmsSettingsOptions _settings;
    private readonly string _encrKey;
    private readonly string _encrIV;
    private readonly SHA256 _sha256 = SHA256.Create();
    public CmsInteractionService(IOptions<CmsSettingsOptions> settings)
    {
        _settings = settings.Value;
        _encrKey = _settings.Key;
        _encrIV = _settings.IV;
        // Snake-case naming turns SenderHash into "sender_hash" and machineCode into
        // "machine_code". Null properties such as an absent message are still written, as JSON
        // null.
        _serializerOptions = new()
        {
            PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };
        _serializerOptions.Converters.Add(new JsonStringEnumConverter(JsonNamingPolicy.CamelCase));
    }

    public async Task SendMachineStatus()
    {
        var machineStatus = GetMachineStatus();

        using var client = new HttpClient();
        string requestBody = JsonSerializer.Serialize(machineStatus, _serializerOptions);

        var request = new HttpRequestMessage(HttpMethod.Post, _settings.ApiBaseUrl + "machine-code")
        {
            Content = new StringContent(requestBody, Encoding.UTF8, "application/json")
        };

        var response = await client.SendAsync(request);
        // This throws a bare HttpRequestException without the response body, unlike
        // SendNotification.
        response.EnsureSuccessStatusCode();
    }

    public MachineStatus GetMachineStatus()
    {
        var ipAddress = IpAddressHelper.GetLocalIpForDefaultRouteInterface();

        return new MachineStatus()
        {
            SenderHash = EncryptToBase64(ipAddress.ToString()),
            MachineCode = GenerateMachineCode()
        };
    }

    public Task SendFillStatus(FillStatus fillStatus)
    {
        // The enum name is camelCased before sending, so a member FooBar is sent as the status
        // "fooBar".
        return SendNotification(JsonNamingPolicy.CamelCase.ConvertName(fillStatus.ToString()));
    }

    public async Task SendNotification(string status, string? message = null)
    {
        var jsonBody = new
        {
            status,
            message,
            machineCode = GenerateMachineCode()
        };

        using var client = new HttpClient();
        string requestBody = JsonSerializer.Serialize(jsonBody, _serializerOptions);

        var request = new HttpRequestMessage(HttpMethod.Post, _settings.ApiBaseUrl + "notifications")
        {
            Content = new StringContent(requestBody, Encoding.UTF8, "application/json")
        };

        var response = await client.SendAsync(request);
        try
        {
            response.EnsureSuccessStatusCode();
        }
        catch(HttpRequestException)
        {
            // The body is read only after the status check fails, so the thrown message carries
            // the service's own error text.
            string responseError = await response.Content.ReadAsStringAsync();
            throw new SoftwareOperationException(responseError.ToInterpolatedResponse(response.StatusCode));
        }
    }

    /// <summary>
    /// The CMS answers with the id of the last stapler reset it holds for this machine, or with no
    /// content when it holds none.
    /// </summary>
    public async Task<Guid?> StaplerResetAsync(CancellationToken cancellationToken)
    {
        using var client = new HttpClient();
        var response = await client.GetAsync(_settings.ApiBaseUrl + "stapler-reset?machine_code=" + Uri.EscapeDataString(GenerateMachineCode()), cancellationToken);
        // The body is read before the status is checked, so an error response can still report its
        // content.
        string responseBody = await response.Content.ReadAsStringAsync(cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw new SoftwareOperationException(responseBody.ToInterpolatedResponse(response.StatusCode));
        }

        // A 204 response yields null; any other success must hold a JSON GUID string or null.
        return response.StatusCode == HttpStatusCode.NoContent ? null : JsonSerializer.Deserialize<Guid?>(responseBody, _serializerOptions);
    }

    public Task<string> GenerateMachineCodeAsync()
    {
        return Task.FromResult(GenerateMachineCode());
    }

    public string GenerateMachineCode()
    {
        string motherboardSerialNumber = MachineIdentificationUtility.GetMotherboardSerialNumber();
        string processorId = MachineIdentificationUtility.GetProcessorId();
        string concatInfo = motherboardSerialNumber + processorId;

        // Characters outside ASCII become '?'. The two ids are joined with no separator.
        byte[] asciiBytes = Encoding.ASCII.GetBytes(concatInfo);

        // SHA-256 gives 32 bytes, which always encode to a 44-character Base64 string.
        return Convert.ToBase64String(_sha256.ComputeHash(asciiBytes));
    }

    public string EncryptToBase64(string plainText, string key = null, string iv = null)
    {
        key ??= _encrKey;
        iv ??= _encrIV;

        using (Aes aesAlg = Aes.Create())
        {
            // The UTF-8 key must be 16, 24 or 32 bytes and the IV 16 bytes; otherwise the Aes
            // setter throws a CryptographicException.
            aesAlg.Key = Encoding.UTF8.GetBytes(key);
            aesAlg.IV = Encoding.UTF8.GetBytes(iv);
            aesAlg.Mode = CipherMode.CBC;
            using ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(plainText);
                    }
                    msEncrypt.Flush();
                    // Disposing the writer closes the crypto stream, which writes the final padded
                    // block, so the array must be read only after that inner block ends.
                    return Convert.ToBase64String(msEncrypt.ToArray());
                }
            }
        }
    }
}
