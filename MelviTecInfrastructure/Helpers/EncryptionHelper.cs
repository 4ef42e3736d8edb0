/*
 * Encrypts a string with AES in CBC mode and returns the ciphertext as Base64. The key and IV are
 * the UTF-8 bytes of the given strings. Their byte lengths must suit AES: 16, 24 or 32 bytes for
 * the key and 16 for the IV, or the setters throw.
 */
using System.Security.Cryptography;
using System.Text;

namespace MelviTec.Infrastructure.Helpers;
public static class EncryptionHelper
{
    /// <summary>
    /// Encrypt using AES algorithm
    /// </summary>
    /// <param name="plainText">Text to be encrypted</param>
    /// <param name="key">Key used for encryption</param>
    /// <param name="iv">Initialization vector used for encryption</param>
    public static async Task<string> EncryptToBase64Async(string plainText, string key, string iv)
    {
        // The delay only makes the method yield once; the encryption itself runs synchronously.
        await Task.Delay(1);

        using (var aes = Aes.Create())
        {
            aes.Key = Encoding.UTF8.GetBytes(key);
            aes.IV = Encoding.UTF8.GetBytes(iv);
            aes.Mode = CipherMode.CBC;

            using (var encryptor = aes.CreateEncryptor())
            {
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        // StreamWriter encodes the text as UTF-8 without a byte order mark;
                        // padding stays at the Aes default, PKCS7.
                        using (var streamWriter = new StreamWriter(cryptoStream))
                        {
                            streamWriter.Write(plainText);
                            streamWriter.Flush();
                            // FlushFinalBlock writes the padded last block, and reading
                            // memoryStream before it would miss that block.
                            cryptoStream.FlushFinalBlock();
                            return Convert.ToBase64String(memoryStream.ToArray());
                        }
                    }
                }
            }
        }
    }
}
