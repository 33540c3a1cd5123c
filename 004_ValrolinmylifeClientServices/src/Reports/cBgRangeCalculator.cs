/*
 * Sorts readings by the patient profile's thresholds into above, within and below target range
 * counts. Hyper readings are also counted as above target, and hypo readings are also counted as
 * below target. FillResult turns these counts into one-decimal percentages of the total and copies
 * the raw counts onto the statistics result. One instance covers one pass, because the counters
 * are never reset.
 */
using Valrolin.mylife.Client.Entities;
using System;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Entities.Extensions;

namespace Valrolin.mylife.Client.Services.Reports
{
    public class cBgRangeCalculator : iBgCalculator
    {
        private readonly cPatientProfile moPatientProfile;

        private int miHyperBgCount;
        private int miAboveTargetBgCount;
        private int miWithinTargetBgCount;
        private int miBellowTargetBgCount;
        private int miHypoBGCount;

        public cBgRangeCalculator(cPatientProfile poPatientProfile)
        {
            if (poPatientProfile == null)
            {
                throw new ArgumentNullException("poPatientProfile");
            }

            moPatientProfile = poPatientProfile;
        }

        /// <summary>
        ///     Add a BG-Event and it will be evaluated.
        /// </summary>
        /// <param name="poBgEvent"></param>
        public void ProcessEvent(cEventBg poBgEvent)
        {
            // Order matters here. Hyper is tested before plain above-target, so a hyper value adds
            // to both counters. The in-range test comes before the hypo test, and anything left
            // falls into the final else branch as below target. Each reading therefore lands in
            // exactly one of above, within and below.
            if (moPatientProfile.IsHyperBgValue(poBgEvent.Value))
            {
                miAboveTargetBgCount++;
                miHyperBgCount++;
            }
            else if (moPatientProfile.BgIsAboveTargetRange(poBgEvent.Value))
            {
                miAboveTargetBgCount++;
            }
            else if (moPatientProfile.BgIsInTargetRange(poBgEvent.Value))
            {
                miWithinTargetBgCount++;
            }
            else if (moPatientProfile.IsHypoBGValue(poBgEvent.Value))
            {
                miBellowTargetBgCount++;
                miHypoBGCount++;
            }
            else   // below target
            {
                miBellowTargetBgCount++;
            }
        }


        public void FillResult(cStatisticsResult poResult)
        {
            // Hyper and hypo counts are already included in above and below, so they are left out
            // of the total to avoid counting a reading twice.
            var liTotal = miAboveTargetBgCount + miWithinTargetBgCount + miBellowTargetBgCount;
            if (liTotal > 0)
            {
                // Hypo and hyper percentages are shares of all readings, not of the above or below
                // group. Example: 2 hypo out of 40 readings gives 5.0.
                poResult.HypoBgPercentage = decimal.Round(decimal.Divide(Convert.ToDecimal(miHypoBGCount), Convert.ToDecimal(liTotal)) * 100, 1);
                poResult.HyperBgPercentage = decimal.Round(decimal.Divide(Convert.ToDecimal(miHyperBgCount), Convert.ToDecimal(liTotal)) * 100, 1);
                poResult.AboveTargetRangeBgPercentage = decimal.Round(decimal.Divide(Convert.ToDecimal(miAboveTargetBgCount), Convert.ToDecimal(liTotal)) * 100, 1);
                poResult.WithinTargetRangeBgPercentage = decimal.Round(decimal.Divide(Convert.ToDecimal(miWithinTargetBgCount), Convert.ToDecimal(liTotal)) * 100, 1);
                // Below is computed as the remainder so above, within and below add up to 100.
                // Example: 1, 1 and 1 give 33.3, 33.3 and 33.4.
                poResult.BellowTargetRangeBgPercentage = 100 - poResult.AboveTargetRangeBgPercentage - poResult.WithinTargetRangeBgPercentage;
            }
            else
            {
                // With no readings the percentages are zeroed. The amounts are copied after this
                // branch in both cases, so they end up 0 anyway.
                poResult.HyperBGAmoount = 0;
                poResult.HyperBgPercentage = 0;
                poResult.AboveTargetRangeBgPercentage = 0;
                poResult.WithinTargetRangeBgPercentage = 0;
                poResult.BellowTargetRangeBgPercentage = 0;
            }

            // The raw counts are copied whether or not any readings were processed.
            poResult.WithinTargetBGAmount = miWithinTargetBgCount;
            poResult.AboveTargetBGAmount = miAboveTargetBgCount;
            poResult.BelowTargetBGAmount = miBellowTargetBgCount;
            poResult.HypoBGAmoount = miHypoBGCount;
            poResult.HyperBGAmoount = miHyperBgCount;
        }

        public void SetLabelTexts(cStatisticsResult poResult)
        {
        }
    }
}
