/*
 * Returns a bool that is false when the bound ePatientSettingsViews is AddPatient or null and true
 * for every other value. Elements can bind to it to react to adding mode. It works one way only,
 * because ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;

namespace Valrolin.mylife.Client.CommonUI.Views.Converters
{
    public class PatientViewIsNotAddingModeValueConverter : IValueConverter
    {
        public Object Convert(Object poValue, Type poTargetType, Object poParameter, CultureInfo poCulture)
        {
            if (poValue == null)
            {
                return false;
            }

            // Unboxing throws if the value is not an ePatientSettingsViews. Null is handled by the
            // earlier check.
            if((ePatientSettingsViews)poValue == ePatientSettingsViews.AddPatient)
            {
                return false;
            }

            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
