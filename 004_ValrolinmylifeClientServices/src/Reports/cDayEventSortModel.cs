/*
 * Gathers one day's events into 24 hourly buckets and derives the day's figures from them. Bolus
 * share, average glucose and carbohydrate sum are recalculated on every read by summing across all
 * buckets, so they reflect whatever the hour models hold at that moment. Total insulin is only
 * stored and must be set by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Client.Entities.Event;
using NodaTime;

namespace Valrolin.mylife.Client.Services.Reports
{
	public class cDayEventSortModel
	{
		public List<cEventCgm> CgmEvents { get; set; }
		private iFormatting moFormatting;
		private LocalDate localDate;

		public cDayEventSortModel(iFormatting poFormatting, LocalDate pocalDate)
		{
			moFormatting = poFormatting;
			localDate = pocalDate;
			// Each slot's HourTime equals its index, so Hours[h] is the bucket for hour h.
			Hours = new cHourEventSortModel[24];
			for (int i = 0; i < 24; i++)
			{
				Hours[i] = new cHourEventSortModel(poFormatting) { HourTime = i };
			}

			Date = pocalDate;
		}

		public LocalDate Date { get; }

		public cHourEventSortModel[] Hours { get; }

		public decimal TotalAmountInsulin
		{
			get { return mdTotalAmountInsulin; }
			set { mdTotalAmountInsulin = value; }
		}

		private decimal mdTotalAmountInsulin;

		public decimal PercentBolusInsulin
		{
			get
			{
				var lBolusInsulin = Hours.Sum(x => x.SumBolus);
				// Zero bolus returns 0 before any division. Otherwise, for example, 12 bolus units
				// of a 30 unit total give 40.
				if (lBolusInsulin == 0m)
				{
					return 0m;
				}

				return Math.Round(lBolusInsulin / TotalAmountInsulin * 100m, 0);
			}
		}

		/// <summary>
		///     Calculate the daily average of blood sugar values from history event data (no direct measurements like CB/BM)
		/// </summary>
		public sBloodGlucose AverageBloodGlucose
		{
			get
			{
				// Events whose Marker contains "CB" are left out of both the sum and the count. A
				// null Marker yields null, which is not true, so those events are kept.
				var bloodGlucoseSumMgDl = Hours.Sum(x => x.BGEvents.Where(e => e.Marker?.Contains("CB") != true).Sum(y => y.Value.AsMgDl));
				var eventCount = Hours.Sum(x => x.BGEvents.Where(e => e.Marker?.Contains("CB") != true).ToList().Count);

				if (eventCount == 0)
				{
					return sBloodGlucose.FromMgDl(0);
				}

				return sBloodGlucose.FromMgDl(bloodGlucoseSumMgDl / eventCount);
			}
		}

		public sNutrition SumCarbohydrates
		{
			get
			{
				return sNutrition.FromCarb(Hours.Sum(x => x.CarbohydrateEvents.Sum(y => y.GetValueAsDecimal(moFormatting))));
			}
		}
	}
}
