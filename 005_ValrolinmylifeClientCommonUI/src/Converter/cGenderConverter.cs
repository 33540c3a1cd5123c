/*
 * Maps eGender to translated display text and back. Convert shows the unknown value as the
 * translated prompt for choosing; ConvertBack matches text ordinally, so case and spacing must
 * equal the translation exactly.
 */
namespace Valrolin.mylife.Client.CommonUI.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    using Valrolin.mylife.Core.AppLanguage;
    using Valrolin.mylife.Core.Common;

    public class cGenderConverter : IValueConverter
    {
        #region Implemented Interfaces

        #region IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing requires an eGender; other types throw InvalidCastException and undefined
            // enum values reach the default branch.
            switch ((eGender)value)
            {
                case eGender.eUnknown:
                    return MylifeTranslationDesigner.GetString("Choose");
                case eGender.Female:
                    return MylifeTranslationDesigner.GetString("Female");
                case eGender.Male:
                    return MylifeTranslationDesigner.GetString("Male");
                default:
                    throw new ArgumentOutOfRangeException("value", value, "");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string genderText = value as string;

            if (string.CompareOrdinal(genderText, MylifeTranslationDesigner.GetString("Female")) == 0)
            {
                return eGender.Female;
            }

            if (string.CompareOrdinal(genderText, MylifeTranslationDesigner.GetString("Male")) == 0)
            {
                return eGender.Male;
            }

            // Null, the prompt text and any other text all map back to eUnknown, so the prompt
            // round-trips.
            return eGender.eUnknown;
        }

        #endregion

        #endregion
    }
}
