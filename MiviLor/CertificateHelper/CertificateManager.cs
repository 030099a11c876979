using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using TELTATRA.BusinessCore.Helpers;
using TELTATRA.BusinessCore.Interfaces;
using TELTATRA.BusinessCore.MessageData;

namespace CertificateHelper
{
    /// <summary>
    /// The machine certificate and its key, PEM files in the certificate folder that the Mobile Hub
    /// reads too; beside them the folders of trusted and of pending certificates.
    /// </summary>
    public class CertificateManager
    {
        internal const string LockName = "MachineCertificate";

        private readonly AsyncLockFactory _lockFactory;
        private readonly ICryptoHelper _cryptoHelper;
        private readonly ILogger _logger;

        public CertificateManager(AsyncLockFactory lockFactory, ICryptoHelper cryptoHelper, ILogger logger)
        {
            _lockFactory = lockFactory;
            _cryptoHelper = cryptoHelper;
            _logger = logger;
        }

        public static string CertificateFolder { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TELTATRA", "Certificates");

        public static string CertificateFilePath => Path.Combine(CertificateFolder, "MachineCertificate.crt");

        public static string KeyFilePath => Path.Combine(CertificateFolder, "MachineCertificate.key");

        public static string TrustedCertificatePath => Path.Combine(CertificateFolder, "Trusted") + Path.DirectorySeparatorChar;

        /// <summary>
        /// Certificates presented by machines not trusted yet, one {thumbprint}.txt JSON file each.
        /// </summary>
        public static string UntrustedCertificatePath => Path.Combine(CertificateFolder, "Untrusted") + Path.DirectorySeparatorChar;

        public async Task<GenericResult<X509Certificate2>> GetCertificate()
        {
            try
            {
                using (await _lockFactory.LockAsync(LockName))
                    return new GenericResult<X509Certificate2>(_cryptoHelper.LoadCertificate(CertificateFilePath, KeyFilePath));
            }
            catch (Exception exception)
            {
                _logger.LogException(exception, message: $"Unable to load the machine certificate {CertificateFilePath}: {exception.Message}");
                return new GenericResult<X509Certificate2>(false, exception.Message);
            }
        }
    }
}
