/*
 * Holds one entry of a time-of-day carbohydrate ratio schedule, pairing a LocalTime with an
 * sNutrition value; the hour-and-minute constructor builds the LocalTime and delegates.
 */
using NodaTime;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Entities
{
	public class cICRatioEntry
	{
		public cICRatioEntry(int piHour, int piMinute, sNutrition poNutrition) :
			this(new LocalTime(piHour, piMinute), poNutrition)
		{

		}

		public cICRatioEntry(LocalTime poTime, sNutrition poNutrition)
		{
			Time = poTime;
			Nutrition = poNutrition;
		}

		public LocalTime  Time      { get; set; }

		public sNutrition Nutrition { get; set; }
	}
}
