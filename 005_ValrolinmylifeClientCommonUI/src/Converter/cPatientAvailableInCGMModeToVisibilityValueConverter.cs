/*
 * One-way converter that shows an element only for a real patient who is not in CGM mode. A
 * missing presenter, the cPatient.Null patient or active CGM mode all hide it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.Entities;

namespace Valrolin.mylife.Client.CommonUI.Converter
{
    public class cPatientAvailableInCGMModeToVisibilityValueConverter : IValueConverter
    {
        /// <summary>
        /// if is in cgm mode the visibility becomes hidden 
        /// </summary>
        public object Convert(object poPatientPresenter, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            var loPatientPresenter = poPatientPresenter as cPatientPresenter;

            // Hidden, unlike Collapsed, keeps the element's layout space reserved in every hidden
            // case.
            if (loPatientPresenter == null || loPatientPresenter.Patient == cPatient.Null)
                return Visibility.Hidden;

            if (loPatientPresenter.IsCGMModeActive())
                return Visibility.Hidden;
            return Visibility.Visible;
        }

        public object ConvertBack(object poValue, Type poTargetTypes, object poParameter, CultureInfo poCulture)
        {
            throw new NotImplementedException();
        }
    }
}
