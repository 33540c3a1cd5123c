/*
 * Two-way converter for radio buttons that pick a time format. Each button's parameter names one
 * eTimeFormat value. Convert checks the button whose name matches the current format, and
 * ConvertBack turns a newly checked button back into its format.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Valrolin.mylife.Core.Common.Time;

namespace Valrolin.mylife.Client.CommonUI.Converter
{
    public class cAvailableTimeFormatToBoolConverter : IValueConverter
    {
        public object Convert(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            // The bound value is cast directly, so a null or non-eTimeFormat value throws here,
            // and a null parameter throws on the next line.
            var lTimeFormat = (eTimeFormat)poValue;
            string lsParameter = (poParameter.ToString());

            if (lTimeFormat.ToString() == lsParameter)
                return true;
            return false;
        }

        public object ConvertBack(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            string lsParameter = poParameter.ToString();
            var boolValue = poValue == null ? false : (bool)poValue;

            // An unchecked button, or a null value, leaves the mode alone; the checked button
            // sets it.
            if (boolValue)
            {
                // Only the AmPm name yields AmPm; any other checked parameter, even an
                // unrecognised one, yields Format24.
                if (lsParameter == eTimeFormat.AmPm.ToString())
                    return eTimeFormat.AmPm;
                return eTimeFormat.Format24;
            }
            return Binding.DoNothing;
        }
    }
}
