using NodaTime;

namespace Valrolin.mylife.Core.Common.Extensions
{
    public static class cTimeExtensions
    {
        /// <summary>
        /// The time of day from ticks since midnight; a day or more wraps around midnight.
        /// </summary>
        public static LocalTime ToLocalTimeType(this long piTicks)
        {
            return new LocalTime().PlusTicks(piTicks);
        }
    }
}
