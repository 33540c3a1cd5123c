namespace Valrolin.mylife.Client.CommonUI.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    using NodaTime;

    using Valrolin.mylife.Core.Common.Tools;
    using Valrolin.mylife.Core.Logging;

    /// <summary>
    /// Formats a NodaTime LocalDate as a short date through the formatting service at index 1.
    /// </summary>
    public class cLocalDateToFormattedDateMultiValueConverter : IMultiValueConverter
    {
        #region Implemented Interfaces

        #region IMultiValueConverter

        /// <summary>
        /// Converts a LocalDate to culture formatted string.
        /// </summary>
        ///
        /// <param name="poValues">
        /// values[0] must contain the Localdate to be converted
        /// values[1] must contain the interface to the Formatting provider 
        /// </param>
        ///
        /// <param name="poTargetType"> Type of the target property. </param>
        /// <param name="poParameter">  Not used or null </param>
        /// <param name="poCulture">    Not used or null </param>
        /// <returns>
        /// String containing the shortdate, otherwise an empty string.
        /// </returns>
        public object Convert(object[] parrValues, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            // Any failure shows as empty text instead of an error. This covers an unset value, a
            // null value or a wrong type at either index.
            try
            {
                LocalDate localDate = (LocalDate)parrValues[0];
                iFormatting iFormatting = (iFormatting)parrValues[1]; 

                return iFormatting.GetShortDate(localDate);
            }
            catch (Exception e)
            {
                return "";
            }
        }

        public object[] ConvertBack(object poValue, Type[] poTargetTypes, object poParameter, CultureInfo poCulture)
        {
            throw new NotImplementedException();
        }

        #endregion

        #endregion
    }
}
