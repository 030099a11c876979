using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Threading.Tasks;
using Grpc.Net.Client;
using ProtoBuf.Grpc.Client;
using TELTATRA.BusinessCore.Helpers;
using TELTATRA.BusinessCore.MessageData;

namespace CertificateHelper.RemoteTrust
{
    /// <summary>
    /// Calls another machine's utility over TLS, presenting this machine's certificate. A server
    /// certificate that is not trusted yet becomes a pending certificate, and the call goes on only
    /// if the user trusts it.
    /// </summary>
    public partial class RemoteCertificateTest
    {
        public async Task<GenericResult> Test(string host, int port, TimeSpan? timeout, Func<CertificateInformation, bool> askToTrust)
        {
            try
            {
                var machineCertificate = await new CertificateManager(new AsyncLockFactory(), new CryptoHelper(), new LogEntryLogger()).GetCertificate();
                if (!machineCertificate.Succeeded) return new GenericResult(machineCertificate);

                var handler = new SocketsHttpHandler { ConnectTimeout = timeout ?? TimeSpan.FromSeconds(15) };
                handler.SslOptions.LocalCertificateSelectionCallback = (_, _, _, _, _) => machineCertificate.Result;
                handler.SslOptions.RemoteCertificateValidationCallback = (_, certificate, _, _) =>
                    certificate != null && IsTrusted(new X509Certificate2(certificate), askToTrust);

                using var channel = GrpcChannel.ForAddress($"https://{host}:{port}", new GrpcChannelOptions { HttpHandler = handler });
                await channel.CreateGrpcService<ICertificateTestService>().Test();
                return new GenericResult(true);
            }
            catch (Exception exception)
            {
                Logger.WriteLogEntry($"Test connection to {host}:{port} failed: {exception}");
                return new GenericResult(exception);
            }
        }

        private static bool IsTrusted(X509Certificate2 certificate, Func<CertificateInformation, bool> askToTrust)
        {
            var manager = new MachineCertificateManager();
            var trusted = manager.GetTrustedCertificates(new CryptoHelper(), false);
            if (!trusted.Succeeded) return false;

            if (trusted.Result.Any(c => string.Equals(c.Thumbprint, certificate.Thumbprint, StringComparison.OrdinalIgnoreCase)))
                return true;

            var information = new CertificateInformation
            {
                Name = certificate.Subject,
                Thumbprint = certificate.Thumbprint,
                ExpireDate = certificate.GetExpirationDateString(),
                IsTrusted = false,
                IsLocal = false
            };
            File.WriteAllText(MachineCertificateManager.UntrustedCertificatePath + information.Thumbprint + ".txt",
                JsonSerializer.Serialize(information));

            return askToTrust(information) && manager.TrustCertificates(new() { information }).GetAwaiter().GetResult().Succeeded;
        }
    }
}
