/*
 * Tests the hub's IHubService over gRPC against a runtime server that TestSupport starts on its
 * own free port. The tests cover a runtime joining and leaving, relay starts that fail because the
 * runtime cannot be reached, the shared key is wrong or the runtime id is empty, and the HTTP
 * request call. xUnit builds a new instance for each test, so every test gets its own hub, runtime
 * server and client, and Dispose stops the hub and kills the runtime server afterwards. Endpoint
 * builds a relay request aimed at that runtime; tests change single fields to reach each failure
 * case.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Grpc.Core;
using ProtoBuf.Grpc.Client;
using TELTATRA.BusinessCore.MessageData;
using TELTATRA.BusinessCore.MessageData.Requests;
using TELTATRA.Notifier.Mobile.Runtime.Hub;
using TELTATRA.Notifier.Mobile.Runtime.Hub.Host;
using TELTATRA.Notifier.Mobile.Runtime.Hub.Interfaces;
using TELTATRA.Notifier.Mobile.Runtime.Hub.Services;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Contracts;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.ServiceContracts;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// A runtime (the stand-in) joining the hub through HubService over gRPC.
    /// </summary>
    public class HubServiceTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor, so the hub starts before the runtime
        /// server and before the port wait.
        /// </summary>
        private readonly ServiceManager _hub = TestSupport.StartHub();
        private readonly int _runtimePort = TestSupport.FreePort();
        private readonly Server _runtime;
        private readonly IHubService _hubService;

        public HubServiceTests()
        {
            _runtime = TestSupport.StartRuntime(_runtimePort);
            _hubService = new Channel("127.0.0.1", TestSupport.Setting("Port"), ChannelCredentials.Insecure).CreateGrpcService<IHubService>();
            // Calls made before the hub's port answers would fail, so the constructor waits here.
            TestSupport.WaitUntil(() => TestSupport.Answers(TestSupport.Setting("Port")));
        }

        public void Dispose()
        {
            _hub.Stop();
            _runtime.KillAsync().Wait();
        }

        [Fact]
        public async Task RuntimeJoinsAndLeavesTheHub()
        {
            var initialized = await _hubService.InitializeHub(new InitializeHubRequest { RuntimeId = TestSupport.RuntimeId, Gateway = TestSupport.GatewayName });
            var started = await _hubService.StartRelayServiceEndpoint(Endpoint("test-key"));

            Assert.True(initialized.Succeeded, initialized.Error);
            Assert.True(started.Succeeded, started.Error);
            Assert.Equal(RelayStateType.Connected, started.Result);
            // GetConnectedHubs lists a runtime as its gateway name followed by its id in brackets.
            Assert.Contains($"{TestSupport.GatewayName} ({TestSupport.RuntimeId})", _hub.GetConnectedHubs());
            // ReinforceDuplexConnection reports the relay state for a runtime id: Connected here,
            // and Disconnected after the stop below.
            Assert.Equal(RelayStateType.Connected, (await _hubService.ReinforceDuplexConnection(TestSupport.RuntimeId)).Result);

            await _hubService.StopRelayServiceEndpoint(TestSupport.RuntimeId);

            Assert.Equal(RelayStateType.Disconnected, (await _hubService.ReinforceDuplexConnection(TestSupport.RuntimeId)).Result);
            Assert.Empty(_hub.GetConnectedHubs());
        }

        [Fact]
        public async Task RelayStartFailsForARuntimeThatDoesNotAnswer()
        {
            var endpoint = Endpoint("test-key");
            // Nothing listens on a fresh free port, so the hub cannot reach the runtime.
            endpoint.Port = TestSupport.FreePort();

            var started = await _hubService.StartRelayServiceEndpoint(endpoint);

            Assert.False(started.Succeeded);
            Assert.Equal(RelayStateType.Failed, started.Result);
            Assert.Empty(_hub.GetConnectedHubs());

            var channels = new RecordingChannelProvider();
            // The failed start is repeated through a HubService with a recording provider, to see
            // that the channel the hub created for it ends up shut down rather than left open.
            await new HubService { ChannelProvider = channels }.StartRelayServiceEndpoint(endpoint);
            Assert.Equal(ChannelState.Shutdown, channels.Created.State);
        }

        [Fact]
        public async Task WrongSharedKeyAsksForANewToken()
        {
            // Only "test-key" succeeds against this runtime server. Another key gives
            // TokenExpired, and the follow-up call shows that this state stays recorded for the
            // runtime id.
            var started = await _hubService.StartRelayServiceEndpoint(Endpoint("wrong-key"));

            Assert.False(started.Succeeded);
            Assert.Equal(RelayStateType.TokenExpired, started.Result);
            Assert.Equal(RelayStateType.TokenExpired, (await _hubService.ReinforceDuplexConnection(TestSupport.RuntimeId)).Result);
        }

        [Fact]
        public async Task EmptyRuntimeIdIsRefused()
        {
            var endpoint = Endpoint("test-key");
            // Only the runtime id differs from a valid request, so the refusal can come only from
            // the id.
            endpoint.RuntimeId = Guid.Empty;

            var started = await _hubService.StartRelayServiceEndpoint(endpoint);

            Assert.False(started.Succeeded);
            Assert.Equal("Runtime id can not be empty.", started.Error);
        }

        [Fact]
        public async Task MakeHttpRequestAnswersTheStatusAndBody()
        {
            // A free port keeps the listener prefix from clashing with other tests; HttpListener
            // prefixes must end with a slash.
            var url = $"http://127.0.0.1:{TestSupport.FreePort()}/notify/";
            using var listener = new HttpListener { Prefixes = { url } };
            listener.Start();
            // Serves exactly one request and answers it with status 202 and a body that echoes the
            // method and the request body. The asserts can then see that verb, body and status all
            // passed through the hub.
            var served = listener.GetContextAsync().ContinueWith(task =>
            {
                var context = task.Result;
                var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                context.Response.StatusCode = 202;
                // Disposing the writer flushes and closes the response output stream, which
                // completes the response.
                using var writer = new StreamWriter(context.Response.OutputStream);
                writer.Write($"{context.Request.HttpMethod} {body}");
            });

            var response = await _hubService.MakeHttpRequest(new HttpRequest { Verb = HttpVerbType.Put, Url = url, Body = "alarm 7" });
            // Awaited so that an exception inside the handler fails the test.
            await served;

            Assert.Equal(202, response.StatusCode);
            // HttpVerbType.Put must go out as the PUT method, and the body unchanged.
            Assert.Equal("PUT alarm 7", response.Body);
        }

        /// <summary>
        /// Creates channels as the hub does and keeps the last one, which nothing registers.
        /// </summary>
        private sealed class RecordingChannelProvider : IChannelProvider
        {
            /// <summary>
            /// Set on each CreateChannel, so after one relay start it holds the channel made for
            /// that start.
            /// </summary>
            public Channel Created { get; private set; }
            public IRelayServiceEndpointManager RelayEndpointManager { get; set; }

            public GenericResult<Channel> CreateChannel(string host, int port, string pem)
            {
                // Uses SiteManager.Singleton so the channel is built the same way the hub builds
                // it.
                var channel = SiteManager.Singleton.CreateChannel(host, port, pem);
                Created = channel.Result;
                return channel;
            }

            public Task<GenericResult<TService>> GetServiceClient<TService>(Guid runtimeId) where TService : class =>
                throw new NotSupportedException();

            /// <summary>
            /// Does nothing, so no channel made here is stored anywhere, and only Created refers to
            /// it.
            /// </summary>
            public Task AddOrUpdateChannel(Guid runtimeId, ChannelInfo channel) => Task.CompletedTask;

            public Task RemoveChannel(Guid runtimeId) => Task.CompletedTask;
        }

        private RelayServiceEndpoint Endpoint(string sharedKey) => new RelayServiceEndpoint
        {
            Name = TestSupport.GatewayName,
            RuntimeId = TestSupport.RuntimeId,
            Namespace = "test-namespace",
            AccessPolicyKeyName = "RootManageSharedAccessKey",
            SharedKey = sharedKey,
            SendTimeout = TimeSpan.FromMinutes(1),
            ReceiveTimeout = TimeSpan.FromMinutes(1),
            MachineName = "127.0.0.1",
            Port = _runtimePort
        };
    }
}
