/*
 * Converts an eSettingsViews value to a bool so each settings view shows only when selected.
 * Convert returns true when the converter parameter's text equals the bound value's name: value
 * Dashboard with parameter "Dashboard" gives true, and any other pair gives false.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
   public  class cSettingsViewVisibilityConverter : IValueConverter
    {
        public object Convert(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            string lsOption = poParameter.ToString();
            var lvCast = (eSettingsViews)poValue;
            if (lvCast == eSettingsViews.General)
            {
                return lsOption.Equals(eSettingsViews.General.ToString()) ? true : false;
            }
            else if (lvCast == eSettingsViews.Dashboard)
            {
                return lsOption.Equals(eSettingsViews.Dashboard.ToString()) ? true : false;
            }
            else if (lvCast == eSettingsViews.BloodGlucose)
            {
                return lsOption.Equals(eSettingsViews.BloodGlucose.ToString()) ? true : false;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Ignores the bound value and returns the parameter cast to ePatientSettingsViews, a
            // different enum from the one Convert reads.
            return (ePatientSettingsViews)parameter;
        }
    }
}
