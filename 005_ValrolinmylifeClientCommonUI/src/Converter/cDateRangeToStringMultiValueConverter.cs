/*
 * One-way multi-binding converter that renders the selected date range as "from - to" in short
 * date form. It expects the selected-date service model as the first value and a formatting object
 * as the second. It returns an empty string if either is missing or if either end of the range is
 * unset.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using NodaTime;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.CommonUI.Converter
{
    public class cDateRangeToStringMultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] poValues, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            var loSelectedDate = poValues[0] as SelectedDateServiceModel;  
            var loFormatting = poValues[1] as iFormatting;

            if (loSelectedDate == null || !loSelectedDate.DateFrom.HasValue || !loSelectedDate.DateTo.HasValue || loFormatting == null)
                return "";

            // Only year, month and day are kept, so any time of day on the DateTime is dropped
            // before it is formatted as a NodaTime LocalDate.
            var loDateFrom =
                new LocalDate(loSelectedDate.DateFrom.Value.Year,
                    loSelectedDate.DateFrom.Value.Month,
                    loSelectedDate.DateFrom.Value.Day);

            var loDateTo =
            new LocalDate(loSelectedDate.DateTo.Value.Year,
                loSelectedDate.DateTo.Value.Month,
                loSelectedDate.DateTo.Value.Day);

            var lsDateFromString = loFormatting.GetShortDate(loDateFrom);
            var lsDateToString = loFormatting.GetShortDate(loDateTo);

            return lsDateFromString + " - " + lsDateToString;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
