/*
 * Persists a height as its centimetre decimal, read from AsCentimeters, and rebuilds the value
 * from that number with FromCentimeters.
 */
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Data.TypeConverters
{
    public class cHeightTypeConverter : ITypeConverter
    {
        public decimal ToDecimal(sHeight pHeight)
        {
            return pHeight.AsCentimeters;
        }

        public sHeight ToHeightType(decimal pValue)
        {
            var value = sHeight.FromCentimeters(pValue);

            return value;
        }
    }
}
