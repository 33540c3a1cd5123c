/*
 * Holds a blood glucose reading as one decimal in mg/dL, converts it to mmol/L by a fixed factor
 * on demand and formats it with one decimal for mmol/L and none for mg/dL. The value type tag is
 * carried along but plays no part in equality, ordering or hashing.
 */
using System;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// A blood glucose value, kept in mg/dL.
    /// </summary>
    public struct sBloodGlucose
    {
        #region constants

        /// <summary>
        /// mg/dL per mmol/L: FromMmolL(5.5) stores 5.5 × 18.0182 = 99.1001 mg/dL.
        /// </summary>
        public const decimal MMOLL_FACTOR = 18.0182m;

        #endregion constants

        #region fields

        private readonly decimal mdValueInMgDl;
        private readonly eBGValueType meBgValueType;

        #endregion fields

        #region constructors

        /// <summary>
        /// No range check: zero or negative values are kept as given.
        /// </summary>
        public sBloodGlucose(decimal pdValueInMgDl, eBGValueType peBgValueType = eBGValueType.Unknown)
        {
            mdValueInMgDl = pdValueInMgDl;
            meBgValueType = peBgValueType;
        }

        public static sBloodGlucose FromMgDl(decimal pdValue, eBGValueType peBgValueType = eBGValueType.Unknown)
        {
            return new sBloodGlucose(pdValue, peBgValueType);
        }

        public static sBloodGlucose FromMmolL(decimal pdValue, eBGValueType peBgValueType = eBGValueType.Unknown)
        {
            return new sBloodGlucose(pdValue * MMOLL_FACTOR, peBgValueType);
        }

        #endregion constructors

        #region properties

        public decimal AsMgDl => mdValueInMgDl;

        /// <summary>
        /// Not rounded: 100 mg/dL gives about 5.54994 mmol/L.
        /// </summary>
        public decimal AsMmolL => mdValueInMgDl / MMOLL_FACTOR;

        public eBGValueType BgValueType => meBgValueType;

        #endregion properties

        #region methods

        public decimal InUnits(eBloodGlucoseUnit peUnit)
        {
            return peUnit == eBloodGlucoseUnit.MmolL ? AsMmolL : AsMgDl;
        }

        /// <summary>
        /// The value in the unit with the unit's text; mg/dL without and mmol/L with one decimal.
        /// </summary>
        public string AsTextWithUnit(eBloodGlucoseUnit peUnit, iFormatting poFormatting)
        {
            // Rounds away from zero first, so 5.45 mmol/L shows as 5.5 where banker's rounding
            // would give 5.4; the digits then come from the given formatting.
            return poFormatting.GetFormattedDecimal(Math.Round(InUnits(peUnit), GetDecimalPlaces(peUnit), MidpointRounding.AwayFromZero), GetDecimalPlaces(peUnit))
                   + " " + peUnit.GetTranslation();
        }

        public static int GetDecimalPlaces(eBloodGlucoseUnit peUnit)
        {
            return peUnit == eBloodGlucoseUnit.MmolL ? 1 : 0;
        }

        /// <summary>
        /// Only the mg/dL amounts are compared, exactly: FromMmolL(5.5) (99.1001) is not equal to
        /// FromMgDl(99.1), while two equal amounts with different value types are.
        /// </summary>
        public static bool operator ==(sBloodGlucose poLeft, sBloodGlucose poRight) => poLeft.mdValueInMgDl == poRight.mdValueInMgDl;
        public static bool operator !=(sBloodGlucose poLeft, sBloodGlucose poRight) => poLeft.mdValueInMgDl != poRight.mdValueInMgDl;
        public static bool operator <(sBloodGlucose poLeft, sBloodGlucose poRight) => poLeft.mdValueInMgDl < poRight.mdValueInMgDl;
        public static bool operator >(sBloodGlucose poLeft, sBloodGlucose poRight) => poLeft.mdValueInMgDl > poRight.mdValueInMgDl;
        public static bool operator <=(sBloodGlucose poLeft, sBloodGlucose poRight) => poLeft.mdValueInMgDl <= poRight.mdValueInMgDl;
        public static bool operator >=(sBloodGlucose poLeft, sBloodGlucose poRight) => poLeft.mdValueInMgDl >= poRight.mdValueInMgDl;

        public override bool Equals(object poOther) => poOther is sBloodGlucose loOther && this == loOther;

        public override int GetHashCode() => mdValueInMgDl.GetHashCode();

        public override string ToString()
        {
            // Raw mg/dL in the current culture, unrounded and without unit.
            return mdValueInMgDl.ToString();
        }

        #endregion methods
    }

    public static class sBloodGlucoseExtensions
    {
        /// <summary>
        /// The value in the unit as text: mg/dL as whole number, mmol/L with one decimal.
        /// </summary>
        public static string GetAsTextInUnits(this sBloodGlucose poValue, eBloodGlucoseUnit peUnit)
        {
            int liDecimalPlaces = sBloodGlucose.GetDecimalPlaces(peUnit);
            // The "N" format uses the current culture and adds group separators, e.g. 1234 mg/dL
            // gives "1,234" in English cultures, and no unit text.
            return Math.Round(poValue.InUnits(peUnit), liDecimalPlaces, MidpointRounding.AwayFromZero).ToString("N" + liDecimalPlaces);
        }
    }
}
