/*
 * Converts a PumpSettingsView value to a bool, one binding per option. Convert returns true when
 * the parameter's text names the bound value: value Current with parameter "Current" gives true,
 * and with "Comparison" gives false. Any value other than Current counts as Comparison.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    public class PumpSettingsViewToVisibilityConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var lsEnumCast = parameter.ToString();

            if ((PumpSettingsView)value == PumpSettingsView.Current)
            {
                return lsEnumCast.Equals(PumpSettingsView.Current.ToString()) ? true : false;
            }

            return lsEnumCast.Equals(PumpSettingsView.Comparison.ToString()) ? true : false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack casts the parameter to PumpSettingsView directly, so it needs an enum
            // parameter rather than the text Convert accepts; false with Comparison gives Current.
            var lbCast = (bool) value;
            var lvCast = (PumpSettingsView) parameter;

            if (lbCast)
            {
                return lvCast == PumpSettingsView.Current ? PumpSettingsView.Current : PumpSettingsView.Comparison;
            }

            return lvCast == PumpSettingsView.Comparison ? PumpSettingsView.Current : PumpSettingsView.Comparison;
        }
    }
}
