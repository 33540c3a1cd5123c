/*
 * Casts between int and eDiabetesType without a range check and takes display text from the enum's
 * GetTranslation. The int overload converts the number before it delegates to the enum overload.
 */
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Data.TypeConverters
{
    public class cDiabetesTypeConverter : ITypeConverter
    {
        public eDiabetesType ToDiabetesType(int pValue)
        {
            return (eDiabetesType)pValue;
        }

        public int ToInt(eDiabetesType pDiabetesType)
        {
            return (int)pDiabetesType;
        }
        
        public string GetTranslation(eDiabetesType peDiabetesType)
        {
            return peDiabetesType.GetTranslation();
        }

        public string GetTranslation(int piDiabetesType)
        {
            return GetTranslation(ToDiabetesType(piDiabetesType));
        }
    }
}
