/*
 * Exercises the machine certificate store: creating and replacing the machine certificate,
 * trusting a pending certificate, and a remote trust test against a gRPC service hosted in Kestrel
 * with mutual TLS. Each test points the static CertificateManager.CertificateFolder at its own new
 * temporary directory in the constructor and deletes it in Dispose. The remote test shares a set
 * of trusted thumbprints with the server's client-certificate check. Changing that set between
 * calls therefore changes what the server accepts, without restarting it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Threading.Tasks;
using CertificateHelper;
using CertificateHelper.RemoteTrust;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using Microsoft.Extensions.DependencyInjection;
using MiviLor;
using ProtoBuf.Grpc.Server;
using TELTATRA.BusinessCore.Helpers;
using CryptoHelper = CertificateHelper.CryptoHelper;
using Xunit;

namespace MiviLor.Tests
{
    public class CertificateTests : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory("certificates").FullName;

        public CertificateTests()
        {
            // The folder is static, so it stays set after the test until the next test's
            // constructor overwrites it.
            CertificateManager.CertificateFolder = _folder;
        }

        public void Dispose() => Directory.Delete(_folder, true);

        [Fact]
        public async Task ResetCertificateCreatesTheMachineCertificateWithItsKey()
        {
            // The first reset creates the certificate, the second with false only has to succeed,
            // and the third with true replaces it, which the thumbprint comparison at the end
            // confirms.
            var created = await new MachineCertificateManager().ResetCertificate(false);
            var first = await LoadMachineCertificate();
            var kept = await new MachineCertificateManager().ResetCertificate(false);
            var replaced = await new MachineCertificateManager().ResetCertificate(true);

            Assert.True(created.Succeeded, created.Error);
            Assert.True(first.HasPrivateKey);
            // The Mobile Hub reads the same PEM files.
            Assert.StartsWith("-----BEGIN CERTIFICATE-----", File.ReadAllText(CertificateManager.CertificateFilePath));
            Assert.Contains("PRIVATE KEY-----", File.ReadAllText(CertificateManager.KeyFilePath));
            Assert.True(kept.Succeeded);
            Assert.True(replaced.Succeeded);
            Assert.NotEqual(first.Thumbprint, (await LoadMachineCertificate()).Thumbprint);
        }

        [Fact]
        public async Task PendingCertificateTrustedIsListedAsTrusted()
        {
            var pending = new CertificateInformation { Name = "CN=PLANT-B", Thumbprint = "AB12CD34", ExpireDate = "1/1/2031" };
            // A pending request is a JSON file in the untrusted folder named after the thumbprint;
            // writing one directly puts the certificate in the state TrustCertificates works from.
            File.WriteAllText(MachineCertificateManager.UntrustedCertificatePath + pending.Thumbprint + ".txt", JsonSerializer.Serialize(pending));
            var manager = new MachineCertificateManager();

            // Before trust, the pending entry is not listed at all; after TrustCertificates, it
            // appears once with IsTrusted set.
            var before = manager.GetTrustedCertificates(new CryptoHelper(), false);
            var trusted = await manager.TrustCertificates(new List<CertificateInformation> { pending });
            var after = manager.GetTrustedCertificates(new CryptoHelper(), false);

            Assert.Empty(before.Result);
            Assert.True(trusted.Succeeded, trusted.Error);
            var listed = Assert.Single(after.Result);
            Assert.Equal("AB12CD34", listed.Thumbprint);
            Assert.True(listed.IsTrusted);
        }

        [Fact]
        public async Task RemoteTestReachesTheOtherMachineOnlyWhenBothTrustEachOther()
        {
            // Resetting with true gives a fresh machine certificate whose thumbprint the remote
            // side can later be told to trust.
            await new MachineCertificateManager().ResetCertificate(true);
            var machine = await LoadMachineCertificate();
            using var remoteCertificate = CreateRemoteCertificate();
            var port = FreePort();
            var trustedByRemote = new HashSet<string>();
            // await using stops the Kestrel host at the end of the test even when an assertion
            // fails.
            await using var remote = await StartRemoteUtility(remoteCertificate, port, trustedByRemote);
            var test = new RemoteCertificateTest();

            // First attempt: the remote does not yet trust the machine and the callback rejects
            // the remote certificate. The test fails but still records the remote certificate as
            // pending.
            var refused = await test.Test("localhost", port, null, _ => false);
            var pendingFile = MachineCertificateManager.UntrustedCertificatePath + remoteCertificate.Thumbprint + ".txt";
            // This is the set captured by the server's validation callback, so the new thumbprint
            // takes effect at the next handshake.
            trustedByRemote.Add(machine.Thumbprint);
            // The second attempt trusts only the remote's own thumbprint, and success leaves that
            // certificate in the trusted list checked below.
            var accepted = await test.Test("localhost", port, null, information => information.Thumbprint == remoteCertificate.Thumbprint);

            Assert.False(refused.Succeeded);
            Assert.True(File.Exists(pendingFile));
            Assert.True(accepted.Succeeded, accepted.Error);
            Assert.Contains(new MachineCertificateManager().GetTrustedCertificates(new CryptoHelper(), false).Result,
                c => c.Thumbprint == remoteCertificate.Thumbprint);
        }

        private static async Task<X509Certificate2> LoadMachineCertificate()
        {
            // A new CertificateManager reads the files from CertificateFolder, so it sees what
            // MachineCertificateManager wrote.
            var result = await new CertificateManager(new AsyncLockFactory(), new CryptoHelper(), new LogEntryLogger()).GetCertificate();
            Assert.True(result.Succeeded, result.Error);
            return result.Result;
        }

        private static X509Certificate2 CreateRemoteCertificate()
        {
            using var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            // The SAN entry lets the client's host name check for localhost pass.
            names.AddDnsName("localhost");
            request.CertificateExtensions.Add(names.Build());
            // Valid from a day ago to a day ahead, so small clock differences cannot make it not
            // yet valid.
            using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
            // The original and its key are disposed when the method ends; exporting to PKCS#12 and
            // loading again gives an independent certificate that keeps its private key.
            return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pkcs12), null);
        }

        /// <summary>
        /// Another machine's utility: its trust request service, accepting the clients it trusts.
        /// </summary>
        private static async Task<WebApplication> StartRemoteUtility(X509Certificate2 certificate, int port, HashSet<string> trusted)
        {
            var builder = WebApplication.CreateBuilder();
            builder.Services.AddCodeFirstGrpc();
            builder.WebHost.ConfigureKestrel(options =>
            {
                options.ConfigureHttpsDefaults(https =>
                {
                    // Every client must present a certificate. The chain and policy errors passed
                    // in are ignored, so only membership of the thumbprint in trusted at handshake
                    // time decides.
                    https.ClientCertificateMode = ClientCertificateMode.RequireCertificate;
                    https.ClientCertificateValidation = (client, _, _) => trusted.Contains(client.Thumbprint);
                });
                options.Listen(IPAddress.Loopback, port, listen =>
                {
                    // Only HTTP/2 is offered, which gRPC requires.
                    listen.Protocols = HttpProtocols.Http2;
                    listen.UseHttps(certificate);
                });
            });
            var app = builder.Build();
            app.MapGrpcService<CertificateTestService>();
            await app.StartAsync();
            return app;
        }

        /// <summary>
        /// The OS picks the port, and the listener is released before the server binds it.
        /// </summary>
        private static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
