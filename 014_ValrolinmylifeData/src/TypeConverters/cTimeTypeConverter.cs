using NodaTime;

namespace Valrolin.mylife.Data.TypeConverters
{
    /// <summary>
    /// Class to convert LocalTime to long int and ice versa
    /// All enums are not supported for the crypto layer, so enums must be converted to numeric values and vice versa.
    /// </summary>
    public class cTimeTypeConverter : ITypeConverter
    {
        /// <summary>
        /// ToLongInt
        /// </summary>
        /// <param name="pLocalTime"></param>
        /// <returns></returns>
        public long ToLongInt(LocalTime pLocalTime)
        {
            // Stores ticks since midnight; a tick is 100 ns, so 01:00 is stored as 36,000,000,000.
            return pLocalTime.TickOfDay;
        }

        /// <summary>
        /// ToLocalTimeType
        /// </summary>
        /// <param name="pValue"></param>
        /// <returns></returns>
        public LocalTime ToLocalTimeType(long pValue)
        {
            LocalTime oTime = new LocalTime();
            // The default LocalTime is midnight, so adding the ticks rebuilds the time; NodaTime
            // wraps values of a day or more around midnight.
            return oTime.PlusTicks(pValue);
        }
    }
}
