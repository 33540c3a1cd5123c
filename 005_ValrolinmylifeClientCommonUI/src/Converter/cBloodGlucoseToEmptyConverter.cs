/*
 * Multi-binding converter that shows a blood glucose reading as text in the chosen unit, shows
 * nothing for a negative reading, and parses edited text back into a reading. Convert stores the
 * last unit it saw in a field, and ConvertBack reads that field. A write-back therefore depends on
 * an earlier Convert call on the same instance with MG_DL or MmolL.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.CommonUI.Converter
{
    public class cBloodGlucoseToEmptyConverter : IMultiValueConverter
    {
        /// <summary>
        /// This is the unit from the latest Convert call. ConvertBack builds a reading only when it
        /// holds MG_DL or MmolL, and throws otherwise.
        /// </summary>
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

                // A negative mg/dL value stands for "no reading" and shows as blank, e.g. the -1
                // that ConvertBack writes for empty text.
                if (lBloodGlucoseValue.AsMgDl < 0)
                    return string.Empty;

                if (lBloodGlucoseUnit != eBloodGlucoseUnit.Undefined)
                {
                    string lsFormatString;
                    if (poParameter is String && ((String)poParameter).Length > 0)
                    {
                        lsFormatString = (string)poParameter;
                    }
                    else
                    {
                        // Without a format parameter, mg/dL shows whole numbers and mmol/L shows
                        // one decimal; e.g. 5.54 mmol/L shows as 5.5 in the current culture's
                        // number style.
                        if (lBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL)
                            lsFormatString = "{0:N0}";
                        else
                            lsFormatString = "{0:N1}";
                    }

                    // The translated unit name is passed as argument {1}, so a custom format
                    // parameter can include it; the default formats show only the number.
                    return string.Format(lsFormatString, lBloodGlucoseValue.InUnits(lBloodGlucoseUnit), lBloodGlucoseUnit.GetTranslation());
                }
            }

            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            decimal ldecresult;

            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                // Empty or whitespace text becomes -1, which Convert then shows as blank.
                ldecresult = -1;
            }
            else
            {
                // Unparseable text is reported as a format error rather than written back.
                if (!decimal.TryParse(value as string, out ldecresult))
                    throw new FormatException();
            }
           
            switch (meBloodGlucoseUnit)
            {
                case eBloodGlucoseUnit.MG_DL:
                    return new object[] { sBloodGlucose.FromMgDl(ldecresult) };
                case eBloodGlucoseUnit.MmolL:
                    return new object[] { sBloodGlucose.FromMmolL(ldecresult) };
                default:
                    throw new ArgumentOutOfRangeException(nameof(meBloodGlucoseUnit), meBloodGlucoseUnit, null);
            }
        }
    }
}
