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
            // Any LogbookView other than Weekly is treated as the month overview, so only two
            // toggle buttons can be driven by this converter.
            var ltParameter = parameter.ToString();
            if ((LogbookView)value == LogbookView.Weekly)
            {
                if (ltParameter.Equals(LogbookView.Weekly.ToString())) 
                    return true;
                return false;
            }

            if (ltParameter.Equals(LogbookView.MonthOverview.ToString())) 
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
                if (loView == LogbookView.Weekly)
                {
                    return LogbookView.Weekly;
                }
                else
                {
                    return LogbookView.MonthOverview;
                }
            }

            //if !lbActive
            if (loView == LogbookView.Weekly)
            {
                return LogbookView.MonthOverview;
            }

            return LogbookView.Weekly;

        }
    }
}
