/*
 * Holds one target blood-glucose entry of a bolus-calculator setting as a data contract. It has a
 * nullable own Id, the owning settings Id, two decimal values, and a start and end kept as long
 * values rather than time types.
 */
using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.Entities
{
    public class cBoluscalcSettingsTargetBGDTO : cDataTransferObjectBase
    {
        [DataMember]
        public int? Id { get; set; }
        [DataMember] public int BolusCalcSettingsId { get; set; }
        [DataMember] public decimal TargetBGValueInMgPerDl { get; set; }
        [DataMember] public decimal TargetBGCorrectionThresholdInMgPerDl { get; set; }
        [DataMember] public long TargetBGStartTimeAsTicks { get; set; }
        [DataMember] public long TargetBGEndTimeAsTicks { get; set; }
    }
}
