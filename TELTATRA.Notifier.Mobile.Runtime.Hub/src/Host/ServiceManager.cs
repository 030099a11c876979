/*
 * Runs two gRPC servers, a configuration server on a port from settings and a runtime HubService
 * server whose port can change while running, and keeps one relay per runtime id. Start sets the
 * started flag, reads the port and brings the servers up on a background task. If either server
 * fails to start, it logs the error and calls the stop delegate. Stop clears the flag and blocks
 * until the runtime server, the configuration server and all relays are stopped. The constructor
 * registers this instance with SiteManager.Singleton, and relay starts are refused while the
 * started flag is false.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Grpc.Core;
using ProtoBuf.Grpc.Server;
using TELTATRA.BusinessCore.Helpers;
using TELTATRA.BusinessCore.Interfaces;
using TELTATRA.BusinessCore.MessageData;
using TELTATRA.Notifier.Mobile.Runtime.Hub.Interceptors;
using TELTATRA.Notifier.Mobile.Runtime.Hub.Interfaces;
using TELTATRA.Notifier.Mobile.Runtime.Hub.Services;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Contracts;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Security;

namespace TELTATRA.Notifier.Mobile.Runtime.Hub.Host;

public class ServiceManager : IServiceManager, IRelayServiceEndpointManager
{
    private Server _hubConfigurationServer;
    /// <summary>
    /// Replaced by UpdatePort on a port change and set to null by StopHubRuntimeServer.
    /// </summary>
    private Server _hubRuntimeServer;
    /// <summary>
    /// Called by StartServices when a server cannot start, so the hosting service stops instead of
    /// running half started.
    /// </summary>
    private readonly Action _stopWindowsServiceDelegate;
    private readonly bool _isSecured;
    /// <summary>
    /// Holds at most one relay per runtime id; starting a relay for an existing id stops the old
    /// one.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, WcfRelay> _wcfRelays = new();
    private readonly IConcurrent<bool> _isStarted = new Concurrent<bool>(false);
    /// <summary>
    /// The initial 59111 is overwritten by Start with the port from settings.
    /// </summary>
    private readonly IConcurrent<int> _port = new Concurrent<int>(59111);

    public string StartingServiceMessage => Constants.MessageStartingMobileHubService;
    public string ServiceStartedMessage => Constants.MessageStartedMobileHubService;
    public string StoppingServiceMessage => Constants.MessageStoppingMobileHubService;
    public string ServiceStoppedMessage => Constants.MessageStoppedMobileHubService;

    /// <summary>
    /// Creates the event log source named in settings if it is missing, then registers this
    /// instance as the relay endpoint manager. The secure flag is read once here, so changing it
    /// needs a new instance.
    /// </summary>
    public ServiceManager(Action stopWindowsServiceDelegate)
    {
        _stopWindowsServiceDelegate = stopWindowsServiceDelegate;

        // Create event source if not exist.
        var src = ConfigurationManager.AppSettings["logSource"];
        var log = ConfigurationManager.AppSettings["logName"];

        if (!EventLog.SourceExists(src)) EventLog.CreateEventSource(src, log);

        SiteManager.Singleton.RelayEndpointManager = this;
        _isSecured = AppSettings.TryReadIsSecure();
    }

    protected virtual void OnServicesStarting()
    {
        Logger.Log(LogType.Information, 0, StartingServiceMessage);
    }

    protected virtual void OnServicesStarted()
    {
        Logger.Log(LogType.Information, 0, ServiceStartedMessage);
    }

    protected virtual void OnServicesStopping()
    {
        Logger.Log(LogType.Information, 0, StoppingServiceMessage);
    }

    protected virtual void OnServicesStopped()
    {
        Logger.Log(LogType.Information, 0, ServiceStoppedMessage);
    }

    /// <summary>
    /// The checks run in order: a stopped service fails with no state set, a null endpoint fails
    /// with Disconnected, and an empty runtime id fails.
    /// </summary>
    public GenericResult<RelayStateType> StartRelayServiceEndpoint(RelayServiceEndpoint endpoint)
    {
        if (!_isStarted.Value)
        {
            return new GenericResult<RelayStateType>(false,
                "Mobile Hub Service is stopped.");
        }

        if (endpoint == null)
        {
            return new GenericResult<RelayStateType>(false,
                "No configuration provided to start relay.")
            {
                Result = RelayStateType.Disconnected
            };
        }

        if (endpoint.RuntimeId == Guid.Empty)
            return new GenericResult<RelayStateType>(false, "Runtime id can not be empty.");

        // Stops and removes any relay already held for this id before the new one is created.
        StopRelayEndpoint(endpoint.RuntimeId);

        var wcfRelay = new WcfRelay(endpoint);
        // The update branch covers a relay added for the same id between the removal above and
        // this call, stopping it before it is replaced.
        _wcfRelays.AddOrUpdate(endpoint.RuntimeId, wcfRelay, (_, currentWcfRelay) =>
        {
            StopWcfRelay(currentWcfRelay);
            return wcfRelay;
        });

        // Start runs after the relay is stored, so GetRelayState can already see it while it
        // connects.
        return wcfRelay.Start();
    }

    public void StopRelayEndpoint(Guid runtimeId)
    {
        // TryRemove leaves wcfRelay null when the id is unknown, and StopWcfRelay ignores null, so
        // stopping an unknown id does nothing.
        _wcfRelays.TryRemove(runtimeId, out var wcfRelay);
        StopWcfRelay(wcfRelay);
    }

    public RelayStateType GetRelayState(Guid runtimeId)
    {
        // An unknown runtime id is reported as Disconnected rather than as an error.
        if (!_wcfRelays.TryGetValue(runtimeId, out var wcfRelay)) return RelayStateType.Disconnected;

        return wcfRelay.GetRelayState();
    }

    public List<string> GetConnectedHubs()
    {
        return _wcfRelays.Select(k => k.Value.Key).ToList();
    }

    public int GetPort()
    {
        return _port.Value;
    }

    /// <summary>
    /// Starts the new server before the old one stops, so a failed change leaves the current
    /// listener untouched. For example, moving from 59111 to 60000 starts a server on 60000, saves
    /// 60000 and gracefully shuts down the 59111 server. Asking for the current port returns
    /// success and changes nothing.
    /// </summary>
    public async Task<GenericResult> UpdatePort(int port)
    {
        GenericResult<Server> response = null;

        try
        {
            if (port == _port.Value)
            {
                return new GenericResult(true);
            }

            response = StartServer<HubService>(port);

            if (!response.Succeeded) return new GenericResult(response);

            // The port is saved to settings only once the new server listens on it.
            AppSettings.UpdatePort(port);

            _port.TryUpdate(_ => port);

            await StopHubRuntimeServer(false).ConfigureAwait(false);
            _hubRuntimeServer = response.Result;

            return new GenericResult(true);
        }
        catch (Exception e)
        {
            // If an exception comes after the new server started, that server is killed so its
            // port is released.
            if (response?.Result != null) await response.Result.KillAsync().ConfigureAwait(false);

            Logger.LogException(e);

            return new GenericResult(
                $"Unable to start listening on port {port}: {e.Message}");
        }
    }

    /// <summary>
    /// The flag is set before any server runs. StartServices runs on the thread pool and Start
    /// returns without waiting, so start failures show only in the log and through the stop
    /// delegate.
    /// </summary>
    public void Start()
    {
        _isStarted.TryUpdate(_ => true);
        AppDomain.CurrentDomain.SetPrincipalPolicy(System.Security.Principal.PrincipalPolicy.WindowsPrincipal);
        var port = AppSettings.Port;
        _port.TryUpdate(_ => port);
        Task.Run(StartServices);
    }

    /// <summary>
    /// Blocks the caller until StopServices finishes.
    /// </summary>
    public void Stop()
    {
        _isStarted.TryUpdate(_ => false);
        Task.Run(StopServices).GetAwaiter().GetResult();
    }

    /// <summary>
    /// The configuration server starts first, and if it fails the runtime server is not attempted.
    /// Exceptions are logged and not rethrown.
    /// </summary>
    private void StartServices()
    {
        try
        {
            OnServicesStarting();

            var result = StartHubConfigurationServer();
            if (!result.Succeeded)
            {
                Logger.Log(LogType.Error, 0,
                    $"Error starting HubConfigurationService, stopping Hub Windows Service, please fix following error and start the Windows Service again: {result.Error}");

                // A configuration server that is already running is left for StopServices to kill.
                _stopWindowsServiceDelegate();
                return;
            }

            var hubRuntimeResult = StartHubRuntimeServer(_port.Value);

            if (!hubRuntimeResult.Succeeded)
            {
                Logger.Log(LogType.Error, 0,
                    $"Error starting HubService, stopping Hub Windows Service, please fix following error and start the Windows Service again: {hubRuntimeResult.Error}");

                _stopWindowsServiceDelegate();
                return;
            }

            _hubRuntimeServer = hubRuntimeResult.Result;

            OnServicesStarted();
        }
        catch (Exception e)
        {
            Logger.LogException(e);
        }
    }

    /// <summary>
    /// Kills the runtime server, then the configuration server, then stops the relays. An exception
    /// in one step skips the later steps and the stopped message.
    /// </summary>
    private async Task StopServices()
    {
        try
        {
            OnServicesStopping();

            // A forced stop uses KillAsync, which cancels calls in progress. UpdatePort passes
            // false, so ShutdownAsync lets those calls finish.
            await StopHubRuntimeServer(true).ConfigureAwait(false);

            if (_hubConfigurationServer != null)
                await _hubConfigurationServer.KillAsync().ConfigureAwait(false);

            StopWcfRelays();

            OnServicesStopped();
        }
        catch (Exception e)
        {
            Logger.LogException(e);
        }
    }

    private GenericResult StartHubConfigurationServer()
    {
        var port = AppSettings.HubConfigurationServerPort;
        var serverResult = StartServer<HubConfigurationService>(port);
        _hubConfigurationServer = serverResult.Result;
        return serverResult;
    }

    private GenericResult<Server> StartHubRuntimeServer(int port)
    {
        return StartServer<HubService>(port);
    }

    private async Task StopHubRuntimeServer(bool forceStop)
    {
        // Does nothing when no runtime server is running.
        if (_hubRuntimeServer == null) return;

        try
        {
            if (forceStop)
                await _hubRuntimeServer.KillAsync().ConfigureAwait(continueOnCapturedContext: false);
            else
                await _hubRuntimeServer.ShutdownAsync().ConfigureAwait(continueOnCapturedContext: false);
        }
        catch (Exception e)
        {
            Logger.LogException(e);
        }

        // Cleared even when shutdown threw, so later calls do not try to stop the same server
        // again.
        _hubRuntimeServer = null;
    }

    /// <summary>
    /// Uses insecure credentials unless secure mode is on. In that mode, a failure to load the
    /// certificate returns before any server is built. Each call creates a fresh TService instance.
    /// </summary>
    private GenericResult<Server> StartServer<TService>(int port)
        where TService : class, new()
    {
        Server server = null;
        try
        {
            ServerCredentials credentials = ServerCredentials.Insecure;

            if (_isSecured)
            {
                var credentialsResult = GetServerCredentials();
                if (!credentialsResult.Succeeded)
                    return new GenericResult<Server>(credentialsResult);

                credentials = credentialsResult.Result;
            }

            server = new Server
            {
                Ports = { new ServerPort("0.0.0.0", port, credentials) }
            };

            // Registers the service with protobuf-net code-first, so the gRPC contract comes from
            // the service class. Its exceptions pass through the interceptor.
            server.Services.AddCodeFirst(new TService(),
                interceptors: new[]
                {
                    new ServerExceptionInterceptor(new RuntimeLogger())
                }
            );

            server.Start();

            Logger.Log(LogType.Information, 0,
                $"Service {typeof(TService).Name} is started. Listening on port: {port}");

            return new GenericResult<Server>(server);
        }
        catch (Exception e)
        {
            // A server that was built but did not start is killed, which releases its native
            // handle and its reference on the gRPC environment.
            server?.KillAsync().Wait();
            var errorMessage = $"Error starting {typeof(TService).Name}: {e.Message}";
            Logger.LogException(e, 0, errorMessage);
            return new GenericResult<Server>(false, errorMessage);
        }
    }

    /// <summary>
    /// Builds a single key and certificate pair from the PEM data and passes on any certificate
    /// loading failure unchanged.
    /// </summary>
    private GenericResult<SslServerCredentials> GetServerCredentials()
    {
        var certificateResult = Certificate.GetPemCertificate();
        if (!certificateResult.Succeeded)
            return new GenericResult<SslServerCredentials>(certificateResult);

        return new GenericResult<SslServerCredentials>(new SslServerCredentials(new[]
        {
            new KeyCertificatePair(certificateResult.Result.PemCertificate,
                certificateResult.Result.PemKey)
        }));
    }

    private void StopWcfRelays()
    {
        // The relays are copied and the dictionary is cleared before any relay is stopped.
        var wcfRelaysCopy = _wcfRelays.Values.ToList();
        _wcfRelays.Clear();

        foreach (var wcfRelay in wcfRelaysCopy) StopWcfRelay(wcfRelay);
    }

    /// <summary>
    /// Each relay is stopped before it is disposed.
    /// </summary>
    private static void StopWcfRelay(WcfRelay wcfRelay)
    {
        if (wcfRelay == null) return;

        wcfRelay.Stop();
        wcfRelay.Dispose();
    }
}
