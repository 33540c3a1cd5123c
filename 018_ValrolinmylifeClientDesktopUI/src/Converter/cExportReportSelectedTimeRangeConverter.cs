using Valrolin.mylife.Client.CommonUI.UIServices;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Valrolin.mylife.Client.DesktopUI.Converter
{
    /// <summary>
    /// Konvertiert ein Nullable enum eDateRangeKind in bool
    /// Ermittelt den ausgewählten DateRangeKind aus den Optionen im Export Report
    /// </summary>
    public class cExportReportSelectedTimeRangeConverter : IValueConverter
    {
        /// <summary>
        /// Used for radio-button binding: the result is true only when the bound enum's name equals
        /// the parameter string, for example Last7Days against "Last7Days".
        /// </summary>
        public object Convert(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            //DateRangeKind value is tested against a converter parameter string representation of an eDateRangeKind
            var loDateRangeKind = poValue as eDateRangeKind?;
            // A null ConverterParameter throws here, before the value is checked.
            string lsParameter = poParameter.ToString();

            if (!loDateRangeKind.HasValue)
            {
                return false;
            }

            if (loDateRangeKind.ToString().Equals(lsParameter))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// An unchecked button leaves the source as it is. A checked one returns the enum that
        /// matches its parameter name.
        /// </summary>
        public object ConvertBack(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            bool? lbChecked = (bool?)poValue;
            string lsParameter = poParameter.ToString();
            // An unchecked button writes nothing back, so the range the newly checked button set
            // stays.
            if (!lbChecked.HasValue || !lbChecked.Value)
            {
                return Binding.DoNothing;
            }


            //ConvertBack is called if the bool value is set (e.g. the radio button is checked),
            //i.e. poValue contains the value of the checked option.            
            //  the converter Parameter contains a string representation of the DateRangeKind the checked option represents
            if (lsParameter == eDateRangeKind.Today.ToString())
            {
                return eDateRangeKind.Today;
            }
            if (lsParameter == eDateRangeKind.Last7Days.ToString())
            {
                return eDateRangeKind.Last7Days;
            }
            if (lsParameter == eDateRangeKind.Last14Days.ToString())
            {
                return eDateRangeKind.Last14Days;
            }
            if (lsParameter == eDateRangeKind.LastMonth.ToString())
            {
                return eDateRangeKind.LastMonth;
            }

            // Any parameter that matches none of the names above, including a misspelled one, maps
            // to Last3Months.
            return eDateRangeKind.Last3Month;
        }
    }
}
