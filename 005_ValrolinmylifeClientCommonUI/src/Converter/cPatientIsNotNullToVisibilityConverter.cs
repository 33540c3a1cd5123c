namespace Valrolin.mylife.Client.CommonUI.Converter
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using viewmodel = Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;

    /// <summary>
    /// Shows an element only when a patient presenter holds a patient with a non-empty Id.
    /// </summary>
    public class cPatientIsNotNullToVisibilityConverter : IValueConverter
    {
        #region Implemented Interfaces

        #region IValueConverter

        /// <summary>
        ///     Converts a value.
        /// </summary>
        /// <returns>
        ///     A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <remarks>
        ///     Converts a patient to a visibility. If patient is null or patient.id is empty, then visibility.Hidden is returned,
        ///     otherwise visibility.Visible is returned.
        /// </remarks>
        public object Convert(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            viewmodel.cPatientPresenter patientPresenter = poValue as viewmodel.cPatientPresenter;

            // Hidden rather than Collapsed keeps the element's layout space, so the surrounding
            // layout does not shift when the patient changes.
            if (patientPresenter == null || patientPresenter.Patient.Id == Guid.Empty)
            {
                return Visibility.Hidden;
            }

            return Visibility.Visible;
        }

        /// <summary>
        ///     Converts a value.
        /// </summary>
        /// <returns>
        ///     A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <remarks>Not implemented</remarks>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        #endregion
    }
}
