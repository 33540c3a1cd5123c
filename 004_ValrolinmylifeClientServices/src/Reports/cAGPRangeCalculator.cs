/*
 * Sorts blood glucose readings into above, within and below AGP target range counts using the
 * user's preferences, then writes those counts and one-decimal percentages onto a statistics
 * result. Callers pass each reading to ProcessEvent and afterwards call FillResult. The counters
 * are never reset, so one instance covers one pass over the data.
 */
using System;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Entities.Extensions;

namespace Valrolin.mylife.Client.Services.Reports
{
    public class cAGPRangeCalculator : iBgCalculator
    {
        private int miAboveAGPTargetCount;
        private int miWithinAGPTargetCount;
        private int miBellowAGPTargetCount;
        private readonly cUserPreferences moUserPreferences;

        public cAGPRangeCalculator(cUserPreferences poUserPreferences)
        {
            if (poUserPreferences == null)
            {
                throw new ArgumentNullException("poUserPreferences");
            }

            moUserPreferences = poUserPreferences;
        }

        /// <summary>
        ///     Add a BG-Event and it will be evaluated.
        /// </summary>
        /// <param name="poBgEvent"></param>
        public void ProcessEvent(cEventBg poBgEvent)
        {
            // The checks run in order (above, then within, then below). A value that matches none
            // of the three is not counted anywhere and does not enter the total.
            if (moUserPreferences.IsAboveAGPTargetRange(poBgEvent.Value))
            {
                miAboveAGPTargetCount++;
            }
            else if (moUserPreferences.IsInAGPTargetRange(poBgEvent.Value))
            {
                miWithinAGPTargetCount++;
            }
            else if (moUserPreferences.IsBelowAGPRange(poBgEvent.Value))
            {
                miBellowAGPTargetCount++;
            }
        }


        public void FillResult(cStatisticsResult poResult)
        {
            // The total is only the sum of the three buckets, so readings skipped by ProcessEvent
            // do not lower the percentages.
            var liTotal = miAboveAGPTargetCount + miWithinAGPTargetCount + miBellowAGPTargetCount;
            if (liTotal > 0)
            {
                // decimal.Round with two arguments uses banker's rounding (midpoint to even),
                // unlike the AwayFromZero rounding used by the per-day calculator.
                poResult.AboveAGPTargetRangePercentage = decimal.Round(decimal.Divide(Convert.ToDecimal(miAboveAGPTargetCount), Convert.ToDecimal(liTotal)) * 100, 1);
                poResult.WithinAGPTargetRangePercentage = decimal.Round(decimal.Divide(Convert.ToDecimal(miWithinAGPTargetCount), Convert.ToDecimal(liTotal)) * 100, 1);
                // The below share is the remainder, so the three percentages always add up to 100.
                // Example: 1 above, 1 within and 1 below give 33.3 and 33.3, so below becomes 100
                // - 33.3 - 33.3 = 33.4.
                poResult.BellowAGPTargetRangePercentage = 100 - poResult.AboveAGPTargetRangePercentage - poResult.WithinAGPTargetRangePercentage;
            }
            else
            {
                poResult.AboveAGPTargetRangePercentage = 0;
                poResult.WithinAGPTargetRangePercentage = 0;
                poResult.BellowAGPTargetRangePercentage = 0;
            }

            // The raw counts are copied whether or not any readings were processed.
            poResult.WithinAGPTargetAmount = miWithinAGPTargetCount;
            poResult.AboveAGPTargetAmount = miAboveAGPTargetCount;
            poResult.BelowAGPTargetAmount = miBellowAGPTargetCount;
        }

        /// <summary>
        /// This calculator sets no label texts.
        /// </summary>
        public void SetLabelTexts(cStatisticsResult poResult)
        {
        }
    }
}
