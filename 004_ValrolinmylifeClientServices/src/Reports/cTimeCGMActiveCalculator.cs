/*
 * Estimates the share of time a sensor was active by comparing the number of readings with the
 * number of five-minute slots between the earliest and latest reading.
 */
using System;
using NodaTime;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Client.Entities.Event;

namespace Valrolin.mylife.Client.Services.Reports
{
	public class cTimeCGMActiveCalculator : iBgCalculator
	{
		private Instant moLastMeasurement = Instant.MinValue;
		private Instant moFirstMeasurement = Instant.MaxValue;
		private const int Rate = 5;
		private int miCount;

		public void ProcessEvent(cEventBg poBgEvent)
		{
			miCount += 1;

			if (poBgEvent.EventDateTime > moLastMeasurement)
			{
				moLastMeasurement = poBgEvent.EventDateTime;
			}

			if (poBgEvent.EventDateTime < moFirstMeasurement)
			{
				moFirstMeasurement = poBgEvent.EventDateTime;
			}
		}

		public void FillResult(cStatisticsResult poResult)
		{
			if (miCount == 0 || moLastMeasurement == Instant.MinValue || moFirstMeasurement == Instant.MaxValue)
			{
				poResult.PercentageCGMActive = 0.0m;
				return;
			}

			// 13 readings over 60 minutes fill 60/5+1 = 13 slots, giving 100. 10 readings over the
			// same span give 76.923…, which is truncated below to 76.92.
			var llPercentCgm = miCount / ((Convert.ToDecimal((moLastMeasurement - moFirstMeasurement).ToTimeSpan().TotalMinutes) / 5.0m) + 1.0m) * 100.0m;
			poResult.PercentageCGMActive = Decimal.Truncate(llPercentCgm * 100) / 100;
		}

		public void SetLabelTexts(cStatisticsResult poResult)
		{
		}
	}
}
