/*
 * Extension method that converts a DateTime to whole seconds since the Unix epoch.
 */
using System;

namespace Dorbetia.UI.SvgCharts.Helper
{
    public static class cDateTimeHelper
    {
        private static Int64 moUnixTicks = (new DateTime(1970, 1, 1)).Ticks;
        public static Int64 ToUnixTime(this DateTime poDateTime)
        {
            // The value is converted to UTC first. Ticks are 100 ns, so dividing by 10,000,000
            // gives seconds, truncated toward zero.
            return (poDateTime.ToUniversalTime().Ticks - moUnixTicks) / 10000000L;
        }
    }
}
