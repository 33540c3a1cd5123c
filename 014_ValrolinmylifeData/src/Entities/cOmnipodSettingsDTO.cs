/*
 * Models pump settings as a data contract: three lists of time-of-day entries plus a row of
 * nullable scalar settings, with each entry type bringing its own comparers. The settings comparer
 * walks every member. Each list goes to its entry type's sequence comparer and each nullable to
 * the base helper. Two settings therefore match only when all lists hold equal entries in the same
 * order and all scalars agree, with null matching only null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.Entities
{
    /// <summary>
    /// One time-of-day entry, given as hour and minute, with a decimal ratio; hour and minute are
    /// not range-checked here.
    /// </summary>
    public class cRatioDependingOnTimeDTO : cDataTransferObjectBase
    {
        [DataMember(Name = nameof(Hour))]
        public int Hour { get; set; }

        [DataMember(Name = nameof(Minute))]
        public int Minute { get; set; }

        [DataMember(Name = nameof(Ratio))]
        public decimal Ratio { get; set; }

        /// <summary>
        /// Compares the three fields directly with no reference or null check, so it expects two
        /// non-null entries. Decimals compare by value, so 2.0 equals 2.00.
        /// </summary>
        public static bool ObjectsAreEqual(cRatioDependingOnTimeDTO poCFactor1, cRatioDependingOnTimeDTO poCFactor2)
        {
            return
                poCFactor1.Hour == poCFactor2.Hour &&
                poCFactor1.Minute == poCFactor2.Minute &&
                poCFactor1.Ratio == poCFactor2.Ratio;
        }

        /// <summary>
        /// The method group resolves to the single-entry overload above. The base helper handles
        /// null lists and requires equal length and order, so [08:00, 12:00] and [12:00, 08:00]
        /// differ.
        /// </summary>
        public static bool ObjectsAreEqual(IEnumerable<cRatioDependingOnTimeDTO> poCFactors1, IEnumerable<cRatioDependingOnTimeDTO> poCFactors2)
        {
            return
                ObjectsAreEqual(poCFactors1, poCFactors2, ObjectsAreEqual);
        }
    }

    /// <summary>
    /// One time-of-day entry holding the Target and CorrectionAbove decimals at a given hour and
    /// minute.
    /// </summary>
    public class cTargetAndCorrectionAboveEntryDTO : cDataTransferObjectBase
    {
        [DataMember(Name = nameof(Hour))]
        public int Hour { get; set; }

        [DataMember(Name = nameof(Minute))]
        public int Minute { get; set; }

        [DataMember(Name = nameof(Target))]
        public decimal Target { get; set; }

        [DataMember(Name = nameof(CorrectionAbove))]
        public decimal CorrectionAbove { get; set; }

        /// <summary>
        /// Compares all four members directly with no null handling, so both entries must be
        /// non-null.
        /// </summary>
        public static bool ObjectsAreEqual(cTargetAndCorrectionAboveEntryDTO poVal1, cTargetAndCorrectionAboveEntryDTO poVal2)
        {
            return
                poVal1.Hour == poVal2.Hour &&
                poVal1.Minute == poVal2.Minute &&
                poVal1.Target == poVal2.Target &&
                poVal1.CorrectionAbove == poVal2.CorrectionAbove;
        }

        /// <summary>
        /// The same ordered, length-sensitive list comparison, built on the single-entry overload.
        /// </summary>
        public static bool ObjectsAreEqual(IEnumerable<cTargetAndCorrectionAboveEntryDTO> poEnum1, IEnumerable<cTargetAndCorrectionAboveEntryDTO> poEnum2)
        {
            return ObjectsAreEqual(poEnum1, poEnum2, ObjectsAreEqual);
        }
    }

    /// <summary>
    /// A time-of-day entry with one decimal Nutrition value.
    /// </summary>
    public class cICRatioEntryDTO : cDataTransferObjectBase
    {
        [DataMember(Name = nameof(Hour))]
        public int Hour { get; set; }

        [DataMember(Name = nameof(Minute))]
        public int Minute { get; set; }

        [DataMember(Name = nameof(Nutrition))]
        public decimal Nutrition { get; set; }

        /// <summary>
        /// Like the other entry comparers, it reads both arguments directly, so callers must pass
        /// non-null entries.
        /// </summary>
        public static bool ObjectsAreEqual(cICRatioEntryDTO poVal1, cICRatioEntryDTO poVal2)
        {
            return
                poVal1.Hour == poVal2.Hour &&
                poVal1.Minute == poVal2.Minute &&
                poVal1.Nutrition == poVal2.Nutrition;
        }

        /// <summary>
        /// Entries are matched by position, so equal entries in a different order make the lists
        /// unequal.
        /// </summary>
        public static bool ObjectsAreEqual(IEnumerable<cICRatioEntryDTO> poEnum1, IEnumerable<cICRatioEntryDTO> poEnum2)
        {
            return ObjectsAreEqual(poEnum1, poEnum2, ObjectsAreEqual);
        }
    }

    /// <summary>
    /// Combines the three entry lists with nullable scalars. The comparison keeps null distinct
    /// from zero or false.
    /// </summary>
    public class cOmnipodSettingsDTO : cDataTransferObjectBase
    {
        [DataMember(Name = nameof(CorrectionFactorEntries))]
        public List<cRatioDependingOnTimeDTO> CorrectionFactorEntries { get; set; }

        [DataMember(Name = nameof(TargetAndCorrectionAboveEntries))]
        public List<cTargetAndCorrectionAboveEntryDTO> TargetAndCorrectionAboveEntries { get; set; }

        [DataMember(Name = nameof(ICRatioEntries))]
        public List<cICRatioEntryDTO> ICRatioEntries { get; set; }

        /// <summary>
        /// Every scalar from here on is nullable, so equality treats an unset value apart from 0 or
        /// false.
        /// </summary>
        [DataMember(Name = nameof(MaximumBasalRate))]
        public decimal? MaximumBasalRate { get; set; }

        [DataMember(Name = nameof(TempBasalType))]
        public int? TempBasalType { get; set; }

        [DataMember(Name = nameof(BolusIncStep))]
        public decimal? BolusIncStep { get; set; }

        [DataMember(Name = nameof(MaximumBolus))]
        public decimal? MaximumBolus { get; set; }

        [DataMember(Name = nameof(ExtendedBolusType))]
        public int? ExtendedBolusType { get; set; }

        [DataMember(Name = nameof(BolusCalculator))]
        public bool? BolusCalculator { get; set; }

        [DataMember(Name = nameof(MinBGForCalculation))]
        public decimal? MinBGForCalculation { get; set; }

        [DataMember(Name = nameof(ReverseCorrection))]
        public bool? ReverseCorrection { get; set; }

        [DataMember(Name = nameof(DurationOfInsulinAction))]
        public decimal? DurationOfInsulinAction { get; set; }


        [DataMember(Name = nameof(BGReminders))]
        public bool? BGReminders { get; set; }

        /// <summary>
        /// Byte-sized nullable settings; like the others, they are compared by value through the
        /// nullable helper.
        /// </summary>
        [DataMember(Name = nameof(ExpireAlert))]
        public byte? ExpireAlert { get; set; }

        [DataMember(Name = nameof(LowReservoir))]
        public decimal? LowReservoir { get; set; }

        [DataMember(Name = nameof(AutoOff))]
        public byte? AutoOff { get; set; }

        [DataMember(Name = nameof(BolusReminders))]
        public bool? BolusReminders { get; set; }

        [DataMember(Name = nameof(ProgramReminders))]
        public bool? ProgramReminders { get; set; }

        [DataMember(Name = nameof(ConfidenceReminders))]
        public bool? ConfidenceReminders { get; set; }

        [DataMember(Name = nameof(BGSound))]
        public bool? BGSound { get; set; }

        [DataMember(Name = nameof(BGGoalLow))]
        public decimal? BGGoalLow { get; set; }

        [DataMember(Name = nameof(BGGoalUp))]
        public decimal? BGGoalUp { get; set; }

        /// <summary>
        /// Identical references or two nulls match, and one null does not, before any member is
        /// read.
        /// </summary>
        public static bool ObjectsAreEqual(cOmnipodSettingsDTO poSettings1, cOmnipodSettingsDTO poSettings2)
        {
            if (poSettings1 == poSettings2) return true;
            if (poSettings1 == null || poSettings2 == null) return false;

            // Lists are compared first, then each nullable through the base ObjectsAreEqual<T>(T?,
            // T?). For example, MaximumBasalRate 1.0 against null is unequal, null against null is
            // equal, and 1.0 against 1.00 is equal. Evaluation stops at the first difference.
            return cRatioDependingOnTimeDTO.ObjectsAreEqual(poSettings1.CorrectionFactorEntries, poSettings2.CorrectionFactorEntries) &&
                   cTargetAndCorrectionAboveEntryDTO.ObjectsAreEqual(poSettings1.TargetAndCorrectionAboveEntries, poSettings2.TargetAndCorrectionAboveEntries) &&
                   cICRatioEntryDTO.ObjectsAreEqual(poSettings1.ICRatioEntries, poSettings2.ICRatioEntries) &&
                   ObjectsAreEqual(poSettings1.MaximumBasalRate, poSettings2.MaximumBasalRate) &&
                   ObjectsAreEqual(poSettings1.TempBasalType, poSettings2.TempBasalType) &&
                   ObjectsAreEqual(poSettings1.BolusIncStep, poSettings2.BolusIncStep) &&
                   ObjectsAreEqual(poSettings1.MaximumBolus, poSettings2.MaximumBolus) &&
                   ObjectsAreEqual(poSettings1.ExtendedBolusType, poSettings2.ExtendedBolusType) &&
                   ObjectsAreEqual(poSettings1.BolusCalculator, poSettings2.BolusCalculator) &&
                   ObjectsAreEqual(poSettings1.MinBGForCalculation, poSettings2.MinBGForCalculation) &&
                   ObjectsAreEqual(poSettings1.ReverseCorrection, poSettings2.ReverseCorrection) &&
                   ObjectsAreEqual(poSettings1.DurationOfInsulinAction, poSettings2.DurationOfInsulinAction) &&
                   ObjectsAreEqual(poSettings1.BGReminders, poSettings2.BGReminders) &&
                   ObjectsAreEqual(poSettings1.ExpireAlert, poSettings2.ExpireAlert) &&
                   ObjectsAreEqual(poSettings1.LowReservoir, poSettings2.LowReservoir) &&
                   ObjectsAreEqual(poSettings1.AutoOff, poSettings2.AutoOff) &&
                   ObjectsAreEqual(poSettings1.BolusReminders, poSettings2.BolusReminders) &&
                   ObjectsAreEqual(poSettings1.ProgramReminders, poSettings2.ProgramReminders) &&
                   ObjectsAreEqual(poSettings1.ConfidenceReminders, poSettings2.ConfidenceReminders) &&
                   ObjectsAreEqual(poSettings1.BGSound, poSettings2.BGSound) &&
                   ObjectsAreEqual(poSettings1.BGGoalLow, poSettings2.BGGoalLow) &&
                   ObjectsAreEqual(poSettings1.BGGoalUp, poSettings2.BGGoalUp);
        }
    }
}
