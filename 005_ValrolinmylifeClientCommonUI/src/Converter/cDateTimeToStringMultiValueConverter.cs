/*
 * One-way multi-binding converter that shows a single date, the first value, in short form using
 * the formatting object passed as the second value. It returns an empty string when the date is
 * absent.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using NodaTime;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.CommonUI.Converter
{
    public class cDateTimeToStringMultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] poValues, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            DateTime? ldtDateTime = poValues[0] as DateTime?;
            // This is a direct cast, so a second value of another type throws, while null passes
            // through to the empty-string check.
            var loFormatting = (iFormatting)poValues[1];

            if (!ldtDateTime.HasValue || !ldtDateTime.HasValue || loFormatting == null) { return ""; }

            var ldUtcDate = new LocalDate(ldtDateTime.Value.Year, ldtDateTime.Value.Month, ldtDateTime.Value.Day);
            var lsDateFromString = loFormatting.GetShortDate(ldUtcDate);

            return lsDateFromString;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
