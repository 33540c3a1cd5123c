/*
 * Classifies a blood glucose value against a patient profile's thresholds and tests a tick of the
 * day against the profile's named time ranges. The glucose checks split the scale into bands:
 * below hypo, from hypo up to the lower target, within the target, above the upper target up to
 * hyper, and above hyper. When hypo, lower target, upper target and hyper are in ascending order,
 * each value falls into exactly one band. Every time check goes through TestRange.
 */
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Entities.Extensions
{
	public static class cPatientProfileExtensions
	{
		public static bool BgIsAboveTargetRange(this cPatientProfile poSelf, sBloodGlucose poBgValue)
		{
			return poBgValue > poSelf.GlucoseTargetUpper && poBgValue <= poSelf.GlucoseHyper;
		}

		public static bool IsHyperBgValue(this cPatientProfile poSelf, sBloodGlucose poBgValue)
		{
			return poBgValue > poSelf.GlucoseHyper;
		}

		public static bool IsHypoBGValue(this cPatientProfile poSelf, sBloodGlucose poBgValue)
		{
			return poBgValue < poSelf.GlucoseHypo;
		}
		
		public static bool BgIsInTargetRange(this cPatientProfile poSelf, sBloodGlucose poBgValue)
		{
			return poBgValue >= poSelf.GlucoseTargetLower && poBgValue <= poSelf.GlucoseTargetUpper;
		}

		public static bool BgIsBellowTargetRange(this cPatientProfile poSelf, sBloodGlucose poBgValue)
		{
			return poBgValue < poSelf.GlucoseTargetLower && poBgValue >= poSelf.GlucoseHypo;
		}

		public static bool IsInNightTime(this cPatientProfile poSelf, long plTickOfDay)
		{
			return TestRange(plTickOfDay, poSelf.NightTimeRangeFrom, poSelf.NightTimeRangeTo);
		}

		public static bool IsBeforeBreakfast(this cPatientProfile poSelf, long plTickOfDay)
		{
			return TestRange(plTickOfDay, poSelf.BeforeBreakfastTimeRangeFrom, poSelf.BeforeBreakfastTimeRangeTo);
		}

		public static bool IsAfterBreakfast(this cPatientProfile poSelf, long plTickOfDay)
		{
			return TestRange(plTickOfDay, poSelf.AfterBreakfastTimeRangeFrom, poSelf.AfterBreakfastTimeRangeTo);
		}

		public static bool IsBeforeLunch(this cPatientProfile poSelf, long plTickOfDay)
		{
			return TestRange(plTickOfDay, poSelf.BeforeLunchTimeRangeFrom, poSelf.BeforeLunchTimeRangeTo);
		}

		public static bool IsAfterLunch(this cPatientProfile poSelf, long plTickOfDay)
		{
			return TestRange(plTickOfDay, poSelf.AfterLunchTimeRangeFrom, poSelf.AfterLunchTimeRangeTo);
		}

		public static bool IsBeforeDinner(this cPatientProfile poSelf, long plTickOfDay)
		{
			return TestRange(plTickOfDay, poSelf.BeforeDinnerTimeRangeFrom, poSelf.BeforeDinnerTimeRangeTo);
		}

		public static bool IsAfterDinner(this cPatientProfile poSelf, long plTickOfDay)
		{
			return TestRange(plTickOfDay, poSelf.AfterDinnerTimeRangeFrom, poSelf.AfterDinnerTimeRangeTo);
		}

		/// <summary>
		/// plNumberToCheck must use the same unit as NodaTime's LocalTime.TickOfDay. Both ends are
		/// inclusive. When the lower end is later than the upper, the range wraps midnight; for
		/// example, 22:00 to 06:00 includes 23:00 and 05:00 but not 12:00. Equal ends match only
		/// that one tick.
		/// </summary>
		private static bool TestRange(long plNumberToCheck, NodaTime.LocalTime pdtLower, NodaTime.LocalTime pdtUpper)
		{
			var llLower = pdtLower.TickOfDay;
			var llUpper = pdtUpper.TickOfDay;

			if (llLower <= llUpper)
			{
				return (plNumberToCheck >= llLower && plNumberToCheck <= llUpper);
			}
			else
			{
				return (plNumberToCheck >= llLower || plNumberToCheck <= llUpper);
			}
		}
	}
}
