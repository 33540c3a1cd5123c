using NodaTime;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Data.TypeConverters
{
    /// <summary>
    /// Class to convert sWeight to decimal and ice versa
    /// All enums are not supported for the crypto layer, so enums must be converted to numeric values and vice versa.
    /// </summary>
    public class cWeightTypeConverter : ITypeConverter
    {
        /// <summary>
        /// ToDecimal
        /// </summary>
        /// <param name="pWeight"></param>
        /// <returns></returns>
        public decimal ToDecimal(sWeight pWeight)
        {
            // Weights are always stored in kilograms whatever the display unit, so ToWeightType
            // can read them back without knowing the unit.
            return pWeight.AsKilograms;
        }

        /// <summary>
        /// ToWeightType
        /// </summary>
        /// <param name="pValue"></param>
        /// <returns></returns>
        public sWeight ToWeightType(decimal pValue)
        {
            // The stored decimal is read as kilograms; this must match ToDecimal.
            return sWeight.FromKilograms(pValue);
        }
    }
}
