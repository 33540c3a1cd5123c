using NodaTime;

namespace Valrolin.mylife.Core.Common.Time
{
    public static class cLocalTimeExtensions
    {
        /// <summary>
        /// Hour (1 to 12), minute and half of the day of the time on a 12-hour clock: midnight is
        /// 12 am, noon is 12 pm.
        /// </summary>
        public static void GetAmPmFormatParameters(this LocalTime pdtTime, out int piHour, out int piMinute, out bool pbHourIsAm)
        {
            pbHourIsAm = pdtTime.Hour < 12;
            piHour = pdtTime.ClockHourOfHalfDay;
            piMinute = pdtTime.Minute;
        }
    }
}
