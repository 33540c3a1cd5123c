/*
 * Defines an abstract pump settings record with three concrete levels. Level 11 adds ushort
 * counters. Level 15 adds uint sequence numbers and counts for events, alerts and system entries,
 * and 151 extends 15 with two decimal caps. Equality exists only on the abstract base and covers
 * only its four shared members.
 */
using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.Entities
{
    public abstract class cYpsopumpSettingsDTO : cDataTransferObjectBase
    {
        [DataMember(Name = nameof(BolusIncStep))]
        public decimal BolusIncStep { get; set; }

        [DataMember(Name = nameof(RemainingLifetime))]
        public int RemainingLifetime { get; set; }

        [DataMember(Name = nameof(PumpIsOn))]
        public bool PumpIsOn { get; set; }

        /// <summary>
        /// Compared through cEventDTO.ObjectsAreEqual, which cEventDTO takes from its base types.
        /// </summary>
        [DataMember(Name = nameof(LastEventBasalRate))]
        public cEventDTO LastEventBasalRate { get; set; }

        /// <summary>
        /// The same instance or two nulls match, and one null does not. Subclass members such as
        /// counters, sequence numbers and the two caps are not compared, so two 151 settings that
        /// differ only in BasalRateCAP count as equal.
        /// </summary>
        public static bool ObjectsAreEqual(cYpsopumpSettingsDTO poSettings1, cYpsopumpSettingsDTO poSettings2)
        {
            if (poSettings1 == poSettings2) return true;
            if (poSettings1 == null || poSettings2 == null) return false;
            return poSettings1.BolusIncStep == poSettings2.BolusIncStep &&
                   poSettings1.RemainingLifetime == poSettings2.RemainingLifetime &&
                   poSettings1.PumpIsOn == poSettings2.PumpIsOn &&
                   cEventDTO.ObjectsAreEqual(poSettings1.LastEventBasalRate, poSettings2.LastEventBasalRate);
        }
    }

    /// <summary>
    /// The counter numbers are ushort, so each ranges from 0 to 65535.
    /// </summary>
    public class cYpsopumpSettingsDTO11 : cYpsopumpSettingsDTO
    {
        [DataMember(Name = nameof(LastEventCounterNumber))]
        public ushort LastEventCounterNumber { get; set; }

        [DataMember(Name = nameof(LastAlertCounterNumber))]
        public ushort LastAlertCounterNumber { get; set; }

        [DataMember(Name = nameof(LastEventCount))]
        public int LastEventCount { get; set; }

        [DataMember(Name = nameof(LastAlertCount))]
        public int LastAlertCount { get; set; }
    }

    public class cYpsopumpSettingsDTO15 : cYpsopumpSettingsDTO
    {
        [DataMember(Name = nameof(LastEventSequenceNumber))]
        public uint LastEventSequenceNumber { get; set; }

        [DataMember(Name = nameof(LastAlertSequenceNumber))]
        public uint LastAlertSequenceNumber { get; set; }

        [DataMember(Name = nameof(LastSystemSequenceNumber))]
        public uint LastSystemSequenceNumber { get; set; }

        [DataMember(Name = nameof(LastEventCount))]
        public int LastEventCount { get; set; }

        [DataMember(Name = nameof(LastAlertCount))]
        public int LastAlertCount { get; set; }

        [DataMember(Name = nameof(LastSystemCount))]
        public int LastSystemCount { get; set; }
    }

    /// <summary>
    /// Adds two decimal caps but no comparer of its own, so calls through this type reach the base
    /// comparer.
    /// </summary>
    public class cYpsopumpSettingsDTO151 : cYpsopumpSettingsDTO15
    {
        [DataMember(Name = nameof(BolusAmoutCAP))]
        public decimal BolusAmoutCAP { get; set; }

        [DataMember(Name = nameof(BasalRateCAP))]
        public decimal BasalRateCAP { get; set; }
    }
}
