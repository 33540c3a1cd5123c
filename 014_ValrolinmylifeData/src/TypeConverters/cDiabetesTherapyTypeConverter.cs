/*
 * Maps diabetes therapy types to and from their int form by plain casts, and gets their display
 * text from the enum's GetTranslation extension. The int overload casts first, so an undefined
 * number is passed on unchecked.
 */
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Data.TypeConverters
{
    public class cDiabetesTherapyTypeConverter : ITypeConverter
    {
        public eDiabetesTherapyType ToDiabetesTherapyType(int pValue)
        {
            return (eDiabetesTherapyType)pValue;
        }

        public int ToInt(eDiabetesTherapyType pTherapyType)
        {
            return (int)pTherapyType;
        }

        public string GetTranslation(int piTherapyType)
        {
            return GetTranslation(ToDiabetesTherapyType(piTherapyType));
        }

        public string GetTranslation(eDiabetesTherapyType peTherapyType)
        {
            return peTherapyType.GetTranslation();
        }
    }
}
