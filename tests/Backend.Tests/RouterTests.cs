/*
 * Drives CloudToRuntimeRouterService calls end to end against a gRPC runtime server that each test
 * starts on a free loopback port. That server is registered with the process-wide SiteManager
 * under TestSupport.RuntimeId. Each call runs inside Route, which opens an operation context whose
 * incoming message carries a RuntimeId header, and the router forwards the call over the channel
 * registered for that id. The constructor and Dispose bracket every test, so each test talks to
 * its own freshly started runtime. The tests cover tactics, alarm acknowledgement and summaries,
 * reports, chat, do-not-disturb, routing failures and errors reported by the runtime.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Grpc.Core;
using TELTATRA.MobileCommon.Business;
using TELTATRA.MobileCommon.Business.Alarms;
using TELTATRA.MobileCommon.Dispatcher;
using TELTATRA.MobileCommon.Enumerations;
using TELTATRA.Notifier.Mobile.Runtime.Hub;
using TELTATRA.Notifier.Mobile.Runtime.Hub.Services;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// Mobile calls routed by CloudToRuntimeRouterService over the hub's channel to the runtime stand-in.
    /// </summary>
    public class RouterTests : IDisposable
    {
        /// <summary>
        /// Server of the runtime this test talks to; Dispose kills it.
        /// </summary>
        private readonly Server _runtime;
        private readonly CloudToRuntimeRouterService _router = new CloudToRuntimeRouterService();

        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own runtime and port.
        /// The blocking .Result and .Wait() are needed because a constructor cannot await.
        /// </summary>
        public RouterTests()
        {
            var port = TestSupport.FreePort();
            _runtime = TestSupport.StartRuntime(port);
            var channel = SiteManager.Singleton.CreateChannel("127.0.0.1", port, null).Result;
            // Registering under TestSupport.RuntimeId is what lets Route's default header reach
            // this runtime; an id with no registered channel fails, as
            // CallsWithoutARoutableRuntimeThrow shows.
            SiteManager.Singleton.AddOrUpdateChannel(TestSupport.RuntimeId, new ChannelInfo("127.0.0.1", port, null, channel)).Wait();
        }

        public void Dispose()
        {
            // SiteManager.Singleton lives for the whole test process, so the registration made in
            // the constructor is undone here along with the server.
            SiteManager.Singleton.RemoveChannel(TestSupport.RuntimeId).Wait();
            _runtime.KillAsync().Wait();
        }

        [Fact]
        public async Task NotificationSettingsAddListAndRemoveATactic()
        {
            var tactic = new BasicTacticDto { Id = Guid.NewGuid(), Name = "Escalate to shift lead" };

            // All four calls go to the same runtime in order, so the first list reflects the add
            // and the last one reflects the removal.
            var added = await Route(() => _router.AddBasicTactic(tactic, "operator"));
            var listed = await Route(() => _router.GetAllBasicTactics("operator"));
            var removed = await Route(() => _router.RemoveBasicTactic(tactic.Id, "operator"));
            var afterRemove = await Route(() => _router.GetAllBasicTactics("operator"));

            Assert.True(added.Succeeded, added.Error);
            var listedTactic = Assert.Single(listed.Result);
            Assert.Equal(tactic.Name, listedTactic.Name);
            // RuntimeId and GatewayName are not set on the sent tactic; they match the runtime
            // built in TestSupport.StartRuntime.
            Assert.Equal(TestSupport.RuntimeId, listedTactic.RuntimeId);
            Assert.Equal(TestSupport.GatewayName, listedTactic.GatewayName);
            Assert.True(removed.Succeeded, removed.Error);
            Assert.True(afterRemove.Succeeded, afterRemove.Error);
            Assert.Null(afterRemove.Result); // protobuf sends an empty list as none
        }

        [Fact]
        public async Task AlarmsAreAcknowledgedAndSummarizedPageByPage()
        {
            var ids = new[] { "boiler1-hitemp-1", "pump2-fail-1" };

            var acks = await Route(() => _router.RequestAcknowledgement(new AckRequest
            {
                UserId = "operator", Comment = "on it", Alarms = ids.Select(id => new UniqueAlarmId { AlarmLifetimeId = id }).ToList()
            }));
            // With one event per page, the summary counts both acknowledged alarms but carries
            // only the first in Events; GetAlarmSummary with 1, 1 then returns the second, as the
            // assertions on ids[0] and ids[1] show.
            var summary = await Route(() => _router.CreateSummary("operator", 1, null));
            var secondPage = await Route(() => _router.GetAlarmSummary(summary.Id, 1, 1, "operator"));

            Assert.True(acks.Succeeded, acks.Error);
            Assert.Equal(ids, acks.Result.Select(a => a.AlarmId.AlarmLifetimeId));
            // Each acknowledged alarm comes back still Active and now also Acked, in the order the
            // ids were sent.
            Assert.All(acks.Result, a => Assert.Equal(StateFlags.Active | StateFlags.Acked, a.Response.Result.State));
            Assert.Equal(2, summary.Count);
            Assert.Equal(ids[0], Assert.Single(summary.Events).AlarmLifetimeId);
            Assert.Equal(ids[1], Assert.Single(secondPage).AlarmLifetimeId);
        }

        [Fact]
        public async Task ReportItemsAreConvertedAndTheSizeReachesTheRuntime()
        {
            // Report 1 has 3 items: with ReportSize.Small, 2 of them come back while TotalItems
            // still says 3, and the plain GetReport returns all 3.
            var small = await Route(() => _router.GetReportV2(1, "operator", ReportSize.Small, TimeSpan.FromSeconds(30)));
            var normal = await Route(() => _router.GetReport(1, "operator", TimeSpan.FromSeconds(30)));

            Assert.Equal(3, small.TotalItems);
            Assert.Equal(2, small.Items.Count);
            // Items arrive typed by kind, so the first is an AlarmItem with its condition name and
            // the second is a DataItem with its units; IsType fails the test on any other type.
            Assert.Equal("HiHi", Assert.IsType<AlarmItem>(small.Items[0]).ConditionInfo.Name);
            Assert.Equal("%", Assert.IsType<DataItem>(small.Items[1]).EngineeringUnits);
            Assert.Equal(TestSupport.GatewayName, small.GatewayName);
            Assert.Equal(3, normal.Items.Count);
        }

        [Fact]
        public async Task ChatMessagesArePostedAndReadPerChannel()
        {
            // Route needs a Task<T>, so PostMessage, which yields no value, is wrapped in a lambda
            // that returns true.
            await Route(async () =>
            {
                await _router.PostMessage(new ChatMessage { ChannelId = "boiler-room", Body = "Pump 2 restarted", Poster = "operator" });
                return true;
            });

            var messages = (await Route(() => _router.GetMessages("boiler-room"))).ToList();

            var message = Assert.Single(messages);
            Assert.Equal("Pump 2 restarted", message.Body);
            Assert.Equal(TestSupport.RuntimeId, message.RuntimeId);
            // A channel with no posted messages yields null, not an empty list.
            Assert.Null(await Route(() => _router.GetMessages("other-channel")));
        }

        [Fact]
        public async Task DoNotDisturbIsSetAndReadBack()
        {
            var until = DateTime.UtcNow.AddHours(1);

            var set = await Route(() => _router.SetDoNotDisturb(new NotificationSettingRequest(TestSupport.RuntimeId, "operator", "phone-1", until)));
            var setting = await Route(() => _router.GetDoNotDisturb("operator"));

            Assert.True(set.Succeeded, set.Error);
            Assert.True(setting.IsInDoNotDisturb);
            // The expiration may come back in another DateTimeKind, so it is converted to UTC and
            // compared with a tolerance of one second.
            Assert.Equal(until, setting.DoNotDisturbExpiration.ToUniversalTime(), TimeSpan.FromSeconds(1));
        }

        [Fact]
        public async Task CallsWithoutARoutableRuntimeThrow()
        {
            // With null, no RuntimeId header is added at all; with a fresh Guid, the header is
            // present but no channel is registered under it, which gives a different message.
            var noHeader = await Assert.ThrowsAsync<Exception>(() => Route(() => _router.GetAllLabels(), null));
            var noChannel = await Assert.ThrowsAsync<Exception>(() => Route(() => _router.GetAllLabels(), Guid.NewGuid()));

            Assert.Contains("Unable to get a callback channel", noHeader.Message);
            Assert.Contains("No channel to runtime", noChannel.Message);
        }

        [Fact]
        public async Task RuntimeFailureReachesTheCaller()
        {
            // Fresh Guids and report 7 do not exist in the runtime, so each call fails there and
            // comes back as Succeeded false with the runtime's error text rather than as an
            // exception.
            var removed = await Route(() => _router.RemoveBasicTactic(Guid.NewGuid(), "operator"));
            var tactic = await Route(() => _router.GetBasicTactic(Guid.NewGuid(), "operator"));
            var report = await Route(() => _router.GetReport(7, "operator", TimeSpan.FromSeconds(30)));

            Assert.False(removed.Succeeded);
            Assert.Contains("does not exist", removed.Error);
            Assert.False(tactic.Succeeded);
            Assert.Contains("does not exist", tactic.Error);
            Assert.False(report.GenericResult.Succeeded);
            Assert.Equal("Report 7 does not exist.", report.GenericResult.Error);
        }

        private static Task<T> Route<T>(Func<Task<T>> call) => Route(call, TestSupport.RuntimeId);

        /// <summary>
        /// The scope is disposed as soon as call returns its task, so anything the call reads from
        /// OperationContext after its first real await runs outside this scope.
        /// </summary>
        private static Task<T> Route<T>(Func<Task<T>> call, Guid? runtimeId)
        {
            using (TestSupport.RelayedCall(runtimeId))
                return call();
        }
    }
}
