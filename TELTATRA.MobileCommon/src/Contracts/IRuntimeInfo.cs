/*
 * Contract for types that expose a runtime id and a gateway name.
 */
using System;

namespace TELTATRA.MobileCommon.Contracts
{
    public interface IRuntimeInfo
    {
        Guid RuntimeId { get; set; }
        string GatewayName { get; set; }
    }
}
