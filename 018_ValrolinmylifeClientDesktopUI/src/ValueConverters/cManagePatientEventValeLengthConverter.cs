/*
 * Binding converter that yields 165 for a null or blank value and 100 otherwise; ConvertBack
 * throws, so it works only in one-way bindings.
 */
using System;
using System.Windows.Data;

namespace Valrolin.mylife.Client.DesktopUI.ValueConverters;

public class cManagePatientEventValeLengthConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            return 165;

        return 100;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
