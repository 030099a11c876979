/*
 * Holds the hub's per-runtime state in concurrent dictionaries keyed by runtime id: gateway names,
 * and open gRPC channels with their address and PEM. CreateChannel only builds a channel, and
 * AddOrUpdateChannel stores it and shuts down any channel it replaces. GetServiceClient wraps a
 * stored channel in an interceptor marked as module type Mobile and creates a code-first gRPC
 * client over it. RemoveChannel drops a channel and shuts it down. Request forwards an HTTP call
 * through one shared HttpClient and returns the status and body as text.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Threading.Tasks;
using Grpc.Core;
using Grpc.Core.Interceptors;
using ProtoBuf.Grpc.Client;
using TELTATRA.BusinessCore.Helpers;
using TELTATRA.BusinessCore.MessageData;
using TELTATRA.ContractsCore.Interceptors;
using TELTATRA.Notifier.Mobile.Runtime.Hub.Interfaces;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Contracts;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations;

namespace TELTATRA.Notifier.Mobile.Runtime.Hub;

/// <summary>
/// A runtime's address and the gRPC channel the hub holds to it.
/// </summary>
public class ChannelInfo
{
    public ChannelInfo(string host, int port, string pem, Channel channel)
    {
        Host = host;
        Port = port;
        Pem = pem;
        Channel = channel;
    }

    public string Host { get; }
    public int Port { get; }
    public string Pem { get; }
    public Channel Channel { get; }
}

/// <summary>
/// The hub's state per runtime: its gateway name and the gRPC channel back to it.
/// </summary>
public class SiteManager : IChannelProvider, IHttpCall
{
    /// <summary>
    /// One static HttpClient serves every request, so its connections are reused across calls
    /// instead of being opened anew each time.
    /// </summary>
    private static readonly HttpClient HttpClient = new();
    /// <summary>
    /// ConcurrentDictionary lets concurrent calls add, replace and remove channels without explicit
    /// locks.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, ChannelInfo> _channels = new();
    private readonly ConcurrentDictionary<Guid, string> _gateways = new();

    public static SiteManager Singleton { get; } = new();

    public IRelayServiceEndpointManager RelayEndpointManager { get; set; }

    public void InitializeHub(Guid runtimeId, string gateway)
    {
        // The indexer adds or overwrites, so a second call for the same runtime replaces its
        // gateway name.
        _gateways[runtimeId] = gateway;
    }

    public GenericResult<Channel> CreateChannel(string host, int port, string pem)
    {
        try
        {
            // A null or empty PEM gives an unencrypted channel. Any other value is passed to
            // SslCredentials as root certificates.
            var credentials = string.IsNullOrEmpty(pem) ? ChannelCredentials.Insecure : new SslCredentials(pem);
            // The new channel is returned but not stored in _channels.
            return new GenericResult<Channel>(new Channel(host, port, credentials));
        }
        catch (Exception exception)
        {
            // A construction failure becomes a failed result that names the endpoint, rather than
            // an exception.
            return new GenericResult<Channel>(false, $"Unable to create a channel to {host}:{port}: {exception.Message}");
        }
    }

    public Task<GenericResult<TService>> GetServiceClient<TService>(Guid runtimeId) where TService : class
    {
        // Without a stored channel the method returns a failed result at once and throws nothing.
        if (!_channels.TryGetValue(runtimeId, out var channelInfo))
            return Task.FromResult(new GenericResult<TService>(false, $"No channel to runtime {runtimeId} is open."));

        // A new client is built on every call, but all of them share the stored channel and its
        // connection.
        var client = channelInfo.Channel
            .Intercept(new TargetModuleInterceptor(new ModuleInformation { Type = "Mobile" }, new RuntimeLogger()))
            .CreateGrpcService<TService>();
        return Task.FromResult(new GenericResult<TService>(client));
    }

    public async Task AddOrUpdateChannel(Guid runtimeId, ChannelInfo channel)
    {
        ChannelInfo replaced = null;
        // The update delegate records the entry being replaced. Under contention it can run more
        // than once, and the value from its final, successful run is the one kept.
        _channels.AddOrUpdate(runtimeId, channel, (_, current) =>
        {
            replaced = current;
            return channel;
        });

        // The old channel is shut down only after the new one is stored. Registering the same
        // Channel object again leaves it open, while a runtime re-registered with a new channel
        // has its previous connection closed.
        if (replaced != null && replaced.Channel != channel.Channel)
            await replaced.Channel.ShutdownAsync().ConfigureAwait(false);
    }

    public async Task RemoveChannel(Guid runtimeId)
    {
        // Only a channel that was actually removed is shut down, so an unknown runtime id does
        // nothing.
        if (_channels.TryRemove(runtimeId, out var channel))
            await channel.Channel.ShutdownAsync().ConfigureAwait(false);
    }

    public async Task<HttpResponse> Request(HttpRequest request)
    {
        // Any verb other than Post, Put or Delete is sent as GET.
        var method = request.Verb switch
        {
            HttpVerbType.Post => HttpMethod.Post,
            HttpVerbType.Put => HttpMethod.Put,
            HttpVerbType.Delete => HttpMethod.Delete,
            _ => HttpMethod.Get
        };

        using var message = new HttpRequestMessage(method, request.Url);
        // A null body sends no content. Any other body goes out as StringContent with its default
        // UTF-8 text/plain type.
        if (request.Body != null) message.Content = new StringContent(request.Body);

        // Non-success status codes do not throw; they come back in StatusCode with the body read
        // as text. Transport errors propagate to the caller.
        using var response = await HttpClient.SendAsync(message).ConfigureAwait(false);
        return new HttpResponse
        {
            StatusCode = (int)response.StatusCode,
            Body = await response.Content.ReadAsStringAsync().ConfigureAwait(false)
        };
    }
}
