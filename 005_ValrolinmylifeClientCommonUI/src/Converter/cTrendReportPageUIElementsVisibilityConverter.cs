/*
 * Multi-binding converter that shows an element only when a patient with a non-empty id is
 * selected and the current page is the trend report page.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;

namespace Valrolin.mylife.Client.CommonUI.Converter
{
    public class cTrendReportPageUIElementsVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] parrValues, Type poTargetType, object poParameter, CultureInfo poCultureInfo)
        {
            // Exactly two values are needed. Wrong input or no patient gives Hidden, which keeps
            // layout space, while a patient on another page gives Collapsed, which removes it.
            if ( parrValues == null || parrValues.Length != 2)
                return Visibility.Hidden;
            if (!(parrValues[0] is cPatientPresenter lPatientPresenter) || lPatientPresenter.PatientId ==  Guid.Empty)
                return Visibility.Hidden;

            if (parrValues[1] is cTrendReportPage)
                return Visibility.Visible;
            return Visibility.Collapsed;           
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
