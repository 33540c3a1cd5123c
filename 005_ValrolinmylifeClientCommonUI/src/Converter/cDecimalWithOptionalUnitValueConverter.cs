/*
 * Formats a decimal through the supplied formatting rule and appends a unit when one is given. The
 * multi-value Convert takes the number, the formatting object and an optional third unit string. A
 * single-value Convert overload just joins the value and the parameter with a space.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.CommonUI.Converter
{
    public class cDecimalWithOptionalUnitValueConverter : IMultiValueConverter
    {
        public object Convert(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            return (poValue?.ToString()) + " " + (poParameter?.ToString());
        }

        public object Convert(object[] poValues, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            decimal llValue;
            var lsUnit = "";
            var lsResult = "";


            llValue = (decimal)poValues[0];
            var loFormattingRule = (iFormatting)poValues[1];
            // Any third value is cast to string, and a blank unit adds nothing; e.g. 2.5 with "U"
            // gives the formatted number, a space and U.
            if (poValues.Length > 2)
                lsUnit = (string)poValues[2];

            lsResult = loFormattingRule.GetFormattedDecimal(llValue);

            if (!string.IsNullOrWhiteSpace(lsUnit))
                lsResult = lsResult + " " + lsUnit;

            return lsResult;
        }

        public object ConvertBack(
            object poValue,
            Type poTargetType,
            object poParameter,
            CultureInfo poCulture)
        {
            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
