using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using TELTATRA.BusinessCore.Interfaces;

namespace TELTATRA.BusinessCore.Helpers
{
    /// <summary>
    /// PEM files: the certificate in one, its RSA private key (PKCS#8) in another.
    /// </summary>
    public class CryptoHelper : ICryptoHelper
    {
        public X509Certificate2 LoadCertificate(string certificateFile, string keyFile)
        {
            if (keyFile == null) return X509Certificate2.CreateFromPem(File.ReadAllText(certificateFile));

            using var certificate = X509Certificate2.CreateFromPemFile(certificateFile, keyFile);
            // A key loaded from PEM is ephemeral, which TLS on Windows refuses; a PKCS#12 round trip keeps it.
            return new X509Certificate2(certificate.Export(X509ContentType.Pkcs12));
        }

        public void SaveCertificate(X509Certificate2 certificate, string certificateFile, string keyFile)
        {
            File.WriteAllText(certificateFile, PemEncoding.WriteString("CERTIFICATE", certificate.RawData));
            using var key = certificate.GetRSAPrivateKey();
            File.WriteAllText(keyFile, PemEncoding.WriteString("PRIVATE KEY", key.ExportPkcs8PrivateKey()));
        }
    }
}

namespace CertificateHelper
{
    public class CryptoHelper : TELTATRA.BusinessCore.Helpers.CryptoHelper
    {
    }
}
