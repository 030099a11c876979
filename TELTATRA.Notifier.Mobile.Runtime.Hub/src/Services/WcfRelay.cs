/*
 * Hosts the router service for one runtime on an Azure Service Bus NetTcp relay, authenticated
 * with a shared access signature built from the configured key name and the current shared key.
 * Start clears any previous host and calls StartWcfRelayConnection, which builds a fresh host
 * through SetUpWcfRelay and opens it. On failure, RestartWcfRelayConnection tears the host down
 * and arms a two-minute timer whose handler tries again. A faulted host is disposed and reopened
 * at once. An authorization failure reported by the status behavior clears the shared key and
 * raises NeedsToRefreshToken, after which attempts return TokenExpired until a new key is set.
 */
using System;
using System.Timers;
using Microsoft.ServiceBus;
using Microsoft.ServiceBus.Messaging;
using TELTATRA.Mobile.ModuleContract;
using TELTATRA.BusinessCore.Helpers;
using TELTATRA.BusinessCore.Interfaces;
using TELTATRA.BusinessCore.MessageData;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations;
using Timer = System.Timers.Timer;

namespace TELTATRA.Notifier.Mobile.Runtime.Hub.Services
{
    public class WcfRelay : IDisposable
    {
        /// <summary>
        /// Used in Start as the timer interval (120000 ms) and quoted in the retry log message as 2
        /// minutes.
        /// </summary>
        private  readonly TimeSpan _retryConnectionTimeSpan = TimeSpan.FromMinutes(2);
        private readonly Timer _retryRelayConnectionTimer = new Timer();
        /// <summary>
        /// Count of consecutive failed attempts. It only selects the log level in LogMessage and is
        /// reset to 0 by Start and by every successful open.
        /// </summary>
        private readonly Concurrent<int> _attempts = new Concurrent<int>(default);
        private readonly Concurrent<string> _sharedKey = new Concurrent<string>(default);
        /// <summary>
        /// True only from a successful open until Stop, a fault or a failed reopen; the fault
        /// handler and the offline logging ignore events while it is false.
        /// </summary>
        private readonly Concurrent<bool> _wasWcfRelayOpened = new Concurrent<bool>(default);
        /// <summary>
        /// The current host and its status behavior. Both are null when no connection is set up,
        /// and GetRelayState reads the host.
        /// </summary>
        private readonly Concurrent<System.ServiceModel.ServiceHost> _serviceHost = new Concurrent<System.ServiceModel.ServiceHost>(default);
        private readonly Concurrent<ConnectionStatusBehavior> _statusBehavior = new Concurrent<ConnectionStatusBehavior>(default);

        private readonly RelayServiceEndpoint _configuration;
        /// <summary>
        /// Attempt count at which log messages peak at error level and the notice about quieter
        /// logging is written.
        /// </summary>
        private const int AttemptsToLog = 2;

        /// <summary>
        /// Prefix for every log line: the configured name followed by the runtime id in
        /// parentheses.
        /// </summary>
        public string Key => $"{_configuration.Name} ({_configuration.RuntimeId})";
        public IConcurrent<bool> NeedsToRefreshToken { get; } = new Concurrent<bool>(default);

        /// <summary>
        /// Values of 5 or more are silently ignored, so ConnectionAttempts++ at 4 leaves the count
        /// at 4; the counter is capped there.
        /// </summary>
        public int ConnectionAttempts
        {
            get => _attempts.Value;
            set
            {
                if (value < 5)
                {
                    _attempts.TryUpdate(_ => value);
                }
            }
        }

        public bool WasWcfRelayOpened
        {
            get => _wasWcfRelayOpened.Value;
            private set => _wasWcfRelayOpened.TryUpdate(_ => value);
        }

        public string WcfRelaySharedKey
        {
            get => _sharedKey.Value;
            set => _sharedKey.TryUpdate(_ => value);
        }

        public WcfRelay(RelayServiceEndpoint configuration)
        {
            _configuration = configuration;
            // The initial key comes from the configuration; an empty one makes every start attempt
            // return TokenExpired.
            WcfRelaySharedKey = _configuration.SharedKey;
        }

        /// <summary>
        /// A pending token refresh takes precedence over the host state. A missing host, or any
        /// host state other than Opened, counts as Failed.
        /// </summary>
        public RelayStateType GetRelayState()
        {
            if (NeedsToRefreshToken.Value)
            {
                return RelayStateType.TokenExpired;
            }

            return _serviceHost.Value?.State == System.ServiceModel.CommunicationState.Opened ? RelayStateType.Connected : RelayStateType.Failed;
        }

        public GenericResult<RelayStateType> Start()
        {
            // Stop runs first, so any host from an earlier start is torn down and the timer is
            // halted before the new attempt.
            Stop();
            ConnectionAttempts = 0;
            // Removing the handler before adding it keeps exactly one subscription however often
            // Start is called, so each tick triggers a single attempt.
            _retryRelayConnectionTimer.Elapsed -= HandleRetryTimerOnElapsed;
            _retryRelayConnectionTimer.Elapsed += HandleRetryTimerOnElapsed;
            _retryRelayConnectionTimer.Interval = _retryConnectionTimeSpan.TotalMilliseconds;

            return StartWcfRelayConnection();
        }

        public void Stop()
        {
            WasWcfRelayOpened = false;
            _retryRelayConnectionTimer.Stop();
            DisposeRelayConnection();
        }

        private void HandleRetryTimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // The timer is stopped before the attempt so at most one attempt runs per arming. A
            // further retry happens only if that attempt fails and RestartWcfRelayConnection arms
            // the timer again.
            _retryRelayConnectionTimer.Stop();
            StartWcfRelayConnection();
        }

        private void HandleConnectionStatusOffline(object sender, EventArgs args)
        {
            var lastError = (sender as ConnectionStatusBehavior)?.LastError;
            // The key is cleared and the refresh flag is set even if the relay never opened. The
            // next attempt then returns TokenExpired and arms no further retry, instead of
            // retrying with a rejected key.
            if (lastError is AuthorizationFailedException)
            {
                LogMessage(ConnectionAttempts, "An AuthorizationFailedException was received opening a WCF Relay connection, clearing Wcf Relay information", LogType.TELTATRA_LOG_ERROR);
                WcfRelaySharedKey = string.Empty;

                NeedsToRefreshToken.TryUpdate(_ => true);
            }

            // Offline reports are logged only for a relay that had opened successfully.
            if (!WasWcfRelayOpened)
            {
                return;
            }

            LogMessage(ConnectionAttempts, $"WCF Relay status is Offline.\n\nLast error encountered:\n{lastError}");
        }

        private void HandleConnectionStatusOnline(object sender, EventArgs args)
        {
            Logger.Log(LogType.TELTATRA_LOG_INFO, $"{Key} WCF Relay status is Online.");
        }

        private void HandleConnectionStatusConnecting(object sender, EventArgs args)
        {
            Logger.Log(LogType.TELTATRA_LOG_WARNING, $"{Key} WCF Relay status is Reconnecting.\n\nLast error encountered:\n{(sender as ConnectionStatusBehavior)?.LastError}");
        }

        private void HandleServiceHostFaulted(object sender, EventArgs e)
        {
            if (!WasWcfRelayOpened)
            {
                return;
            }

            // Cleared before the reopen, so a new host that faults while opening leaves recovery
            // to the retry timer instead of re-entering this handler.
            WasWcfRelayOpened = false;
            DisposeRelayConnection();
            LogMessage(ConnectionAttempts, "Mobile WCF Relay service encountered an error. Restarting the relay service.", logType: LogType.TELTATRA_LOG_INFO);
            StartWcfRelayConnection();
        }

        /// <summary>
        /// The log level depends on the attempt count. Counts 0 and 1 use the given type or
        /// warning, count 2 uses the given type or error, and any other count is forced to verbose
        /// regardless of logType.
        /// </summary>
        private void LogMessage(int attempts, string message, LogType? logType = null)
        {
            switch (attempts)
            {
                case 0:
                    Logger.Log(logType ?? LogType.TELTATRA_LOG_WARNING, 1, $"{Key} {message}");
                    break;
                case 1:
                    Logger.Log(logType ?? LogType.TELTATRA_LOG_WARNING, 1, $"{Key} {message}");
                    break;
                case AttemptsToLog:
                    Logger.Log(logType ?? LogType.TELTATRA_LOG_ERROR, 1, $"{Key} {message}");
                    break;
                default:
                    Logger.Log(LogType.TELTATRA_LOG_VERBOSE, 1, $"{Key} {message}");
                    break;
            }
        }

        /// <summary>
        /// Builds a new host and status behavior but does not open them. The endpoint URI uses the
        /// sb scheme, the configured namespace and the runtime id as its path, and the timeouts
        /// come from the configuration.
        /// </summary>
        private void SetUpWcfRelay()
        {
            var serviceBinding = new NetTcpRelayBinding
            {
                SendTimeout = _configuration.SendTimeout,
                ReceiveTimeout = _configuration.ReceiveTimeout,
            };

            var serviceHost = new System.ServiceModel.ServiceHost(typeof(CloudToRuntimeRouterService));
            serviceHost.AddServiceEndpoint(
                typeof (IMobileModule),
                serviceBinding,
                ServiceBusEnvironment.CreateServiceUri("sb",
                _configuration.Namespace,
                _configuration.RuntimeId.ToString()))
                .Behaviors.Add(new TransportClientEndpointBehavior
                {
                    TokenProvider = TokenProvider.CreateSharedAccessSignatureTokenProvider(
                        _configuration.AccessPolicyKeyName, WcfRelaySharedKey),
                });

            var statusBehavior = new ConnectionStatusBehavior();
            statusBehavior.Online += HandleConnectionStatusOnline;
            statusBehavior.Offline += HandleConnectionStatusOffline;
            statusBehavior.Connecting += HandleConnectionStatusConnecting;

            // The same behavior instance is attached to every endpoint, so all status events reach
            // the three handlers wired above.
            foreach (var endPoint in serviceHost.Description.Endpoints)
            {
                endPoint.Behaviors.Add(statusBehavior);
            }

            serviceHost.Faulted += HandleServiceHostFaulted;

            // If a host or behavior is still held, DisposeRelayConnection tears the old connection
            // down before the new object is stored.
            _serviceHost.TryUpdate(current =>
            {
                if (current != null)
                {
                    DisposeRelayConnection();
                }

                return serviceHost;
            });

            _statusBehavior.TryUpdate(current =>
            {
                if (current != null)
                {
                    DisposeRelayConnection();
                }

                return statusBehavior;
            });
        }

        private GenericResult<RelayStateType> OpenWcfRelay()
        {
            try
            {
                SetUpWcfRelay();
                // SetUpWcfRelay has just stored the new host, so Value here is that host. Open is
                // synchronous and throws on failure, which the catches below translate.
                _serviceHost.Value.Open();
                Logger.Log(LogType.TELTATRA_LOG_INFO, $"Hub Relay for {Key} has started");
                return new GenericResult<RelayStateType>(RelayStateType.Connected);
            }
            catch (AuthorizationFailedException e)
            {
                var errorMessage = $"Error starting relay service for runtime {Key}, Shared Key has to be refreshed.";
                Logger.LogException(e, message: errorMessage);
                return new GenericResult<RelayStateType>(false, errorMessage) { Result = RelayStateType.TokenExpired};
            }
            catch (Exception exception)
            {
                var errorMessage = $"Error starting relay service for runtime {Key}. {exception.Message}";
                Logger.LogException(exception, message: errorMessage);
                return new GenericResult<RelayStateType>(false, errorMessage) { Result = RelayStateType.Failed};
            }
        }

        private GenericResult<RelayStateType> StartWcfRelayConnection()
        {
            // With no key, nothing is opened and the retry timer is not armed, so the relay stays
            // down until a new key is set and a start is requested again.
            if (string.IsNullOrEmpty(WcfRelaySharedKey))
            {
                var errorMessage = $"Error starting relay service for runtime {Key}, Shared Key has to be refreshed.";
                Logger.Log(LogType.TELTATRA_LOG_INFO, message: errorMessage);
                return new GenericResult<RelayStateType>(false, errorMessage){ Result = RelayStateType.TokenExpired};
            }

            LogMessage(ConnectionAttempts, $"Attempting to start TELTATRA Relay service.", LogType.TELTATRA_LOG_INFO);

            var response = OpenWcfRelay();
            // The flag reflects only this attempt's outcome, so the fault handler and the offline
            // logging react only to a host that actually opened.
            WasWcfRelayOpened = response.Succeeded;

            if (!WasWcfRelayOpened)
            {
                // On failure the half-built host is torn down and the retry timer is armed. On
                // success the count is reset, so a later outage starts logging at warning level
                // again.
                RestartWcfRelayConnection();
            }
            else
            {
                ConnectionAttempts = 0;
            }

            return response;
        }

        private void RestartWcfRelayConnection()
        {
            DisposeRelayConnection();
            // If a retry is already pending, no second one is armed and the count is not
            // increased.
            if (_retryRelayConnectionTimer.Enabled)
            {
                return;
            }

            _retryRelayConnectionTimer.Start();
            LogMessage(ConnectionAttempts, $"Another attempt to host TELTATRA Relay will be made in {_retryConnectionTimeSpan.TotalMinutes} minutes.");
            // For example, failures at counts 0 and 1 log the retry message as a warning. At count
            // 2 it is logged as an error and this notice follows, and from count 3 on, LogMessage
            // drops to verbose.
            if (ConnectionAttempts == AttemptsToLog)
            {
                LogMessage(
                    ConnectionAttempts,
                    "TELTATRA Mobile Runtime will keep on trying to host TELTATRA Relay, However It will not be logging associated information.",
                    LogType.TELTATRA_LOG_INFO);
            }

            // This goes through the capped setter, so the count climbs 0, 1, 2, 3, 4 and then
            // stays at 4.
            ConnectionAttempts++;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // With disposing false, nothing is released.
            if (!disposing)
            {
                return;
            }

            // The handler is detached and the timer stopped before disposal, so later ticks do not
            // start a new connection on a disposed relay.
            _retryRelayConnectionTimer.Elapsed -= HandleRetryTimerOnElapsed;
            _retryRelayConnectionTimer.Stop();
            _retryRelayConnectionTimer.Dispose();

            DisposeRelayConnection();
        }

        private void DisposeRelayConnection()
        {
            LogMessage(ConnectionAttempts, "Disposing WCF Relay connection.", LogType.TELTATRA_LOG_VERBOSE);
            // The status handlers are detached before the host is closed, so closing raises no
            // status callbacks into this object. Faulted is detached below for the same reason.
            _statusBehavior.TryUpdate(current =>
            {
                if (current == null)
                {
                    return null;
                }

                current.Online -= HandleConnectionStatusOnline;
                current.Offline -= HandleConnectionStatusOffline;
                current.Connecting -= HandleConnectionStatusConnecting;

                return null;
            });

            _serviceHost.TryUpdate(current =>
            {
                if (current == null)
                {
                    return null;
                }

                current.Faulted -= HandleServiceHostFaulted;

                // Close is skipped for a faulted host because WCF will not close a faulted
                // communication object. Abort then runs in every case to release what is left, and
                // Safe keeps either failure from escaping.
                if (current.State != System.ServiceModel.CommunicationState.Faulted)
                {
                    Safe(() => current.Close());
                }

                Safe(() => current.Abort());

                return null;
            });
        }

        /// <summary>
        /// Runs the action and logs any exception with Key as its source; a null action counts as
        /// success. The result reports success or wraps the exception, but the callers in this
        /// class ignore it.
        /// </summary>
        public GenericResult Safe(Action action)
        {
            try
            {
                action?.Invoke();
                return new GenericResult(true);
            }
            catch (Exception exception)
            {
                Logger.LogException(exception, WIN911SystemEvent.GenericException, sourceMethod: Key);
                return new GenericResult(exception);
            }
        }
    }
}
