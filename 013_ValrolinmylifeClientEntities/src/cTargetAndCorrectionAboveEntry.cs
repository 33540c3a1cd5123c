/*
 * Holds one entry of a time-of-day schedule pairing a blood glucose Target with a CorrectionAbove
 * blood glucose value; the single constructor sets all three values, and each stays settable.
 */
using NodaTime;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Entities
{
	public class cTargetAndCorrectionAboveEntry
	{
		public cTargetAndCorrectionAboveEntry(LocalTime poTime, sBloodGlucose poTarget, sBloodGlucose poCorrectionAbove)
		{
			Time = poTime;
			Target = poTarget;
			CorrectionAbove = poCorrectionAbove;
		}

		public LocalTime Time { get; set; }

		public sBloodGlucose Target { get; set; }

		public sBloodGlucose CorrectionAbove { get; set; }
	}
}
