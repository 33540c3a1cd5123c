/*
 * Works out the average number of blood glucose readings per calendar day, counting only days that
 * have at least one reading. Each event's timestamp is turned into a local date through the
 * date-time service, and that date keys a running count. FillResult divides the total number of
 * readings by the number of distinct days and rounds to one decimal, away from zero.
 */
using NodaTime;
using Valrolin.mylife.Client.Entities.Event;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valrolin.mylife.Client.Services.Reports
{
    internal class cAverageBgReadingsPerDayCalculator : iBgCalculator
    {
        private cDateTimeService moDateTimeService;
        private Dictionary<LocalDate, int> mdicDaysInRange;


        public cAverageBgReadingsPerDayCalculator(cDateTimeService poDateTimeService)
        {
            moDateTimeService = poDateTimeService;
            mdicDaysInRange = new Dictionary<LocalDate, int>();
        }

        /// <summary>
        ///     Add a BG-Event and it will be evaluated.
        /// </summary>
        /// <param name="poBgEvent"></param>
        public void ProcessEvent(cEventBg poBgEvent)
        {
            // Grouping uses the local date, so readings on either side of local midnight land on
            // different days.
            var loLocalDate = moDateTimeService.GetAsLocalDateTime(poBgEvent.EventDateTime).Date;
            if (mdicDaysInRange.ContainsKey(loLocalDate))
            {
                mdicDaysInRange[loLocalDate]++;
                return;
            }

            mdicDaysInRange.Add(loLocalDate, 1);
        }


        public void FillResult(cStatisticsResult poResult)
        {
            poResult.BgAverageReadingsPerDay = GetValue();
        }

        private decimal GetValue()
        {
            // With no readings this returns 0 and avoids dividing by zero.
            if (!mdicDaysInRange.Any())
            {
                return 0m;
            }

            // Example: 3 readings on one day and 4 on another give 7 / 2 = 3.5. Days with no
            // readings are not in the dictionary, so they do not pull the average down.
            return Math.Round((decimal)mdicDaysInRange.Values.Sum() / mdicDaysInRange.Count, 1, MidpointRounding.AwayFromZero);
        }

        public void SetLabelTexts(cStatisticsResult poResult)
        {
        }
    }
}
