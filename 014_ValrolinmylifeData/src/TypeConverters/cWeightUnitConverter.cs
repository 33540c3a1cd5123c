using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Data.TypeConverters
{
    /// <summary>
    /// Class to convert eWeightUnit To int and vice versa.
    /// All enums are not supported for the crypto layer, so enums must be converted to numeric values and vice versa.
    /// </summary>
    public class cWeightUnitConverter
    {
        /// <summary>
        /// ToWeightUnit
        /// </summary>
        /// <param name="pValue"></param>
        /// <returns></returns>
        public eWeightUnit ToWeightUnit(int pValue)
        {
            // Unknown numbers are not rejected; the cast yields an undefined eWeightUnit value.
            return (eWeightUnit)pValue;
        }

        /// <summary>
        /// ToInt
        /// </summary>
        /// <param name="pWeightUnit"></param>
        /// <returns></returns>
        public int ToInt(eWeightUnit pWeightUnit)
        {
            // The stored number is the enum's underlying value, so reordering eWeightUnit changes
            // the meaning of stored data.
            return (int)pWeightUnit;
        }
    }
}
