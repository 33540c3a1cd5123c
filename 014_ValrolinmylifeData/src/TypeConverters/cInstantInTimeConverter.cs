/*
 * Stores an Instant as a long count of 100-nanosecond ticks since the Unix epoch and restores it
 * exactly. One second equals 10,000,000 ticks.
 */
using NodaTime;

namespace Valrolin.mylife.Data.TypeConverters
{
    public class cInstantInTimeConverter : ITypeConverter
    {
        public long ToLong(Instant pValue)
        {
            return pValue.ToUnixTimeTicks();
        }

        public Instant ToInstant(long pValue)
        {
            return Instant.FromUnixTimeTicks(pValue);
        }
    }
}
