using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Threading.Tasks;
using TELTATRA.BusinessCore.Helpers;
using TELTATRA.BusinessCore.Interfaces;
using TELTATRA.BusinessCore.MessageData;

namespace CertificateHelper
{
    /// <summary>
    /// Creates the machine certificate and keeps the list of trusted remote certificates.
    /// </summary>
    public class MachineCertificateManager
    {
        private readonly AsyncLockFactory _lockFactory = new AsyncLockFactory();
        private readonly CryptoHelper _cryptoHelper = new CryptoHelper();

        /// <summary>
        /// The folder of pending certificates, created when missing.
        /// </summary>
        public static string UntrustedCertificatePath
        {
            get
            {
                Directory.CreateDirectory(CertificateManager.UntrustedCertificatePath);
                return CertificateManager.UntrustedCertificatePath;
            }
        }

        /// <summary>
        /// Creates a new self-signed machine certificate with its private key; without
        /// replaceExisting a certificate already there is kept.
        /// </summary>
        public async Task<GenericResult> ResetCertificate(bool replaceExisting)
        {
            try
            {
                using (await _lockFactory.LockAsync(CertificateManager.LockName))
                {
                    if (!replaceExisting && File.Exists(CertificateManager.CertificateFilePath))
                    {
                        Logger.WriteLogEntry("The machine certificate exists already, it is kept");
                        return new GenericResult(true);
                    }

                    Directory.CreateDirectory(CertificateManager.CertificateFolder);
                    using var key = RSA.Create(2048);
                    var request = new CertificateRequest($"CN={Environment.MachineName}", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    var names = new SubjectAlternativeNameBuilder();
                    names.AddDnsName(Environment.MachineName);
                    names.AddDnsName("localhost");
                    request.CertificateExtensions.Add(names.Build());
                    request.CertificateExtensions.Add(new X509KeyUsageExtension(
                        X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, false));
                    request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(
                        new OidCollection { new Oid("1.3.6.1.5.5.7.3.1"), new Oid("1.3.6.1.5.5.7.3.2") }, false));

                    using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
                    _cryptoHelper.SaveCertificate(certificate, CertificateManager.CertificateFilePath, CertificateManager.KeyFilePath);
                    Logger.WriteLogEntry($"Created the machine certificate {certificate.Thumbprint}");
                    return new GenericResult(true);
                }
            }
            catch (Exception exception)
            {
                Logger.WriteLogEntry($"Error creating the machine certificate: {exception}");
                return new GenericResult(exception);
            }
        }

        /// <summary>
        /// The trusted certificates, with the machine certificate itself when includeMachineCertificate.
        /// </summary>
        public GenericResult<List<CertificateInformation>> GetTrustedCertificates(ICryptoHelper cryptoHelper, bool includeMachineCertificate)
        {
            try
            {
                var certificates = Directory.Exists(CertificateManager.TrustedCertificatePath)
                    ? Directory.GetFiles(CertificateManager.TrustedCertificatePath, "*.txt")
                        .Select(file => JsonSerializer.Deserialize<CertificateInformation>(File.ReadAllText(file)))
                        .Where(certificate => certificate != null).ToList()
                    : new List<CertificateInformation>();

                if (includeMachineCertificate && File.Exists(CertificateManager.CertificateFilePath))
                {
                    using var certificate = cryptoHelper.LoadCertificate(CertificateManager.CertificateFilePath, null);
                    certificates.Add(new CertificateInformation
                    {
                        Name = certificate.Subject,
                        Thumbprint = certificate.Thumbprint,
                        ExpireDate = certificate.GetExpirationDateString(),
                        IsTrusted = true,
                        IsLocal = true
                    });
                }

                return new GenericResult<List<CertificateInformation>>(certificates);
            }
            catch (Exception exception)
            {
                return new GenericResult<List<CertificateInformation>>(false, exception.Message);
            }
        }

        public async Task<GenericResult> TrustCertificates(List<CertificateInformation> certificates)
        {
            try
            {
                using (await _lockFactory.LockAsync(CertificateManager.TrustedCertificatePath))
                {
                    Directory.CreateDirectory(CertificateManager.TrustedCertificatePath);
                    foreach (var certificate in certificates)
                    {
                        certificate.IsTrusted = true;
                        await File.WriteAllTextAsync(CertificateManager.TrustedCertificatePath + certificate.Thumbprint + ".txt",
                            JsonSerializer.Serialize(certificate));
                        Logger.WriteLogEntry($"Trusted certificate {certificate.Name} ({certificate.Thumbprint})");
                    }
                }

                return new GenericResult(true);
            }
            catch (Exception exception)
            {
                return new GenericResult(exception);
            }
        }
    }
}
