/*
 * Maps height units to and from stored integers by plain cast, without checking that the integer
 * names a defined member.
 */
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Data.TypeConverters
{
    public class cHeightUnitConverter
    {
        public eHeightUnit ToHeightUnit(int pValue)
        {
            return (eHeightUnit)pValue;
        }

        public int ToInt(eHeightUnit pHeightUnit)
        {
            return (int)pHeightUnit;
        }
    }
}
