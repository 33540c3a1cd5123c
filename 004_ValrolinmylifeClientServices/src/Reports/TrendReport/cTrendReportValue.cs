/*
 * Holds one trend-report point: an hour slot and a glucose value passed through
 * sBloodGlucose.FromMgDl and converted to the given unit, then rounded to one decimal.
 */
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Services.Reports.TrendReport
{
    public class cTrendReportValue
    {
        public cTrendReportValue(decimal pdValue, double Timeslot, eBloodGlucoseUnit peBloodglucoseUnit)
        {
            Hour = Timeslot;
            Value = mdGetValueInUserSettings(pdValue, peBloodglucoseUnit);
        }

        public double Hour { get; set; }

        public decimal Value { get; set; }
        private decimal mdGetValueInUserSettings(decimal pdValue, eBloodGlucoseUnit peBloodglucoseUnit)
        {
            // Midpoints round away from zero, so 5.45 becomes 5.5 where default rounding would
            // give 5.4.
            return System.Math.Round(sBloodGlucose.FromMgDl(pdValue).InUnits(peBloodglucoseUnit), 1, System.MidpointRounding.AwayFromZero);
        }
    }
}
