using System;

namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// Unit a body height is shown in; stored as int in the preferences.
    /// </summary>
    public enum eHeightUnit
    {
        METRIC = 0,
        IMPERIAL = 1
    }

    /// <summary>
    /// A body height, kept in centimeters.
    /// </summary>
    public struct sHeight
    {
        public const decimal CENTIMETERS_PER_FOOT = 30.48m;

        private readonly decimal mdCentimeters;

        private sHeight(decimal pdCentimeters)
        {
            mdCentimeters = pdCentimeters;
        }

        public static sHeight FromCentimeters(decimal pdValue) => new sHeight(pdValue);

        public static sHeight FromFeet(decimal pdValue) => new sHeight(pdValue * CENTIMETERS_PER_FOOT);

        public decimal AsCentimeters => mdCentimeters;

        public decimal AsMeters => mdCentimeters / 100m;

        /// <summary>
        /// Feet with two decimals, so a value entered in feet reads back as entered.
        /// </summary>
        public decimal AsFeet => Math.Round(mdCentimeters / CENTIMETERS_PER_FOOT, 2, MidpointRounding.AwayFromZero);

        public decimal InUnits(eHeightUnit peUnit)
        {
            return peUnit == eHeightUnit.IMPERIAL ? AsFeet : AsCentimeters;
        }

        /// <summary>
        /// Centimeters as whole number, feet with up to two decimals: 0 gives "0".
        /// </summary>
        public string GetAsTextInUnits(eHeightUnit peUnit)
        {
            return peUnit == eHeightUnit.IMPERIAL
                ? AsFeet.ToString("0.##")
                : Math.Round(AsCentimeters, 0, MidpointRounding.AwayFromZero).ToString("0");
        }
    }
}
