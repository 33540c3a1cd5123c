using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Core.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valrolin.mylife.Client.Services.Reports
{
    /// <summary>
    /// The mean is taken in mg/dl and only converted afterwards. Example: 100 and 120 mg/dl give
    /// 110 mg/dl, which is then shown in the preferred unit.
    /// </summary>
    internal class cAverageBgCalculator : iBgCalculator
    {
        private readonly List<decimal> moBgValues;


        public cAverageBgCalculator()
        {
            moBgValues = new List<decimal>();
        }

        /// <summary>
        ///     Add a BG-Event (in mg/dl!!) and it will be evaluated.
        /// </summary>
        /// <param name="poBgEvent"></param>
        public void ProcessEvent(cEventBg poBgEvent)
        {
            moBgValues.Add(poBgEvent.Value.AsMgDl);
        }

        public void FillResult(cStatisticsResult poResult)
        {
            poResult.BgAverageValue = GetValue(poResult.PreferredBgUnit);
        }

        private decimal GetValue(eBloodGlucoseUnit poPreferredBgUnit)
        {
            // With no readings the result is 0, not an exception from Average.
            if (!moBgValues.Any())
            {
                return 0m;
            }

            // convert values in mg/dl back to preferred BG Unit. Else I was receiving mmoll numbers in mg/dl
            return Math.Round(sBloodGlucose.FromMgDl(moBgValues.Average()).InUnits(poPreferredBgUnit), 1, MidpointRounding.AwayFromZero);
        }

        public void SetLabelTexts(cStatisticsResult poResult)
        {
        }
    }
}
