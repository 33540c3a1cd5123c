/*
 * Turns an enum value into display text by calling a static method named in the converter
 * parameter, written as a type name, a '#' and a method name. The method is looked up with one
 * parameter of the value's exact runtime type, invoked without an instance, and its result is
 * returned unchanged. A null value gives an empty string at once; any failure is logged and also
 * gives an empty string, and ConvertBack throws.
 */
namespace Valrolin.mylife.Client.CommonUI.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    using Valrolin.mylife.Core.Logging;

    public class cEnumTranslationConverter : IValueConverter
    {
        #region Implemented Interfaces

        #region IValueConverter

        public object Convert(object poEnumValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            try
            {
                if (poEnumValue == null)
                {
                    return string.Empty;
                }

                try
                {
                    // Only the first two '#'-separated parts are read; a null parameter or one
                    // without '#' throws here and is caught below.
                    string[] lt = poParameter.ToString().Split('#');
                    string lTypeString = lt[0];
                    string lMethodName = lt[1];

                    Type lType = Type.GetType(lTypeString);

                    object[] larrParams = { poEnumValue };
                    object rResult = lType.GetMethod(lMethodName, new Type[] { poEnumValue.GetType() })
                               .Invoke(null, larrParams);

                    return rResult;
                }
                catch(Exception loException)
                {
                    /* Cannot be fixed by Customer */
                    aLogger.LogException(this, loException);
                    return string.Empty;
                }
            }
            catch (Exception e)
            {
                /* Cannot be fixed by Customer */
                aLogger.LogException(this, e);
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        #endregion
    }
}
