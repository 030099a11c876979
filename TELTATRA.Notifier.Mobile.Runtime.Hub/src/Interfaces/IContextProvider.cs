/*
 * Shares a thread-safe map from runtime id to the caller's WCF operation context, plus a settable
 * relay endpoint manager.
 */
using System;
using System.Collections.Concurrent;
using System.ServiceModel;

using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Contracts;

namespace TELTATRA.Notifier.Mobile.Runtime.Hub.Interfaces
{
	public interface IContextProvider
	{
		ConcurrentDictionary<Guid, OperationContext> ContextMap { get; }
		IRelayServiceEndpointManager RelayEndpointManager { get; set; }
	}
}
