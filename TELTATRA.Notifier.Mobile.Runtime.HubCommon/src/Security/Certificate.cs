using System;
using System.Configuration;
using System.IO;
using TELTATRA.BusinessCore.MessageData;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Security
{
    /// <summary>
    /// The machine certificate and its private key, PEM encoded.
    /// </summary>
    public class CertificatePem
    {
        public string PemCertificate { get; set; }
        public string PemKey { get; set; }
    }

    /// <summary>
    /// Reads the machine certificate that the security configuration utility creates: PEM files in
    /// the folder named by the "CertificateFolder" setting, else in the common application data
    /// folder.
    /// </summary>
    public static class Certificate
    {
        public const string CertificateFileName = "MachineCertificate.crt";
        public const string KeyFileName = "MachineCertificate.key";

        /// <summary>
        /// Path.Combine returns its second argument when that argument is rooted. An absolute
        /// setting, or the common application data default, ignores BaseDirectory. A relative
        /// setting such as "certs" resolves to BaseDirectory\certs.
        /// </summary>
        public static string CertificateFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            ConfigurationManager.AppSettings["CertificateFolder"] ?? Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TELTATRA", "Certificates"));

        public static GenericResult<CertificatePem> GetPemCertificate()
        {
            // CertificateFolder re-reads the setting on every access, including here, on the next
            // line and in the messages.
            var certificateFile = Path.Combine(CertificateFolder, CertificateFileName);
            var keyFile = Path.Combine(CertificateFolder, KeyFileName);

            // If either file is missing, this fails before reading anything.
            if (!File.Exists(certificateFile) || !File.Exists(keyFile))
                return new GenericResult<CertificatePem>(false,
                    $"The machine certificate was not found in {CertificateFolder}; create it with the security configuration utility.");

            try
            {
                var pem = new CertificatePem
                {
                    PemCertificate = File.ReadAllText(certificateFile),
                    PemKey = File.ReadAllText(keyFile)
                };

                // Only substrings are checked, with no parsing. "PRIVATE KEY-----" accepts both
                // the "BEGIN PRIVATE KEY" and "BEGIN RSA PRIVATE KEY" forms.
                if (!pem.PemCertificate.Contains("-----BEGIN CERTIFICATE-----") || !pem.PemKey.Contains("PRIVATE KEY-----"))
                    return new GenericResult<CertificatePem>(false, $"The machine certificate in {CertificateFolder} is not PEM encoded.");

                return new GenericResult<CertificatePem>(pem);
            }
            catch (Exception exception)
            {
                // Read errors such as denied access become a failed result instead of propagating.
                return new GenericResult<CertificatePem>(false,
                    $"The machine certificate in {CertificateFolder} could not be read: {exception.Message}");
            }
        }
    }
}
