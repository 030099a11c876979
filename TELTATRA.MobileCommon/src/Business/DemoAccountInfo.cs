/*
 * Plain holder for a demo account's email, holder id, allowed time, token and Azure registration
 * id.
 */
using System;

namespace TELTATRA.MobileCommon.Business
{
    public class DemoAccountInfo
    {
        public string Email { get; set; }
        public Guid HolderId { get; set; }
        public TimeSpan TimeAllowedToUse { get; set; }
        public string Token { get; set; }
        public string AzureRegistrationId { get; set; }
    }
}
