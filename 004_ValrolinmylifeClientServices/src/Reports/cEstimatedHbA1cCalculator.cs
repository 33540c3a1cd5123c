/*
 * Collects one mg/dL value per reading and, when FillResult runs, turns their mean into a single
 * HbA1c figure rounded to one decimal place. SetLabelTexts does nothing here.
 */
using System.Collections.Generic;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Entities.Extensions;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.Services.Reports
{
    /// <summary>
    /// Estimates HbA1c from the mean of all readings, each taken in mg/dL whatever the preferred
    /// unit, as the formula expects.
    /// </summary>
    public class cEstimatedHbA1cCalculator : iBgCalculator
    {
        /// <summary>
        /// Keys come from moCount, which rises by one per reading (0, 1, 2, …), so Add never meets
        /// a duplicate key.
        /// </summary>
        private Dictionary<int, decimal> moBGEvents;
        private int moCount;
        private iFormatting moFormatting;

        public cEstimatedHbA1cCalculator(iFormatting poFormatting)
        {
            moCount = 0;
            moFormatting = poFormatting;
            moBGEvents = new Dictionary<int, decimal>();

        }

        public void ProcessEvent(cEventBg poBgEvent)
        {
            moBGEvents.Add(moCount, poBgEvent.Value.AsMgDl);
            moCount++;
        }
        public void FillResult(cStatisticsResult poResult)
        {
            // With no readings, HbA1c is left untouched on the result rather than set to zero.
            if (moBGEvents.Count > 0)
            {
                poResult.HbA1c = GetValue();
            }
        }

        private decimal GetValue()
        {
            decimal ldResult;
            ldResult = 0;
            if (moBGEvents != null)
            {
                // Example: a mean of 154 mg/dL gives (154 + 46.7) / 28.7 = 200.7 / 28.7 ≈ 6.993.
                ldResult = (CalculateAverageGlucose(moBGEvents) + (decimal)46.7) / (decimal)28.7;
            }
            // decimal.Round with a digit count rounds midpoints to even, so 6.993 becomes 7.0 and
            // 6.85 becomes 6.8.
            return decimal.Round(ldResult, 1);
        }

        /// <summary>
        /// Sums the dictionary values and divides by their count. An empty dictionary returns 0.
        /// </summary>
        public decimal CalculateAverageGlucose(Dictionary<int, decimal> poEventList)
        {
            decimal ldBGSum = 0;
            decimal ldAverageGlucose = 0;
            int liCount = poEventList.Count;

            if (poEventList != null)
            {

                // Computes the sum of all BG Measurements
                foreach (KeyValuePair<int, decimal> poEvent in poEventList)
                {
                    ldBGSum += poEvent.Value;
                }

                // Computes the average glucose
                if (liCount != 0)
                {
                    ldAverageGlucose = ldBGSum / liCount;
                }

            }
            return ldAverageGlucose;

        }

        public void SetLabelTexts(cStatisticsResult poResult)
        {

        }

    }

}
