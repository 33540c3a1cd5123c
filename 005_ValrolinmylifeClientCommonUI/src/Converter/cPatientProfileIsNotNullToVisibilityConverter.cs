namespace Valrolin.mylife.Client.CommonUI.Converter
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Shows an element only when the bound patient profile belongs to a patient. The test is on
    /// PatientId, not on the profile's own identity.
    /// </summary>
    public class cPatientProfileIsNotNullToVisibilityConverter : IValueConverter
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
        ///     Converts a patient profile to a visibility. If the patient profile is null or patient profile.id is empty, then
        ///     visibility.Hidden is returned,
        ///     otherwise visibility.Visible is returned.
        /// </remarks>
        public object Convert(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            Entities.cPatientProfile patientProfile = poValue as Entities.cPatientProfile;

            // Any value that is not a cPatientProfile gives Hidden, which still reserves layout
            // space.
            if (patientProfile == null || patientProfile.PatientId == Guid.Empty)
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
