/*
 * Contract for building gRPC channels from host, port and PEM data, keeping channels per runtime
 * id and resolving typed service clients for a runtime id.
 */
using System;
using System.Threading.Tasks;
using Grpc.Core;
using TELTATRA.BusinessCore.MessageData;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Contracts;

namespace TELTATRA.Notifier.Mobile.Runtime.Hub.Interfaces;

public interface IChannelProvider
{
    IRelayServiceEndpointManager RelayEndpointManager { get; set; }

    GenericResult<Channel> CreateChannel(string host, int port, string pem);

    Task<GenericResult<TService>> GetServiceClient<TService>(Guid runtimeId)
        where TService : class;

    Task AddOrUpdateChannel(Guid runtimeId, ChannelInfo channel);
    Task RemoveChannel(Guid runtimeId);
}
