/*
 * One-way converter that shows a decimal as it is, or the shared empty placeholder when the value
 * is negative; e.g. -1 shows the placeholder.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.CommonUI.Converter
{
    public class cNegativToEmptyConverter : IValueConverter
    {
        public object Convert(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            // Unboxing needs a boxed decimal, so an int or null value throws.
            if ((decimal)poValue < 0)
                return cConstantsPC.EMPTY_PLACEHOLDER;
            return poValue;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
