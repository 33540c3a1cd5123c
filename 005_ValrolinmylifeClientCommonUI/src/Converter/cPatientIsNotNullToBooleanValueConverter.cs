namespace Valrolin.mylife.Client.CommonUI.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using viewmodel = Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;

    /// <summary>
    /// Tells whether a patient presenter holds a saved patient. An empty Guid counts the same as no
    /// patient at all.
    /// </summary>
    public class cPatientIsNotNullToBooleanValueConverter : IValueConverter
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
        ///     Converts the Patient to boolean. If Patient is null of Patient.Id is an empter guid, then false is returned,
        ///     otherwise true is returned.
        /// </remarks>
        public object Convert(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            viewmodel.cPatientPresenter patientPresenter = poValue as viewmodel.cPatientPresenter;

            // The null check must come first, because the Id test dereferences the presenter. Any
            // value that is not a cPatientPresenter also yields false.
            if (patientPresenter == null || patientPresenter.Patient.Id == Guid.Empty)
            {
                return false;
            }

            return true;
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
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        #endregion
    }
}
