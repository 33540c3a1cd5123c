/*
 * Computes the population standard deviation of all blood glucose values. The values are collected
 * in mg/dL and converted to the preferred unit only at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Client.Entities.Event;

namespace Valrolin.mylife.Client.Services.Reports
{
	internal class cStdDevCalculator : iBgCalculator
	{
		private readonly List<decimal> moBgValues;

		public cStdDevCalculator()
		{
			moBgValues = new List<decimal>();
		}

		public void ProcessEvent(cEventBg poBgEvent)
		{
			moBgValues.Add(poBgEvent.Value.AsMgDl);
		}

		public void FillResult(cStatisticsResult poResult)
		{
			poResult.BgStandardDeviation = GetValue(poResult.PreferredBgUnit);
		}

		private decimal GetValue(eBloodGlucoseUnit poPreferredBgUnit)
		{
			var ldValue = default(decimal);

			var liCount = moBgValues.Count();
			if (liCount <= 1)
			{
				return ldValue;
			}

			var ldAverage = moBgValues.Average();
			// Divides by the count, not the count minus one. Readings of 100 and 120 give squared
			// deviations totalling 200; 200/2 = 100, whose root is 10, so the result is 10 mg/dL
			// before unit conversion and rounding to one decimal.
			ldValue = Convert.ToDecimal(Math.Sqrt(decimal.ToDouble(moBgValues.Sum(d => (d - ldAverage)*(d - ldAverage)))/
			                                      liCount));
			return
				decimal.Round(sBloodGlucose.FromMgDl(ldValue)
					.InUnits(poPreferredBgUnit), 1, MidpointRounding.AwayFromZero);
		}

		public void SetLabelTexts(cStatisticsResult poResult)
		{
		}
	}
}
