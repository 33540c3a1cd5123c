/*
 * Extends the shared pump settings with ushort counter numbers and int counts for events and
 * alerts.
 */
namespace Valrolin.mylife.Client.Entities
{
    public class cQuarovoPumpSettings11 : cYpsopumpSettings
    {
        public ushort LastEventCounterNumber { get; set; }
        public ushort LastAlertCounterNumber { get; set; }
        public int LastEventCount { get; set; }
        public int LastAlertCount { get; set; }
    }
}
