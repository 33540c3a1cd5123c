/*
 * Holds an event filter: a day-aligned date range, a span preset, a search string and a list of
 * event type ids, and raises change events when the range moves. The date-range setters and the
 * Timespan setter share the two date fields and keep them linked through the static helper, which
 * turns a preset and a start date into a length in days. Changing DateFrom recomputes DateTo from
 * the current preset, and changing the preset recomputes DateTo from DateFrom, pulling the whole
 * range back so it never ends after today. The helper also steps dates forward or back by a preset
 * and maps a day count back to the nearest preset.
 */
using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.Entities;

namespace Valrolin.mylife.Client.Services.Event {

	public class cEventFilterData {

		/// <summary>
		/// Leaves every field at its default, including the date service, which the Timespan setter
		/// and SetDateToNow call into.
		/// </summary>
		public cEventFilterData() {
		}

		/// <summary>
		/// Starts as a one-day range covering today only, with both edges at local midnight and an
		/// empty event type list.
		/// </summary>
		public cEventFilterData(cDateTimeService poDateTimeSerivce) {
			moFilterSettings = new cFilterSettings();

			meTimespan = eTimeSpan.OneDay;

			moDateTimeService = poDateTimeSerivce;

			var ltNow = moDateTimeService.GetLocalDateTimeNow();
			// Drops the time of day so the edges compare as whole days; the setters below truncate
			// "now" the same way before comparing against it.
			ltNow = new DateTime(ltNow.Year, ltNow.Month, ltNow.Day, 0, 0, 0);

			moDateFrom = ltNow;
			moDateTo = ltNow;

			EventTypeList = new List<int>();
		}


		#region iFilter implementation

		public event DateRangeChangedHandler DateRangeChanged;
		public event DateFromChangedHandler DateFromChanged;
		public event DateToChangedHandler DateToChanged;

		/// <summary>
		/// Assigning the event replaces every DateRangeChanged subscriber with a no-op, so later
		/// raises reach nobody; DateFromChanged and DateToChanged keep their handlers.
		/// </summary>
		public void ResetDelegates() {
			DateRangeChanged = (d, e) => { };
		}

		public cFilterSettings FilterSettings {
			get {
				return moFilterSettings;
			}
			set {
				moFilterSettings = value;
			}
		}

		public cPatient Patient { get; set; }

		public Guid SelectedEventId { get; set; }

		public eTimeSpan Timespan {
			get {
				return meTimespan;
			}
			set {
				var lePreviousTimeSpan = meTimespan;
				meTimespan = value;
				// Only a real change recomputes the range, so setting the same preset again raises
				// nothing.
				if (meTimespan != lePreviousTimeSpan) {
					var ltDateTimeNow = moDateTimeService.GetLocalDateTimeNow();
					ltDateTimeNow = new DateTime(ltDateTimeNow.Year, ltDateTimeNow.Month, ltDateTimeNow.Day, 0, 0, 0);
					// The length comes from the current DateFrom, so month and year presets follow
					// calendar lengths. With DateFrom on the last day of a 31-day month followed
					// by a 28-day month, OneMonth gives 28 days.
					var ltRelativeDays = cEventFilterDataHelper.GetRelativeTimespan(moDateFrom, Timespan);

					// The range is inclusive, so a length of n days ends n-1 days after the start:
					// SevenDays from the 10th ends on the 16th.
					moDateTo = moDateFrom.AddDays(ltRelativeDays.Days - 1);
					// Keeps the range from reaching past today. With DateFrom on the 10th,
					// SevenDays and today the 12th, the range becomes the 6th to the 12th.
					if (moDateTo > ltDateTimeNow) {
						moDateTo = ltDateTimeNow;     // set right edge of the range to today
						moDateFrom = ltDateTimeNow.AddDays((ltRelativeDays.Days - 1) * -1);   // adjust left edge of the range accordingly
						SetDateToNow();
					}

					if (DateRangeChanged != null) {
						DateRangeChanged(this, new cDateRangeChangedArgs());
					}
				}
			}
		}

		/// <summary>
		/// Moves the range so it ends today and keeps the length the current preset gives when
		/// measured from the old DateFrom. The fields are written directly, so DateFromChanged and
		/// DateToChanged are not raised, only DateRangeChanged, with empty arguments.
		/// </summary>
		public void SetDateToNow() {
			var ltDateTimeNow = moDateTimeService.GetLocalDateTimeNow();
			ltDateTimeNow = new DateTime(ltDateTimeNow.Year, ltDateTimeNow.Month, ltDateTimeNow.Day, 0, 0, 0);
			var ltRelativeDays = cEventFilterDataHelper.GetRelativeTimespan(moDateFrom, Timespan);

			moDateTo = ltDateTimeNow;     // set right edge of the range to today
			moDateFrom = ltDateTimeNow.AddDays((ltRelativeDays.Days - 1) * -1);   // adjust left edge of the range accordingly

			if (DateRangeChanged != null) {
				DateRangeChanged(this, new cDateRangeChangedArgs());
			}
		}

		public DateTime DateFrom {
			get {
				return moDateFrom;
			}
			set {
				// Snapshots both edges first, because the DateTo assignment below changes moDateTo
				// and the range event must report the values from before this call.
				var ltPreviousDateFrom = moDateFrom;
				var ltPreviousDateTo = moDateTo;
				moDateFrom = value;

				if (!moDateFrom.Equals(ltPreviousDateFrom)) {
					if (DateFromChanged != null) {
						DateFromChanged(this, new cDateFromChangedArgs() {
							OldValue = ltPreviousDateFrom,
							NewValue = moDateFrom
						});
					}
					// Goes through the DateTo property, so subscribers see DateFromChanged, then
					// DateToChanged, then DateRangeChanged. Unlike the Timespan setter, this does
					// not clamp the end to today.
					DateTo = moDateFrom.AddDays(cEventFilterDataHelper.GetRelativeTimespan(moDateFrom, Timespan).Days - 1);
				}

				// Also fires when only the end moved, though the end is recomputed only when the
				// start changed, so in practice both change together.
				if (!moDateFrom.Equals(ltPreviousDateFrom) || !moDateTo.Equals(ltPreviousDateTo)) {
					if (DateRangeChanged != null) {
						var eventArgsFrom = new cDateFromChangedArgs() {
							OldValue = ltPreviousDateFrom,
							NewValue = moDateFrom
						};

						var eventArgsTo = new cDateToChangedArgs() {
							OldValue = ltPreviousDateTo,
							NewValue = moDateTo
						};

						DateRangeChanged(this, new cDateRangeChangedArgs() {
							DateFromArgs = eventArgsFrom,
							DateToArgs = eventArgsTo
						});
					}
				}
			}
		}


		public DateTime DateTo {
			get {
				return moDateTo;
			}
			// Setting DateTo alone changes only the end; DateFrom is left as is and
			// DateRangeChanged is not raised.
			set {
				var ltPreviousDateTo = moDateTo;
				moDateTo = value;

				if (!moDateTo.Equals(ltPreviousDateTo)) {
					if (DateToChanged != null) {
						DateToChanged(this, new cDateToChangedArgs() {
							OldValue = ltPreviousDateTo,
							NewValue = moDateTo
						});
					}
				}
			}
		}

		public string Needle { get; set; }

		public List<int> EventTypeList { get; set; }

		#endregion

		/// <summary>
		/// Joins the values with HTML line breaks; a null Needle adds nothing between its label and
		/// the break.
		/// </summary>
		public override string ToString() {
			return string.Empty + 
				"Timespan: " + Timespan.ToString() + "<br />" +
				"Date From: " + DateFrom.ToString() + "<br />" +
				"Date To: " + DateTo.ToString() + "<br />" +
				"Needle: " + Needle + "<br />";
		}

		#region private fields

		private cDateTimeService moDateTimeService;
		private cFilterSettings moFilterSettings;
		private eTimeSpan meTimespan;
		/// <summary>
		/// Always local midnight when set by the constructor or by the Timespan setter's clamping
		/// path; values passed to DateFrom are stored as given.
		/// </summary>
		private DateTime moDateFrom;
		private DateTime moDateTo;

		#endregion

		#region delegates

		public delegate void DateFromChangedHandler(object poSender, cDateFromChangedArgs poArgs);

		public delegate void DateToChangedHandler(object poSender, cDateToChangedArgs poArgs);

		public delegate void DateRangeChangedHandler(object poSender, cDateRangeChangedArgs poArgs);

		#endregion

	}

	public class cEventFilterDataHelper {

		/// <summary>
		/// Returns the distance from poDateFrom to the date one preset later, so day presets give
		/// fixed lengths while month and year presets depend on the start date. A OneYear span from
		/// a 29 February start ends on 28 February and is 365 days. Unknown presets count as one
		/// day.
		/// </summary>
		public static TimeSpan GetRelativeTimespan(DateTime poDateFrom, eTimeSpan peTimeSpan) {
			var ltDateTimeEndRange = DateTime.Now;
			switch (peTimeSpan) {
			case eTimeSpan.OneDay:
				ltDateTimeEndRange = poDateFrom.AddDays(1);
				break;
			case eTimeSpan.TwoDays:
				ltDateTimeEndRange = poDateFrom.AddDays(2);
				break;
			case eTimeSpan.ThreeDays:
				ltDateTimeEndRange = poDateFrom.AddDays(3);
				break;
			case eTimeSpan.FourDays:
				ltDateTimeEndRange = poDateFrom.AddDays(4);
				break;
			case eTimeSpan.FiveDays:
				ltDateTimeEndRange = poDateFrom.AddDays(5);
				break;
			case eTimeSpan.SixDays:
				ltDateTimeEndRange = poDateFrom.AddDays(6);
				break;
			case eTimeSpan.SevenDays:
				ltDateTimeEndRange = poDateFrom.AddDays(7);
				break;
			case eTimeSpan.TwoWeeks:
				ltDateTimeEndRange = poDateFrom.AddDays(14);
				break;
			case eTimeSpan.OneMonth:
				ltDateTimeEndRange = poDateFrom.AddMonths(1);
				break;
			case eTimeSpan.TwoMonths:
				ltDateTimeEndRange = poDateFrom.AddMonths(2);
				break;
			case eTimeSpan.ThreeMonths:
				ltDateTimeEndRange = poDateFrom.AddMonths(3);
				break;
			case eTimeSpan.SixMonths:
				ltDateTimeEndRange = poDateFrom.AddMonths(6);
				break;
			case eTimeSpan.OneYear:
				ltDateTimeEndRange = poDateFrom.AddYears(1);
				break;
			default:
				ltDateTimeEndRange = poDateFrom.AddDays(1);
				break;
			}
			return ltDateTimeEndRange - poDateFrom;
		}

		/// <summary>
		/// Same calculation for the dashboard presets, which start at seven days; unknown values
		/// fall back to seven days.
		/// </summary>
		public static TimeSpan GetRelativeDashboardTimespan(DateTime poDateFrom, eDashboardTimeSpan peTimeSpan) {
			var ltDateTimeEndRange = DateTime.Now;
			switch (peTimeSpan) {
			case eDashboardTimeSpan.SevenDays:
				ltDateTimeEndRange = poDateFrom.AddDays(7);
				break;
			case eDashboardTimeSpan.TwoWeeks:
				ltDateTimeEndRange = poDateFrom.AddDays(14);
				break;
			case eDashboardTimeSpan.OneMonth:
				ltDateTimeEndRange = poDateFrom.AddMonths(1);
				break;
			case eDashboardTimeSpan.TwoMonths:
				ltDateTimeEndRange = poDateFrom.AddMonths(2);
				break;
			case eDashboardTimeSpan.ThreeMonths:
				ltDateTimeEndRange = poDateFrom.AddMonths(3);
				break;
			case eDashboardTimeSpan.SixMonths:
				ltDateTimeEndRange = poDateFrom.AddMonths(6);
				break;
			case eDashboardTimeSpan.OneYear:
				ltDateTimeEndRange = poDateFrom.AddYears(1);
				break;
			default:
				ltDateTimeEndRange = poDateFrom.AddDays(7);
				break;
			}
			return ltDateTimeEndRange - poDateFrom;
		}

		/// <summary>
		/// Truncates poDate to midnight, then moves it one preset forward, or back when pbNegative
		/// is set. SevenDays backwards from the 10th at 15:30 gives the 3rd at 00:00.
		/// </summary>
		public static DateTime AddTimestampToDate(DateTime poDate, eTimeSpan peTimeSpan, bool pbNegative = false) {
			DateTime ltDateTimeEndRange = new DateTime(poDate.Year, poDate.Month, poDate.Day, 0, 0, 0);
			int liCorrectionDirection = 1;
			if (pbNegative) {
				liCorrectionDirection = -1;
			}
			switch (peTimeSpan) {
			case eTimeSpan.OneDay:
				ltDateTimeEndRange = ltDateTimeEndRange.AddDays(liCorrectionDirection);
				break;
			case eTimeSpan.TwoDays:
				ltDateTimeEndRange = ltDateTimeEndRange.AddDays(liCorrectionDirection * 2);
				break;
			case eTimeSpan.ThreeDays:
				ltDateTimeEndRange = ltDateTimeEndRange.AddDays(liCorrectionDirection * 3);
				break;
			case eTimeSpan.FourDays:
				ltDateTimeEndRange = ltDateTimeEndRange.AddDays(liCorrectionDirection * 4);
				break;
			case eTimeSpan.FiveDays:
				ltDateTimeEndRange = ltDateTimeEndRange.AddDays(liCorrectionDirection * 5);
				break;
			case eTimeSpan.SixDays:
				ltDateTimeEndRange = ltDateTimeEndRange.AddDays(liCorrectionDirection * 6);
				break;
			case eTimeSpan.SevenDays:
				ltDateTimeEndRange = ltDateTimeEndRange.AddDays(liCorrectionDirection * 7);
				break;
			case eTimeSpan.TwoWeeks:
				ltDateTimeEndRange = ltDateTimeEndRange.AddDays(liCorrectionDirection * 14);
				break;
			case eTimeSpan.OneMonth:
				// AddMonths clamps to the target month's last day: OneMonth forward from the 31st
				// of a month with a 30-day successor lands on the 30th.
				ltDateTimeEndRange = ltDateTimeEndRange.AddMonths(liCorrectionDirection);
				break;
			case eTimeSpan.TwoMonths:
				ltDateTimeEndRange = ltDateTimeEndRange.AddMonths(liCorrectionDirection * 2);
				break;
			case eTimeSpan.ThreeMonths:
				ltDateTimeEndRange = ltDateTimeEndRange.AddMonths(liCorrectionDirection * 3);
				break;
			case eTimeSpan.SixMonths:
				ltDateTimeEndRange = ltDateTimeEndRange.AddMonths(liCorrectionDirection * 6);
				break;
			case eTimeSpan.OneYear:
				ltDateTimeEndRange = ltDateTimeEndRange.AddYears(liCorrectionDirection);
				break;
			default:
				ltDateTimeEndRange = ltDateTimeEndRange.AddDays(liCorrectionDirection);
				break;
			}

			return ltDateTimeEndRange;
		}

		/// <summary>
		/// Dashboard version of the step above; presets it does not list move seven days.
		/// </summary>
		public static DateTime AddTimestampToDate(DateTime poDate, eDashboardTimeSpan peTimeSpan, bool pbNegative = false) {
			DateTime ltDateTimeEndRange = new DateTime(poDate.Year, poDate.Month, poDate.Day, 0, 0, 0);
			int liCorrectionDirection = 1;
			if (pbNegative) {
				liCorrectionDirection = -1;
			}
			switch (peTimeSpan) {
			case eDashboardTimeSpan.SevenDays:
				ltDateTimeEndRange = ltDateTimeEndRange.AddDays(liCorrectionDirection * 7);
				break;
			case eDashboardTimeSpan.TwoWeeks:
				ltDateTimeEndRange = ltDateTimeEndRange.AddDays(liCorrectionDirection * 14);
				break;
			case eDashboardTimeSpan.OneMonth:
				ltDateTimeEndRange = ltDateTimeEndRange.AddMonths(liCorrectionDirection);
				break;
			case eDashboardTimeSpan.TwoMonths:
				ltDateTimeEndRange = ltDateTimeEndRange.AddMonths(liCorrectionDirection * 2);
				break;
			case eDashboardTimeSpan.ThreeMonths:
				ltDateTimeEndRange = ltDateTimeEndRange.AddMonths(liCorrectionDirection * 3);
				break;
			case eDashboardTimeSpan.SixMonths:
				ltDateTimeEndRange = ltDateTimeEndRange.AddMonths(liCorrectionDirection * 6);
				break;
			case eDashboardTimeSpan.OneYear:
				ltDateTimeEndRange = ltDateTimeEndRange.AddYears(liCorrectionDirection);
				break;
			default:
				ltDateTimeEndRange = ltDateTimeEndRange.AddDays(liCorrectionDirection * 7);
				break;
			}

			return ltDateTimeEndRange;
		}

		/// <summary>
		/// Divides the input by 86400 with integer division, then picks the preset whose day count
		/// matches the quotient. Counts 1 to 7 must match exactly; the longer presets accept bands,
		/// so 30 gives OneMonth and 60 gives TwoMonths.
		/// </summary>
		public static eTimeSpan ConvertTicksToTimeSpan(long plTicksDaysDiff) {
			var liDaysDiff = Convert.ToInt32(plTicksDaysDiff / 86400L);

			if (liDaysDiff == 1) {
				return eTimeSpan.OneDay;
			}

			if (liDaysDiff == 2) {
				return eTimeSpan.TwoDays;
			}

			if (liDaysDiff == 3) {
				return eTimeSpan.ThreeDays;
			}

			if (liDaysDiff == 4) {
				return eTimeSpan.FourDays;
			}

			if (liDaysDiff == 5) {
				return eTimeSpan.FiveDays;
			}

			if (liDaysDiff == 6) {
				return eTimeSpan.SixDays;
			}

			if (liDaysDiff == 7) {
				return eTimeSpan.SevenDays;
			}

			// The bands leave gaps: a quotient of 0, 8 to 11 or 40 matches no test and falls
			// through to OneYear.
			if (liDaysDiff > 11 && liDaysDiff < 16) {
				return eTimeSpan.TwoWeeks;
			}

			if (liDaysDiff > 25 && liDaysDiff < 33) {
				return eTimeSpan.OneMonth;
			}

			if (liDaysDiff > 50 && liDaysDiff < 70) {
				return eTimeSpan.TwoMonths;
			}

			if (liDaysDiff > 85 && liDaysDiff < 95) {
				return eTimeSpan.ThreeMonths;
			}

			if (liDaysDiff > 170 && liDaysDiff < 185) {
				return eTimeSpan.SixMonths;
			}

			if (liDaysDiff > 340) {
				return eTimeSpan.OneYear;
			}

			return eTimeSpan.OneYear;
		}
	}

	public class cDateFromChangedArgs : EventArgs {
		public DateTime OldValue { get; set; }

		public DateTime NewValue { get; set; }
	}

	public class cDateToChangedArgs : EventArgs {
		public DateTime OldValue { get; set; }

		public DateTime NewValue { get; set; }
	}

	/// <summary>
	/// Bundles both edge changes for one notification; the Timespan setter and SetDateToNow raise
	/// it with both members left null, so handlers must not assume they are set.
	/// </summary>
	public class cDateRangeChangedArgs : EventArgs {
		public cDateFromChangedArgs DateFromArgs { get; set; }

		public cDateToChangedArgs DateToArgs { get; set; }
	}
}
