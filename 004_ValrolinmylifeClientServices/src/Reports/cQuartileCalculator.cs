/*
 * Computes hourly quartiles of blood glucose in the user's preferred unit. ProcessEvent files each
 * value under the local hour of its event. FillResult then walks the hours in order, pools sparse
 * hours together and writes the 25th, 50th and 75th percentiles for each hour into the result.
 * Report ranges that are too short get no quartiles at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NodaTime;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Client.Entities.Event;

namespace Valrolin.mylife.Client.Services.Reports
{
	internal class cQuartileCalculator : iBgCalculator
	{
		private readonly Dictionary<int, List<decimal>> mdicBZWerte;
		private readonly Dictionary<int, decimal> mdicQuartile;
		private readonly cDateTimeService moDateTimeService;

		private readonly eBloodGlucoseUnit mePreferredBloodGlucoseUnit;
		private readonly cStatisticsCalculationOptions moOptions;

		public cQuartileCalculator(cStatisticsCalculationOptions poOptions)
		{
			mdicBZWerte = new Dictionary<int, List<decimal>>();
			mdicQuartile = new Dictionary<int, decimal>();
			moOptions = poOptions;

			for (var i = 0; i < 24; i++)
			{
				mdicBZWerte.Add(i, new List<decimal>());
				mdicQuartile.Add(i, 0m);
			}
		}

		public void ProcessEvent(cEventBg poBgEvent)
		{
			var loDateLocal = moOptions.DateTimeService.GetAsLocalDateTime(poBgEvent.EventDateTime);
			var loDate = loDateLocal.ToDateTimeUnspecified();
			// Values are bucketed by local clock hour 0–23, matching the keys created in the
			// constructor.
			mdicBZWerte[loDate.Hour].Add(GetBloodGlucoseValueInUserSetting(poBgEvent));
		}

		public void FillResult(cStatisticsResult poResult)
		{
			var lcolValuesTemp = new List<decimal>();
			var lcolHoursTemp = new List<int>();

			poResult.Quartile025PerHour = new List<cDecimalToHourMap>();
			poResult.Quartile05PerHour = new List<cDecimalToHourMap>();
			poResult.Quartile075PerHour = new List<cDecimalToHourMap>();

			var lDayDifference = Period.Between(moOptions.InclusiveLower, moOptions.InclusiveUpper, PeriodUnits.Days).Days;
			// A range of fewer than 27 whole days sets all three lists to null instead of leaving
			// them empty.
			if (lDayDifference < 27)
			{
				poResult.Quartile025PerHour = null;
				poResult.Quartile05PerHour = null;
				poResult.Quartile075PerHour = null;
				return;
			}

			for (int i = 0; i < 24; i++)
			{
				lcolValuesTemp.AddRange(mdicBZWerte[i]);
				lcolHoursTemp.Add(i);

				// Hours are merged until the pool holds more than four values. For example, hours
				// 0–2 with 2, 1 and 2 readings share one set of quartiles computed over those 5
				// values. Hours after the last such group, whose pool never exceeds four values,
				// get no entries.
				if (lcolValuesTemp.Count > 4)
				{
					var ldQuartile025 = Quartile(lcolValuesTemp, 0.25d);
					var ldQuartile05 = Quartile(lcolValuesTemp, 0.5d);
					var ldQuartile075 = Quartile(lcolValuesTemp, 0.75d);
					foreach (var liHour in lcolHoursTemp)
					{
						mdicQuartile[liHour] = ldQuartile025;
						poResult.Quartile025PerHour.Add(new cDecimalToHourMap(liHour, ldQuartile025, String.Empty,
							String.Empty));
						poResult.Quartile05PerHour.Add(new cDecimalToHourMap(liHour, ldQuartile05, String.Empty,
							String.Empty));
						poResult.Quartile075PerHour.Add(new cDecimalToHourMap(liHour, ldQuartile075, String.Empty,
							String.Empty));
					}

					lcolHoursTemp.Clear();
					lcolValuesTemp.Clear();
				}
			}
		}

		public void SetLabelTexts(cStatisticsResult poResult)
		{
		}

		private decimal Quartile(List<decimal> mcolValues, double pdQuartile)
		{
			var loSortedMcolValues = mcolValues.OrderBy(x => x).ToList();
			pdQuartile = loSortedMcolValues.Count * pdQuartile;

			var lbIsEven = false;
			int lpos;
			// When that position is whole, the result is the mean of two neighbours: for 8 values
			// at 0.5, indexes 3 and 4.
			if (pdQuartile % 1 == 0)
			{
				lbIsEven = true;
				lpos = (int) pdQuartile;
			}
			else
			{
				lbIsEven = false;
				// A fractional position is rounded up to the next whole rank. For example, 5
				// values at 0.25 give 1.25, which becomes rank 2 and index 1 after the decrement
				// below.
				lpos = (int) (pdQuartile + 1d);
			}

			// Turns the one-based rank into a zero-based index; a rank of zero stays at index 0.
			if (lpos != 0)
			{
				lpos--;
			}

			if (lbIsEven)
			{
				return 0.5m * (loSortedMcolValues.ElementAt(lpos) +
				               loSortedMcolValues.ElementAt(lpos + 1));
			}

			return loSortedMcolValues.ElementAt(lpos);
		}

		private decimal GetBloodGlucoseValueInUserSetting(cEventBg poBGEvent)
		{
			if (moOptions.PreferredBloodGlucoseUnit == eBloodGlucoseUnit.MmolL)
			{
				return poBGEvent.Value.AsMmolL;
			}

			return poBGEvent.Value.AsMgDl;
		}
	}
}
