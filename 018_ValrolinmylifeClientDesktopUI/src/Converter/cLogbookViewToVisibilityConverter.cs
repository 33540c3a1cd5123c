/*
 * Shows one of two panels by logbook view. With the Logbook view, only the element whose parameter
 * is "Logbook" is visible; with any other view, only the one whose parameter is "Chronological".
 * Hidden elements keep their layout space.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;

namespace Valrolin.mylife.Client.DesktopUI.Converter
{
    class cLogbookViewToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var parameterValue = parameter.ToString();
            if ((LogbookView)value == LogbookView.Logbook)
            {
                if (parameterValue.Equals(LogbookView.Logbook.ToString()))
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }

            // Any value other than Logbook is handled as the chronological view.
            if (parameterValue.Equals(LogbookView.Chronological.ToString()))
                return Visibility.Visible;

            return Visibility.Hidden;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
