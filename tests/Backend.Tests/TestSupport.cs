/*
 * Shared helpers for the backend tests. They find free loopback ports, rewrite the test app's own
 * configuration file, start a hub or a runtime server, poll for a condition, probe whether a hub
 * answers, and build a WCF operation context whose incoming message carries a RuntimeId header.
 * Settings written by SetSetting and UseFreePorts are saved to the file before StartHub creates
 * the hub, and Setting reads them back from the file. Test parallelization is disabled for the
 * assembly because these helpers change a process-wide configuration file and the tests share
 * singletons.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Grpc.Core;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.ServiceContracts;
using TELTATRA.BusinessCore.MessageData.Requests;
using ProtoBuf.Grpc.Client;
using RuntimeStandIn;
using TELTATRA.Mobile.ModuleContract;
using TELTATRA.Notifier.Mobile.Runtime.Hub.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
    public static class TestSupport
    {
        public static readonly Guid RuntimeId = Guid.Parse("6b1d3c52-8f0e-4b7a-9d45-2f6c1e0a9b31");
        public const string GatewayName = "Plant A";

        public static int FreePort()
        {
            // Binding to port 0 lets the OS choose an unused port; the listener is stopped right
            // away, so the port is only known to have been free at that moment.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static void SetSetting(string key, string value)
        {
            var configuration = Configuration();
            // Removing first keeps a single entry per key with just the new value, instead of
            // adding to an existing one.
            configuration.AppSettings.Settings.Remove(key);
            configuration.AppSettings.Settings.Add(key, value);
            // Saved to disk so that code reading the file later sees the new value; Setting
            // reopens the file rather than using cached settings.
            configuration.Save(ConfigurationSaveMode.Modified);
        }

        private static System.Configuration.Configuration Configuration() => ConfigurationManager.OpenMappedExeConfiguration(
            new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile },
            ConfigurationUserLevel.None);

        /// <summary>
        /// Starts a hub from its settings on free ports and waits until both servers listen.
        /// </summary>
        public static ServiceManager StartHub(Action stop = null, bool secure = false)
        {
            // Ports are written before the ServiceManager is constructed, so the hub starts with
            // the new values.
            UseFreePorts(secure);
            // A null stop becomes an action that does nothing.
            var hub = new ServiceManager(stop ?? (() => { }));
            hub.Start();
            return hub;
        }

        public static void UseFreePorts(bool secure = false)
        {
            SetSetting("Port", FreePort().ToString());
            SetSetting("HubConfigurationServerPort", FreePort().ToString());
            SetSetting("RelayPort", FreePort().ToString());
            SetSetting("IsSecure", secure.ToString());
        }

        public static int Setting(string key) => int.Parse(Configuration().AppSettings.Settings[key].Value);

        public static Server StartRuntime(int port)
        {
            // seed.json must sit next to the test binaries; the runtime is built from it together
            // with RuntimeId and GatewayName, which RouterTests expect back on routed results.
            var seed = Seed.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json"));
            return RuntimeStandIn.Program.StartServer(
                new RuntimeState(RuntimeId, GatewayName, new DateTime(2027, 12, 31), 2, seed), port);
        }

        public static void WaitUntil(Func<bool> condition)
        {
            // Polls up to 100 times at 100 ms, about ten seconds in all, then checks once more so
            // that a condition still false fails the test.
            for (var i = 0; i < 100 && !condition(); i++) Thread.Sleep(100);
            Assert.True(condition());
        }

        /// <summary>
        /// Whether a hub's runtime server answers on the port.
        /// </summary>
        public static bool Answers(int hubPort) => Answers(() =>
            new Channel("127.0.0.1", hubPort, ChannelCredentials.Insecure).CreateGrpcService<IHubService>()
                .ReinforceDuplexConnection(new RequestParameter<Guid>(Guid.NewGuid())).Wait());

        public static bool Answers(Action call)
        {
            try
            {
                // Any exception, including the AggregateException from Wait in the port overload,
                // counts as no answer.
                call();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The operation context of a relayed call whose request message carries the RuntimeId header.
        /// </summary>
        public static OperationContextScope RelayedCall(Guid? runtimeId)
        {
            // The header is added only when an id is given, so passing null gives a request
            // without routing information.
            var message = Message.CreateMessage(MessageVersion.Default, "urn:mobile");
            if (runtimeId.HasValue) message.Headers.Add(MessageHeader.CreateHeader("RuntimeId", string.Empty, runtimeId.Value));

            // The channel is never opened here; it only supplies the IContextChannel that
            // OperationContext's constructor needs.
            var channel = new ChannelFactory<IMobileModule>(new BasicHttpBinding(), "http://localhost/mobile").CreateChannel();
            var context = new OperationContext((IContextChannel)channel);
            // Mono keeps the incoming message of an operation context internal.
            typeof(OperationContext).GetProperty("IncomingMessage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                ?.SetValue(context, message);
            // Disposing the returned scope restores the previous OperationContext.Current.
            return new OperationContextScope(context);
        }
    }
}
