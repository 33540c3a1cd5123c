using System;
using System.Windows.Data;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;

namespace Valrolin.mylife.Client.DesktopUI.Converter
{
    public class cLogbookViewToBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Converts selected ENUM-Value from Viewmodel to boolean for given xaml togglebutton
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any LogbookView other than Logbook is treated as the chronological view, so only two
            // toggle buttons can be driven by this converter.
            var ltParameter = parameter.ToString();
            if ((LogbookView)value == LogbookView.Logbook)
            {
                if (ltParameter.Equals(LogbookView.Logbook.ToString())) 
                    return true;
                return false;
            }

            if (ltParameter.Equals(LogbookView.Chronological.ToString())) 
                return true;
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unchecking a button selects the other view, so a pair of toggles always leaves
            // exactly one view active.
            bool lbActive = (bool)value;
            // Parameter must be the exact enum member name; anything else makes Enum.Parse throw.
            var loView = (LogbookView)Enum.Parse(typeof(LogbookView), parameter.ToString());

            if (lbActive)
            {
                if (loView == LogbookView.Logbook)
                {
                    return LogbookView.Logbook;
                }
                else
                {
                    return LogbookView.Chronological;
                }
            }

            //if !lbActive
            if (loView == LogbookView.Logbook)
            {
                return LogbookView.Chronological;
            }

            return LogbookView.Logbook;

        }
    }
}
