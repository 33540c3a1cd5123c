/*
 * Passes the NodaTime LocalDate in values[0] to GetDayOfWeek of the iFormatting in values[1] and
 * returns its result; ConvertBack throws.
 */
namespace Valrolin.mylife.Client.CommonUI.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    using NodaTime;

    using Valrolin.mylife.Core.Common.Tools;
    using Valrolin.mylife.Core.Logging;

    public class cLocalDateToDayOfWeekMultiValueConverter : IMultiValueConverter
    {
        #region Implemented Interfaces

        #region IMultiValueConverter

        public object Convert(object[] parrValues, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            // Any failure, such as a missing or wrongly typed value or a null that cannot unbox to
            // LocalDate, gives an empty string instead of an exception.
            try
            {
                LocalDate localDate = (LocalDate)parrValues[0];
                iFormatting iFormatting = (iFormatting)parrValues[1];

                return iFormatting.GetDayOfWeek(localDate);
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
