using MelriNo.DataTransfer;
using MelriNo.DataTransfer.Enum;
using MelriNo.Utility;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using HardwareAccess.Exceptions;

namespace MelriNo.Services;

public class CmsInteractionService
{
    private readonly JsonSerializerOptions _serializerOptions;
    private readonly MachineSettings _settings;
    private readonly string _encrKey;
    private readonly string _encrIV;
    private readonly SHA256 _sha256 = SHA256.Create();
    public CmsInteractionService(MachineSettings settings)
    {
        _settings = settings;
        _encrKey = _settings.CmsSettings.Key;
        _encrIV = _settings.CmsSettings.IV;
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

        var request = new HttpRequestMessage(HttpMethod.Post, _settings.CmsSettings.ApiBaseUrl + "machine-code")
        {
            Content = new StringContent(requestBody, Encoding.UTF8, "application/json")
        };

        var response = await client.SendAsync(request);
        response.EnsureSuccessStatusCode();
    }

    public MachineStatus GetMachineStatus()
    {
        var ipAddress = IpAddressUtility.GetLocalIpForDefaultRouteInterface();

        return new MachineStatus()
        {
            SenderHash = EncryptToBase64(ipAddress.ToString()),
            MachineCode = GenerateMachineCode()
        };
    }

    public async Task SendFillStatus(FillStatus fillStatus)
    {
        var jsonBody = new
        {
            status = fillStatus,
            machineCode = GenerateMachineCode()
        };

        using var client = new HttpClient();
        string requestBody = JsonSerializer.Serialize(jsonBody, _serializerOptions);

        var request = new HttpRequestMessage(HttpMethod.Post, _settings.CmsSettings.ApiBaseUrl + "notifications")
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
            string responseError = await response.Content.ReadAsStringAsync();
            throw new SoftwareOperationException($"Request to CMS failed with status {response.StatusCode}: {responseError}");
        }
    }

    public string GenerateMachineCode()
    {
        string motherboardSerialNumber = MachineIdentificationUtility.GetMotherboardSerialNumber();
        string processorId = MachineIdentificationUtility.GetProcessorId();
        string concatInfo = motherboardSerialNumber + processorId;

        byte[] asciiBytes = Encoding.ASCII.GetBytes(concatInfo);

        return Convert.ToBase64String(_sha256.ComputeHash(asciiBytes));
    }

    public string EncryptToBase64(string plainText, string key = null, string iv = null)
    {
        key ??= _encrKey;
        iv ??= _encrIV;

        using (Aes aesAlg = Aes.Create())
        {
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
                    return Convert.ToBase64String(msEncrypt.ToArray());
                }
            }
        }
    }
}
