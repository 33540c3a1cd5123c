using System;

namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// Unit a weight is shown in; stored as int in the preferences.
    /// </summary>
    public enum eWeightUnit
    {
        METRIC = 0,
        IMPERIAL = 1
    }

    /// <summary>
    /// A body weight, kept in kilograms.
    /// </summary>
    public struct sWeight
    {
        public const decimal KILOGRAMS_PER_POUND = 0.45359237m;

        private readonly decimal mdKilograms;

        private sWeight(decimal pdKilograms)
        {
            mdKilograms = pdKilograms;
        }

        public static sWeight FromKilograms(decimal pdValue) => new sWeight(pdValue);

        public static sWeight FromPounds(decimal pdValue) => new sWeight(pdValue * KILOGRAMS_PER_POUND);

        public decimal AsKilograms => mdKilograms;

        public decimal AsPounds => mdKilograms / KILOGRAMS_PER_POUND;

        public decimal InUnits(eWeightUnit peUnit)
        {
            return peUnit == eWeightUnit.IMPERIAL ? AsPounds : AsKilograms;
        }

        /// <summary>
        /// Rounded to one decimal, without trailing zeros: 0 gives "0".
        /// </summary>
        public string GetAsTextInUnits(eWeightUnit peUnit)
        {
            return Math.Round(InUnits(peUnit), 1, MidpointRounding.AwayFromZero).ToString("0.#");
        }
    }
}
