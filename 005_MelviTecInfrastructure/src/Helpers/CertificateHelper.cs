using System.Security.Cryptography.X509Certificates;

namespace MelviTec.Infrastructure.Helpers;

/// <summary>
/// Builds the certificate from an embedded base64 PFX blob.
/// </summary>
public static class CertificateHelper
{
    /// <summary>
    /// Hardcoded certificate.
    /// </summary>
    public static X509Certificate2 GetX509Certificate2()
    {
        // No password is passed, so the blob must be a PFX that loads without one.
        var cert = new X509Certificate2(Convert.FromBase64String("PFX_CERTIFICATE_BASE64_PLACEHOLDER"));

        return cert;
    }
}
