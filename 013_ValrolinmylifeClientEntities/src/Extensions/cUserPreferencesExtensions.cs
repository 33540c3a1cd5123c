/*
 * Classifies a glucose value against the user's AGP targets. The target range excludes both
 * bounds, so a value equal to the upper target counts as neither in nor above.
 */
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Entities.Extensions
{
	public static class cUserPreferencesExtensions
	{
		public static bool IsAboveAGPTargetRange(this cUserPreferences poSelf, sBloodGlucose poBgValue)
		{
			return poBgValue > poSelf.AGPUpperTarget;
		}

		public static bool IsInAGPTargetRange(this cUserPreferences poSelf, sBloodGlucose poBgValue)
		{
			return poBgValue > poSelf.AGPLowerTarget && poBgValue < poSelf.AGPUpperTarget;
		}

		public static bool IsBelowAGPRange(this cUserPreferences poSelf, sBloodGlucose poBgValue)
		{
			// A value equal to the lower target counts as below, and a value of zero never does.
			return poBgValue.AsMmolL > decimal.Zero && poBgValue.AsMgDl > decimal.Zero && poBgValue <= poSelf.AGPLowerTarget;
		}
	}
}
