/*
 * Two-way converter for radio buttons that pick the blood glucose unit. Convert reports whether
 * the bound unit's name equals the button's parameter, and ConvertBack maps a checked button back
 * to a unit.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.CommonUI.Converter
{
    public class cBloodGlucoseUnitToBooleanConverter : IValueConverter
    {
        public object Convert(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            var lTimeFormat = (eBloodGlucoseUnit)poValue;
            string lsParameter = (poParameter.ToString());

            if (lTimeFormat.ToString() == lsParameter)
                return true;
            return false;
        }

        public object ConvertBack(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            string lsParameter = poParameter.ToString();
            var boolValue = poValue == null ? false : (bool)poValue;

            // An unchecked or null state leaves the unit alone; the checked button sets it.
            if (boolValue)
            {
                // Only the MmolL name yields MmolL; any other checked parameter, even an
                // unrecognised one, yields MG_DL.
                if (lsParameter == eBloodGlucoseUnit.MmolL.ToString())
                    return eBloodGlucoseUnit.MmolL;
                return eBloodGlucoseUnit.MG_DL;
            }
            return Binding.DoNothing;
        }
    }
}
