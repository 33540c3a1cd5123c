/*
 * One-way multi-binding converter that formats a blood glucose reading as a number, a space and
 * the translated unit name. It takes the reading as the first value and the unit as the second.
 * Other inputs, or an Undefined unit, give an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.CommonUI.Converter
{
    public class cBloodGlucoseWithUnitMultiValueConverter : IMultiValueConverter
    {
        private eBloodGlucoseUnit meBloodGlucoseUnit;

        public object Convert(object[] paValues, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            if (paValues.Length <= 3
                && paValues[0] is sBloodGlucose
                && paValues[1] is eBloodGlucoseUnit)
            {
                sBloodGlucose lBloodGlucoseValue = (sBloodGlucose)paValues[0];
                eBloodGlucoseUnit lBloodGlucoseUnit = (eBloodGlucoseUnit)paValues[1];

                meBloodGlucoseUnit = lBloodGlucoseUnit;

                if (lBloodGlucoseUnit != eBloodGlucoseUnit.Undefined)
                {
                    string lsFormatString;

                    if (poParameter is String && ((String)poParameter).Length > 0)
                    {
                        lsFormatString = (string)poParameter;
                    }
                    else
                    {
                        // The default format shows whole numbers for mg/dL and one decimal
                        // otherwise; e.g. 120 mg/dL becomes "120" plus the unit, and 6.34 mmol/L
                        // becomes "6.3" plus the unit.
                        if (lBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL)
                            lsFormatString = "{0:N0}";
                        else
                            lsFormatString = "{0:N1}";
                    }

                    // Negative readings are formatted as they are here, with no blank placeholder,
                    // and the unit is always appended after the formatted number.
                    return string.Format(lsFormatString, lBloodGlucoseValue.InUnits(lBloodGlucoseUnit)) + " " + lBloodGlucoseUnit.GetTranslation();
                }
            }

            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
