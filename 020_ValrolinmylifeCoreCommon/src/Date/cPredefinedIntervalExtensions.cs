/*
 * Helpers over ePredefinedDateInterval. AsPeriod maps each interval to a NodaTime Period, and
 * GetTranslation looks up its display text. EnumToList lists the members of any enum. Several
 * intervals share a length, and every member not named in AsPeriod falls back to one day.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using NodaTime;
using Valrolin.mylife.Core.AppLanguage;

#endregion

namespace Valrolin.mylife.Core.Common.Date
{
    public static class cPredefinedIntervalExtensions
    {
        /// <summary>
        /// All members of the enum in declaration order.
        /// </summary>
        public static List<T> EnumToList<T>()
        {
            // T must be an enum type, otherwise GetValues throws an ArgumentException. The values
            // come sorted by their underlying number.
            return Enum.GetValues(typeof(T)).Cast<T>().ToList();
        }

        /// <summary>
        /// The length of the interval.
        /// </summary>
        public static Period AsPeriod(this ePredefinedDateInterval peInterval)
        {
            switch (peInterval)
            {
                case ePredefinedDateInterval.WholeWeek:
                case ePredefinedDateInterval.SevenDays:
                    return Period.FromDays(7);
                case ePredefinedDateInterval.TwoWeeks:
                    return Period.FromDays(14);
                case ePredefinedDateInterval.WholeMonth:
                case ePredefinedDateInterval.OneMonth:
                    // A calendar month, not a fixed day count. NodaTime clamps to the month's end,
                    // so Jan 31 plus one month is Feb 28 or 29.
                    return Period.FromMonths(1);
                case ePredefinedDateInterval.TwoMonths:
                    return Period.FromMonths(2);
                case ePredefinedDateInterval.ThreeMonths:
                    return Period.FromMonths(3);
                case ePredefinedDateInterval.SixMonths:
                    return Period.FromMonths(6);
                case ePredefinedDateInterval.OneYear:
                    return Period.FromYears(1);
                case ePredefinedDateInterval.PeriodIsGreaterThanAYear:
                    // Anything longer than a year is treated as two years.
                    return Period.FromYears(2);
                default:
                    // Today, Yesterday and WholeDay end up here.
                    return Period.FromDays(1);
            }
        }

        /// <summary>
        /// The translated name of the interval.
        /// </summary>
        public static string GetTranslation(this ePredefinedDateInterval peInterval)
        {
            switch (peInterval)
            {
                // WholeDay and WholeWeek use the keys AllDay and AllWeek rather than their own
                // names.
                case ePredefinedDateInterval.WholeDay:
                    return MylifeTranslationDesigner.GetString("AllDay");
                case ePredefinedDateInterval.WholeWeek:
                    return MylifeTranslationDesigner.GetString("AllWeek");
                default:
                    // Other members use their enum name as the key; for example, SevenDays looks
                    // up "SevenDays", so renaming a member changes its key.
                    return MylifeTranslationDesigner.GetString(peInterval.ToString());
            }
        }
    }
}
