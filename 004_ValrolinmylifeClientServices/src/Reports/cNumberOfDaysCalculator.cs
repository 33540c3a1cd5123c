/*
 * Counts the distinct calendar days on which blood glucose events fall. Each event time is
 * converted through the date-time service, cut down to its date and added to a set, and FillResult
 * writes out the set's size.
 */
using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.Entities.Event;

namespace Valrolin.mylife.Client.Services.Reports
{
	public class cNumberOfDaysCalculator : iBgCalculator
	{
		private readonly cDateTimeService moDateTimeService;
		private HashSet<DateTime> moDistinctDays = new HashSet<DateTime>();

		public cNumberOfDaysCalculator(cDateTimeService poDateTimeService)
		{
			moDateTimeService = poDateTimeService;
		}

		public void ProcessEvent(cEventBg poBgEvent)
		{
			var loDate = moDateTimeService.GetAsDateTime(poBgEvent.EventDateTime);

			moDistinctDays.Add(new DateTime(loDate.Year, loDate.Month, loDate.Day));
		}

		public void FillResult(cStatisticsResult poResult)
		{
			poResult.DistinctDaysCount = moDistinctDays.Count;
		}

		public void SetLabelTexts(cStatisticsResult poResult)
		{
		}
	}
}
