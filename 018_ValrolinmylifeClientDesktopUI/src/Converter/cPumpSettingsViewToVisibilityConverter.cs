/*
 * Shows or collapses parts of the pump settings page by comparing the selected view with the
 * converter parameter, which is given as the view's name.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;

namespace Valrolin.mylife.Client.DesktopUI.Converter
{
    public class cPumpSettingsViewToVisibilityConverter : IValueConverter
    {
        public object Convert(object poValue, Type poTargetType, object poParameter, System.Globalization.CultureInfo poCulture)
        {
            // A null view collapses every element.
            if (poValue == null)
                return Visibility.Collapsed;

            // A non-null value of any other type makes this cast throw.
            var loPumpSettingsView = (PumpSettingsView)poValue;

            if (loPumpSettingsView == PumpSettingsView.Current)
            {
                // The "boluscalc" parameter marks content shown with the current settings; it
                // stays hidden in Comparison.
                if (poParameter.ToString().Equals(PumpSettingsView.Current.ToString()) ||
                    poParameter.ToString().Equals("boluscalc"))
                    return Visibility.Visible;

                // Collapsed elements take no layout space, unlike Hidden ones.
                return Visibility.Collapsed;
            }

            if (loPumpSettingsView == PumpSettingsView.Comparison)
            {
                // Example: with Comparison selected, parameter "Comparison" is visible while
                // "Current" and "boluscalc" collapse.
                if (poParameter.ToString().Equals(PumpSettingsView.Comparison.ToString()))
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }

            // Views other than Current and Comparison collapse every element.
            return Visibility.Collapsed;
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
