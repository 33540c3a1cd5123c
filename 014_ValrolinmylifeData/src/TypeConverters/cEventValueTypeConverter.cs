/*
 * Maps event value types to and from their stored integer by plain cast. Integers that match no
 * member pass through unchanged.
 */
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Data.TypeConverters
{
    public class cEventValueTypeConverter : ITypeConverter
    {
        public eEventValueType ToEventValueType(int pValue)
        {
            return (eEventValueType)pValue;
        }

        public int ToInt(eEventValueType pDiabetesType)
        {
            return (int)pDiabetesType;
        }
    }
}
