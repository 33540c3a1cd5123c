/*
 * Checks unit conversions between mg/dL and mmol/L, carbohydrate grams and BE, kilograms and
 * pounds, and centimetres and feet. The text tests set the invariant culture on the current thread
 * so decimals print with a point.
 */
using Valrolin.mylife.Core.Common;
using Xunit;

namespace Valrolin.mylife.Core.Common.Tests
{
    public class cUnitConversionTests
    {
        /// <summary>
        /// 180 / 18.0182 = 9.99 rounds to 10.0, and 400 / 18.0182 = 22.1998 rounds to 22.2; mg/dL
        /// prints without decimals.
        /// </summary>
        [Theory]
        [InlineData(180, eBloodGlucoseUnit.MG_DL, "180")]
        [InlineData(180, eBloodGlucoseUnit.MmolL, "10.0")]
        [InlineData(400, eBloodGlucoseUnit.MmolL, "22.2")]
        public void BloodGlucose_TextInUnits_RoundsAsShown(int piMgDl, eBloodGlucoseUnit peUnit, string ptExpected)
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            Assert.Equal(ptExpected, sBloodGlucose.FromMgDl(piMgDl).GetAsTextInUnits(peUnit));
        }

        [Fact]
        public void BloodGlucose_FromMmolL_KeepsMgDlWithFactor18_0182()
        {
            var loValue = sBloodGlucose.FromMmolL(5.5m);
            // 5.5 × 18.0182 = 99.1001 is kept unrounded.
            Assert.Equal(99.1001m, loValue.AsMgDl);
            Assert.Equal(5.5m, System.Math.Round(loValue.InUnits(eBloodGlucoseUnit.MmolL), 1));
        }

        [Fact]
        public void Nutrition_BeAndGramsConvertBothWays()
        {
            // One BE is 10 g here, so 2.5 BE give 25 g.
            Assert.Equal(25m, sNutrition.FromBE(2.5m).AsCarb);
            Assert.Equal(2.5m, sNutrition.FromCarb(25m).InUnits(eNutritionUnit.BE));
        }

        [Fact]
        public void Weight_PoundsRoundTripToOneDecimal()
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            // 70 kg × 2.20462 ≈ 154.32 lb, shown as 154.3; metric text shows no decimals for 70 or
            // 0.
            Assert.Equal("154.3", sWeight.FromKilograms(70m).GetAsTextInUnits(eWeightUnit.IMPERIAL));
            Assert.Equal("70", sWeight.FromPounds(154.3236m).GetAsTextInUnits(eWeightUnit.METRIC));
            Assert.Equal("0", sWeight.FromKilograms(0m).GetAsTextInUnits(eWeightUnit.METRIC));
        }

        [Fact]
        public void Height_FeetReadBackAsEntered()
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            Assert.Equal("5.9", sHeight.FromFeet(5.9m).AsFeet.ToString());
            // 5.9 ft × 30.48 = 179.832 cm, which rounds to 180, and 180 cm / 30.48 = 5.9055 ft,
            // shown as 5.91.
            Assert.Equal(180m, System.Math.Round(sHeight.FromFeet(5.9m).AsCentimeters));
            Assert.Equal("5.91", sHeight.FromCentimeters(180m).GetAsTextInUnits(eHeightUnit.IMPERIAL));
        }
    }
}
