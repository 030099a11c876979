/*
 * Runs the hub's ServiceManager in-process and probes it over gRPC through
 * IHubConfigurationService. The tests cover starting and stopping from the console, reading the
 * port, moving the runtime server to another port, behaviour after Stop, and TLS with a machine
 * certificate. Each test starts its own hub through TestSupport and keeps it in _hub, so Dispose
 * stops it and deletes the certificate folder whatever the test left behind. Configuration opens a
 * new channel on the configuration port for each call. Sites first polls until a call gets an
 * answer, unless wait is false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using ProtoBuf.Grpc.Client;
using TELTATRA.BusinessCore.MessageData.Requests;
using TELTATRA.Notifier.Mobile.Runtime.Hub;
using TELTATRA.Notifier.Mobile.Runtime.Hub.Host;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Security;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.ServiceContracts;
using Xunit;

namespace Backend.Tests
{
    public class HubHostTests : IDisposable
    {
        /// <summary>
        /// Set by each test that starts a hub itself; the console test leaves it null, hence the
        /// null check in Dispose.
        /// </summary>
        private ServiceManager _hub;

        public void Dispose()
        {
            _hub?.Stop();
            // Deletes certificates written by the secured test, so that a later test expecting
            // none, such as the one where the hub stops itself, does not find them.
            if (Directory.Exists(Certificate.CertificateFolder)) Directory.Delete(Certificate.CertificateFolder, true);
        }

        [Fact]
        public void ConsoleStartRunsTheHubUntilEnter()
        {
            TestSupport.UseFreePorts();
            var port = TestSupport.Setting("Port");
            var console = new EnterKey();
            // Replacing Console.In lets the test decide when the program's ReadLine returns, since
            // EnterKey blocks until Press.
            Console.SetIn(console);

            // The program runs on a worker task so the test can press Enter while the program
            // waits for input.
            var run = Task.Run(() => new Program().StartServiceManager(new[] { Program.ConsoleArgument }));
            TestSupport.WaitUntil(() => TestSupport.Answers(port));
            console.Press();

            // Ten seconds bounds the shutdown; false means the program did not return after Enter.
            Assert.True(run.Wait(TimeSpan.FromSeconds(10)));
            Assert.False(TestSupport.Answers(port));
        }

        [Fact]
        public void GetConnectedSitesAnswersThePort()
        {
            _hub = TestSupport.StartHub();

            var state = Sites(ChannelCredentials.Insecure, "127.0.0.1");

            Assert.Equal(TestSupport.Setting("Port"), state.PortNumber);
        }

        [Fact]
        public async Task UpdatePortMovesTheRuntimeServer()
        {
            _hub = TestSupport.StartHub();
            var oldPort = TestSupport.Setting("Port");
            var newPort = TestSupport.FreePort();
            // Waiting until the old port answers first gives meaning to the later check that it
            // stopped answering.
            TestSupport.WaitUntil(() => TestSupport.Answers(oldPort));

            var result = await Configuration(ChannelCredentials.Insecure, "127.0.0.1").UpdatePort(newPort);

            Assert.True(result.Succeeded, result.Error);
            Assert.True(TestSupport.Answers(newPort));
            Assert.False(TestSupport.Answers(oldPort));
            // The new port must also be saved in the test host's configuration file as a key/value
            // entry.
            Assert.Contains($"key=\"Port\" value=\"{newPort}\"", File.ReadAllText(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile));
            Assert.Equal(newPort, Sites(ChannelCredentials.Insecure, "127.0.0.1").PortNumber);
        }

        [Fact]
        public async Task UpdatePortToAPortInUseKeepsTheOldServer()
        {
            _hub = TestSupport.StartHub();
            var oldPort = TestSupport.Setting("Port");
            // Port 0 lets the OS pick a free port, and keeping the listener open makes that port
            // busy when UpdatePort tries to bind it.
            var listener = new TcpListener(IPAddress.Any, 0);
            listener.Start();
            TestSupport.WaitUntil(() => TestSupport.Answers(oldPort));

            try
            {
                var result = await Configuration(ChannelCredentials.Insecure, "127.0.0.1")
                    .UpdatePort(((IPEndPoint)listener.LocalEndpoint).Port);

                Assert.False(result.Succeeded);
                Assert.Contains("Failed to bind", result.Error);
                Assert.True(TestSupport.Answers(oldPort));
                // A failed move leaves the stored setting unchanged as well as the running server.
                Assert.Equal(oldPort, TestSupport.Setting("Port"));
            }
            finally
            {
                // Stopped in finally so the port is released even when an assertion fails.
                listener.Stop();
            }
        }

        [Fact]
        public void AfterStopNoServerAnswersAndRelaysAreRefused()
        {
            _hub = TestSupport.StartHub();
            var port = TestSupport.Setting("Port");
            TestSupport.WaitUntil(() => TestSupport.Answers(port));

            _hub.Stop();

            Assert.False(TestSupport.Answers(port));
            // wait: false because this call is expected to fail at once, not after polling for an
            // answer.
            Assert.Throws<RpcException>(() => Sites(ChannelCredentials.Insecure, "127.0.0.1", wait: false));
            // Called directly on the stopped manager, a relay request is refused through the
            // result, not by an exception.
            var relay = _hub.StartRelayServiceEndpoint(new RelayServiceEndpoint { RuntimeId = TestSupport.RuntimeId });
            Assert.False(relay.Succeeded);
            Assert.Equal("Mobile Hub Service is stopped.", relay.Error);
        }

        [Fact]
        public void SecuredHubServesOnlyTlsClientsTrustingTheMachineCertificate()
        {
            Directory.CreateDirectory(Certificate.CertificateFolder);
            var certificateFile = Path.Combine(Certificate.CertificateFolder, Certificate.CertificateFileName);
            // openssl writes a one-day self-signed certificate for CN=localhost and its
            // unencrypted key (-nodes) into the hub's certificate folder, so openssl must be on
            // the PATH.
            Process.Start(new ProcessStartInfo("openssl",
                $"req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=localhost -out \"{certificateFile}\" -keyout \"{Path.Combine(Certificate.CertificateFolder, Certificate.KeyFileName)}\"")
                { UseShellExecute = false, RedirectStandardError = true }).WaitForExit();
            _hub = TestSupport.StartHub(secure: true);

            // The host is localhost to match the certificate's CN, and the client trusts only this
            // certificate's PEM.
            var state = Sites(new SslCredentials(File.ReadAllText(certificateFile)), "localhost");

            Assert.Equal(TestSupport.Setting("Port"), state.PortNumber);
            Assert.Throws<RpcException>(() => Sites(ChannelCredentials.Insecure, "127.0.0.1", wait: false));
        }

        [Fact]
        public void SecuredHubWithoutTheMachineCertificateStopsItself()
        {
            // No certificate is created in this test, and Dispose of earlier tests deleted any, so
            // the hub is expected to stop and report it through this callback.
            var stopped = false;

            _hub = TestSupport.StartHub(() => stopped = true, secure: true);

            TestSupport.WaitUntil(() => stopped);
            Assert.False(TestSupport.Answers(TestSupport.Setting("Port")));
        }

        /// <summary>
        /// Console input whose line comes when the test presses Enter.
        /// </summary>
        private sealed class EnterKey : TextReader
        {
            private readonly SemaphoreSlim _pressed = new SemaphoreSlim(0);

            /// <summary>
            /// Each Release lets one ReadLine that is waiting now, or one that comes later, return.
            /// </summary>
            public void Press() => _pressed.Release();

            public override string ReadLine()
            {
                _pressed.Wait();
                // An empty line is what ReadLine returns when Enter is pressed alone.
                return string.Empty;
            }
        }

        private static IHubConfigurationService Configuration(ChannelCredentials credentials, string host) =>
            new Channel(host, TestSupport.Setting("HubConfigurationServerPort"), credentials).CreateGrpcService<IHubConfigurationService>();

        private static HubState Sites(ChannelCredentials credentials, string host, bool wait = true)
        {
            // Polls with full GetConnectedSites calls on fresh channels until one gets an answer,
            // so the read below does not race the server start.
            if (wait) TestSupport.WaitUntil(() => TestSupport.Answers(() => Configuration(credentials, host).GetConnectedSites().Wait()));
            // GetAwaiter().GetResult() rethrows the RpcException itself rather than wrapping it in
            // an AggregateException, which the callers' Assert.Throws<RpcException> relies on.
            return Configuration(credentials, host).GetConnectedSites().GetAwaiter().GetResult().Result;
        }
    }
}
