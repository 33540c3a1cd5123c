/*
 * Two plain holders of last-seen record positions. cYpsopumpSettingsDTO15 keeps three uint
 * sequence numbers, for events, alerts and system records. cYpsopumpSettingsDTO11 keeps two ushort
 * counters, for events and alerts. Each value can be written through its property or its Set
 * method; both write the same field and nothing is checked.
 */
namespace MacUploader
{
    /// <summary>
    /// Each sequence number ranges from 0 to 4294967295 and starts at 0 for a new object.
    /// </summary>
    public class cYpsopumpSettingsDTO15
    {
        private uint liLastEventSequenceNumber;
        private uint liLastAlertSequenceNumber;
        private uint liLastSystemSequenceNumber;

        public uint LastEventSequenceNumber
        {
            get { return this.liLastEventSequenceNumber; }
            set { this.liLastEventSequenceNumber = value; }
        }

        public uint LastAlertSequenceNumber
        {
            get { return this.liLastAlertSequenceNumber; }
            set { this.liLastAlertSequenceNumber = value; }
        }

        public uint LastSystemSequenceNumber
        {
            get { return this.liLastSystemSequenceNumber; }
            set { this.liLastSystemSequenceNumber = value; }
        }

        public void SetLastEventSequenceNumber(uint piNewValue)
        {
            liLastEventSequenceNumber = piNewValue;
        }

        public void SetLastAlertSequenceNumber(uint piNewValue)
        {
            this.liLastAlertSequenceNumber = piNewValue;
        }

        public void SetLastSystemSequenceNumber(uint piNewValue)
        {
            this.liLastSystemSequenceNumber = piNewValue;
        }

    }

    /// <summary>
    /// Each counter ranges from 0 to 65535; a larger int must be cast explicitly and is truncated
    /// in an unchecked context, e.g. (ushort)70000 gives 4464.
    /// </summary>
    public class cYpsopumpSettingsDTO11
    {
        private ushort liLastEventCounterNumber;
        private ushort liLastAlertCounterNumber;

        public ushort LastEventCounterNumber
        {
            get { return this.liLastEventCounterNumber; }
            set { this.liLastEventCounterNumber = value; }
        }

        public ushort LastAlertCounterNumber
        {
            get { return this.liLastAlertCounterNumber; }
            set { this.liLastAlertCounterNumber = value; }
        }

        public void SetLastAlertCounterNumber(ushort piNewValue)
        {
            this.liLastAlertCounterNumber = piNewValue;
        }

        public void SetLastEventCounterNumber(ushort piNewValue)
        {
            this.liLastEventCounterNumber = piNewValue;
        }

    }
}
