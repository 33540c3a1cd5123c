/*
 * Converts the bound ePatientSettingsViews value to a bool that is true when it matches the enum
 * name given as ConverterParameter. This lets each element bound with its own parameter show
 * whether its section is active. The comparison uses the enum's ToString text, and AddPatient is
 * treated as EditPatientData. The result is a bool, not a Visibility value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;

namespace Valrolin.mylife.Client.CommonUI.Views.Converters
{
    public class PatientSettingsVisibilityConverter : IValueConverter
    {
        public object Convert(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            // The parameter must be non-null, because ToString is called on it. The value must be
            // a boxed ePatientSettingsViews, because unboxing a null or any other type throws.
            String lsEnumName = poParameter.ToString();
            ePatientSettingsViews loCurrentSetting = ((ePatientSettingsViews)poValue);

            if (loCurrentSetting == ePatientSettingsViews.EditBloodGlucoseSettings)
            {
                if (lsEnumName.Equals(ePatientSettingsViews.EditBloodGlucoseSettings.ToString()))
                {
                    return true;
                }

                return false;
            }
            else if (loCurrentSetting == ePatientSettingsViews.EditPatientData || loCurrentSetting == ePatientSettingsViews.AddPatient)
            {
                if (lsEnumName.Equals(ePatientSettingsViews.EditPatientData.ToString()))
                {
                    return true;
                }

                return false;
            }
            else if (loCurrentSetting == ePatientSettingsViews.EditPatientTherapy)
            {
                if (lsEnumName.Equals(ePatientSettingsViews.EditPatientTherapy.ToString()))
                {
                    return true;
                }

                return false;
            }
            else if (loCurrentSetting == ePatientSettingsViews.Overall)
            {
                if (lsEnumName.Equals(ePatientSettingsViews.Overall.ToString()))
                {
                    return true;
                }

                return false;
            }
            else if (loCurrentSetting == ePatientSettingsViews.PatientList)
            {
                if (lsEnumName.Equals(ePatientSettingsViews.PatientList.ToString()))
                {
                    return true;
                }

                return false;
            }

            // Any value outside the five checked above yields false for every parameter.
            return false;
        }

        /// <summary>
        /// Returns the parameter cast to the enum, so the parameter must be a boxed
        /// ePatientSettingsViews. A string parameter fails the cast.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (ePatientSettingsViews)parameter;
        }
    }
}
