/*
 * Extends the shared pump settings with uint sequence numbers and int counts for event, alert and
 * system records.
 */
namespace Valrolin.mylife.Client.Entities
{
    public class cQuarovoPumpSettings15 : cYpsopumpSettings
    {
        public uint LastEventSequenceNumber { get; set; }
        public uint LastAlertSequenceNumber { get; set; }
        public uint LastSystemSequenceNumber { get; set; }
        public int LastEventCount { get; set; }
        public int LastAlertCount { get; set; }
        public int LastSystemCount { get; set; }
    }
}
