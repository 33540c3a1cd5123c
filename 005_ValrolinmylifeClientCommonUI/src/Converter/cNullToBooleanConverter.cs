/*
 * Reports whether the bound value is non-null: any object, including an empty string or zero,
 * gives true and only null gives false. ConvertBack throws, so the binding must not write back.
 */
namespace Valrolin.mylife.Client.CommonUI.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class cNullToBooleanConverter : IValueConverter
    {
        #region Implemented Interfaces

        #region IValueConverter

        public object Convert(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            if (poValue != null)
            {
                return true;
            }

            return false;
        }

        public object ConvertBack(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            throw new NotImplementedException();
        }

        #endregion

        #endregion
    }
}
