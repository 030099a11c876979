using System.Security.Cryptography.X509Certificates;

namespace TELTATRA.BusinessCore.Interfaces
{
    /// <summary>
    /// Reads and writes certificates and their private keys as PEM files.
    /// </summary>
    public interface ICryptoHelper
    {
        /// <summary>
        /// The certificate of the file, with the private key of keyFile when one is given.
        /// </summary>
        X509Certificate2 LoadCertificate(string certificateFile, string keyFile);

        void SaveCertificate(X509Certificate2 certificate, string certificateFile, string keyFile);
    }
}
