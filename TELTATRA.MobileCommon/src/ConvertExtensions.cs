using System;
using System.Collections;
using Newtonsoft.Json;
using TELTATRA.MobileCommon.Contracts;

namespace TELTATRA.MobileCommon
{
    public static class ConvertExtensions
    {
        /// <summary>
        /// Copies an object into another contract type whose members have the same names.
        /// </summary>
        public static T Convert<T>(this object value)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));
        }

        /// <summary>
        /// Stamps the runtime that answered on the value, or on each item of a list.
        /// </summary>
        public static void SetRuntimeInfo(this object value, Guid runtimeId, string gatewayName)
        {
            if (value is IEnumerable items)
            {
                foreach (var item in items) item.SetRuntimeInfo(runtimeId, gatewayName);
                return;
            }

            if (value is IRuntimeInfo runtimeInfo)
            {
                runtimeInfo.RuntimeId = runtimeId;
                runtimeInfo.GatewayName = gatewayName;
            }
        }
    }
}
