using NodaTime;
using System;
using System.Collections.Generic;

using Valrolin.mylife.Client.Charts.Charts.Models;
using Dorbetia.UI.SvgCharts.Helper;

namespace Valrolin.mylife.Client.Charts.Charts.Helper
{
    /// <summary>
    /// Works out which calendar days a day-by-day chart shows and the weekday offset of its first
    /// day, from the chart's DateFrom and DateTo.
    /// </summary>
    internal class DayByDayDataProvider
    {
        private cMylifeChartData ChartData { get; }

        public DayByDayDataProvider(cMylifeChartData chartData)
        {
            ChartData = chartData ?? throw new ArgumentNullException("cMylifeChartData may not be null");
        }

        /// <summary>
        /// Returns one item per day from the chosen start day through DateTo; time of day is
        /// dropped, so the last day is always included.
        /// </summary>
        public List<cDayChartItem> GetDayChartItems()
        {
            DateTime startDate = ChartData.DateFrom.Date;
            DateTime endDate = ChartData.DateTo.Date;

            var endDateNextDay = endDate.AddDays(1);

            DateTime startDay;

            // Case 1: There are logs for less than 21 days
            if (startDate.AddDays(21).Ticks > endDateNextDay.Ticks)
            {
                startDay = new DateTime(startDate.Year, startDate.Month, startDate.Day);
            }
            // Case 2: There are logs for more than 21 days:
            else
            {
                const long daysInWeek = 7;
                const long threeWeeks = daysInWeek * 3;

                // Steps back past the current partial week plus one day. With DateTo on a
                // Wednesday the offset is 2, giving the Sunday three days earlier.
                var startDateOfLast3Weeks = ChartData.DateTo.AddDays(-(GetOffsetFromWeekDay(ChartData.DateTo.DayOfWeek) + 1));

                // if start day is in last 3 weeks, then we start at the start day
                if (ChartData.DateFrom.AddDays(threeWeeks) > startDateOfLast3Weeks)
                {
                    startDay = new DateTime(startDate.Year, startDate.Month, startDate.Day);
                }
                // if start day is not one of last three weeks, then we start from for initial 3 full weeks
                else
                {
                    // Weekday offset of the day after DateTo, where Monday is 0; the start is then
                    // moved back by this many days plus three weeks.
                    var dayOfWeek = GetOffsetFromWeekDay(endDateNextDay.DayOfWeek);

                    // if end day is a Sunday, then four full weeks are the offset
                    if (dayOfWeek == 0) startDay = endDateNextDay.AddDays((threeWeeks + daysInWeek) * -1);
                    else startDay = (endDateNextDay.AddDays((threeWeeks * -1) - GetOffsetFromWeekDay(endDateNextDay.DayOfWeek)));
                }
            }
            // The exclusive end is the day after DateTo, so the range is half-open.
            return BuildListOfDayChartItems(startDay, endDateNextDay);
        }

        /// <summary>
        /// Weekday offset of the first shown day, where Monday is 0; it is 0 when the chart starts
        /// on a Monday or spans 27 days or more.
        /// </summary>
        public long GetDayOffset()
        {
            var dayOfWeek = ChartData.DateFrom.DayOfWeek;

            // Case 1: There are logs for less than 21 days
            if (ChartData.DateFrom.AddDays(21).Ticks > ChartData.DateTo.Ticks)
            {
                return GetOffsetFromWeekDay(dayOfWeek);
            }
            // Case 2: There are logs for more than 21 days:
            else
            {
                // if there are logs for more than 27 days, there will be no offset
                if (ChartData.DateFrom.AddDays(27).Ticks > ChartData.DateTo.Ticks)
                {
                    const long daysPerWeek = 7;
                    var dateOfLastThreeWeeks = ChartData.DateTo.AddDays(-(GetOffsetFromWeekDay(ChartData.DateTo.DayOfWeek) + 1));

                    // applied only if patient has logs in threeWeeks and last week
                    if (ChartData.DateFrom.AddDays(21) > dateOfLastThreeWeeks)
                    {
                        var dayOfWeekOfStartDate = GetOffsetFromWeekDay(ChartData.DateFrom.DayOfWeek);

                        // The offset is always 0..6, so the modulo leaves it unchanged.
                        return dayOfWeekOfStartDate %= daysPerWeek;
                    }
                    
                    return 0;
                }
                
                return 0;
            }


        }

        private List<cDayChartItem> BuildListOfDayChartItems(DateTime poFrom, DateTime poTo)
        {
            var returnValue = new List<cDayChartItem>();

            var viconLogDate = new DateTime(poFrom.Year, poFrom.Month, poFrom.Day);

            // Stops before poTo minus one day plus one minute, so poTo's own day is never emitted.
            while (viconLogDate < poTo.AddMinutes(1).AddDays(-1))
            {
                // The label is taken from the local date, while the item key is the Unix time of
                // the raw midnight value.
                var localDate = ChartData.DateTimeService.DateTimeToLocalDate(viconLogDate);

                var dayChartItem = new cDayChartItem
                {
                    date = viconLogDate.ToUnixTime(),
                    dateLabel = ChartData.Formatting.GetShortDate(localDate),
                    dayLabel = ChartData.Formatting.GetDayOfWeek(localDate),
                };
                returnValue.Add(dayChartItem);

                viconLogDate = viconLogDate.AddDays(1);
            }

            return returnValue;
        }

        /// <summary>
        /// Monday-first weekday index, from 0 for Monday to 6 for Sunday.
        /// </summary>
        private long GetOffsetFromWeekDay(DayOfWeek poDayOfWeek)
        {
            switch (poDayOfWeek)
            {
                case DayOfWeek.Monday: return 0;
                case DayOfWeek.Tuesday: return 1;
                case DayOfWeek.Wednesday: return 2;
                case DayOfWeek.Thursday: return 3;
                case DayOfWeek.Friday: return 4;
                case DayOfWeek.Saturday: return 5;
                case DayOfWeek.Sunday: return 6;
                default: return 0;
            }
        }
    }
}
