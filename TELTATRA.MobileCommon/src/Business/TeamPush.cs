/*
 * Plain pair of a SignalR id and an alarm lifetime id, both strings.
 */
namespace TELTATRA.MobileCommon.Business
{
    public class TeamPush
    {
        public string SignalRId { get; set; }
        public string AlarmLifetimeId { get; set; }

    }
}
