/*
 * Two-way converter for radio buttons that pick the height unit. Convert checks the button whose
 * parameter equals the bound unit's name, and ConvertBack turns a checked button into METRIC or
 * IMPERIAL.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.CommonUI.Converter
{
    public class cHeightUnitToBooleanConverter : IValueConverter
    {
        public object Convert(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            // The bound value is cast straight to eHeightUnit, so it must be set, and a null
            // parameter throws on the next line.
            var lTimeFormat = (eHeightUnit)poValue;
            string lsParameter = (poParameter.ToString());

            if (lTimeFormat.ToString() == lsParameter)
                return true;
            return false;
        }

        public object ConvertBack(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            string lsParameter = poParameter.ToString();
            var boolValue = poValue == null ? false : (bool)poValue;

            // Only a checked CentiMeter button returns CentiMeter, any other checked one Inch; an
            // unchecked or null state leaves the unit alone.
            if (boolValue)
            {
                if (lsParameter == eHeightUnit.METRIC.ToString())
                    return eHeightUnit.METRIC;
                return eHeightUnit.IMPERIAL;
            }
            return Binding.DoNothing;
        }
    }
}
