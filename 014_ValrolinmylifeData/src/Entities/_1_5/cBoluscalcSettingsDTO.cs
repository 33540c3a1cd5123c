/*
 * Carries a patient's bolus calculator settings: scalar limits plus three lists of ICRatio,
 * TargetBG and CorrectionFactor entries. Bare [DataMember] attributes serialize each property
 * under its own name, so renaming a property changes its serialized key. Id and
 * DurationOfInsulinActivityInMinutes may be null. The class defines no comparison of its own.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.Entities._1_5
{
    public class cBoluscalcSettingsDTO : cDataTransferObjectBase
    {
        #region Properties

        [DataMember]
        public int? Id { get; set; }

        [DataMember]
        public Guid PatientId { get; set; }

        [DataMember]
        public bool UseSuggestedBolus { get; set; }

        [DataMember]
        public decimal MinimumBGForCalculationInMgPerDL { get; set; }

        [DataMember]
        public decimal MaxBolusInU { get; set; }

        [DataMember]
        public int? DurationOfInsulinActivityInMinutes { get; set; }

        [DataMember]
        public List<cBoluscalcSettingsICRatioDTO> ICRatio { get; set; }

        [DataMember]
        public List<cBoluscalcSettingsTargetBGDTO> TargetBG { get; set; }

        [DataMember]
        public List<cBoluscalcSettingsCorrectionFactorDTO> CorrectionFactor { get; set; }

        #endregion
    }
}
