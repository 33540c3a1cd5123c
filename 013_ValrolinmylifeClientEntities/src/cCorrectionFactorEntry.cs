/*
 * Holds one entry of a time-of-day correction factor schedule, pairing a LocalTime with a blood
 * glucose ratio; the hour-and-minute constructor builds the LocalTime and delegates to the other
 * constructor.
 */
using NodaTime;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Entities
{
	public class cCorrectionFactorEntry
	{
		public cCorrectionFactorEntry(int piHour, int piMinute, sBloodGlucose poRatio) :
			this(new LocalTime(piHour, piMinute), poRatio)
		{

		}

		public cCorrectionFactorEntry(LocalTime poTime, sBloodGlucose pRatio)
		{
			Time = poTime;
			Ratio = pRatio;
		}

		public LocalTime Time { get; set; }

		public sBloodGlucose Ratio { get; set; }
	}
}
