/*
 * Collects raw readings and, when FillResult runs, derives the Glucose Management Indicator from
 * their mean in the preferred unit. It uses the mg/dL coefficient for mg/dL and the other
 * coefficient for any other unit. Example: a mean of 154 mg/dL gives 3.31 + 154 × 0.02392 =
 * 6.99368. The result is not rounded.
 */
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.Services.Reports
{
    public class cGlucoseManagementIndicatorCalculator : iBgCalculator
    {
        private iFormatting moFormatting;

        private List<sBloodGlucose> moBGValues = new List<sBloodGlucose>();


        public cGlucoseManagementIndicatorCalculator(iFormatting poFormatting)
        { 
            moFormatting = poFormatting; 
        }

        public void FillResult(cStatisticsResult poResult)
        {
            // Average on an empty sequence would throw, so an empty list leaves GMI unset.
            if (!moBGValues.Any())
            {
                return;
            }

            decimal prAvg = moBGValues.Select(loEvent => moFormatting.GetBloodGlucoseInPreferredUnits(loEvent)).Average();

            // The coefficient is chosen from poResult.PreferredBgUnit, but the mean comes from
            // moFormatting's preferred unit, so both must name the same unit.
            if (poResult.PreferredBgUnit == eBloodGlucoseUnit.MG_DL)
            {
                poResult.GMI = 3.31M + prAvg * 0.02392M;
            }
            else
            {
                poResult.GMI = 3.31M + prAvg * 0.43099M;
            }
        }

        public void ProcessEvent(cEventBg poBgEvent)
        {
            moBGValues.Add(poBgEvent.Value);
        }

        public void SetLabelTexts(cStatisticsResult poResult)
        {
        }
    }
}
