/*
 * One-way converter that shows a boolean as the translated On or Off label from the pump setting
 * texts, and shows an empty string for null or any non-boolean value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.CommonUI.Converter
{
    public class cBoolToOnOffConverter : IValueConverter
    {
        public object Convert(object poEnumValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            // A nullable bool that holds null arrives here as null and shows blank.
            if (poEnumValue == null || !(poEnumValue is bool))
                return string.Empty;

            if (((bool)poEnumValue))
                return MylifeTranslationDesigner.GetString("PumpSettingOn");

            return MylifeTranslationDesigner.GetString("PumpSettingOff");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
