/*
 * Stores genders as integers by cast and gets display text from the enum's GetTranslation. The
 * integer overload casts first and then delegates to the enum overload.
 */
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Data.TypeConverters
{
    public class cGenderTypeConverter : ITypeConverter
    {
        public int ToInt(eGender pGender)
        {
            return (int)pGender;
        }

        public eGender ToGenderType(int pValue)
        {
            return (eGender)pValue;
        }

        public string GetTranslation(int piValue)
        {
            return this.GetTranslation(this.ToGenderType(piValue));
        }

        public string GetTranslation(eGender peGender)
        {
            return peGender.GetTranslation();
        }
    }
}
