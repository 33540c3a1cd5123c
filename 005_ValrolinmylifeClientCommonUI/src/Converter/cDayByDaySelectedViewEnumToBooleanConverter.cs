using System;
using System.Globalization;
using System.Windows.Data;

namespace Valrolin.mylife.Client.CommonUI.Converter
{
    /// <summary>
    /// Radio-button state for the day-by-day view: true when the parameter names the current view.
    /// Any value other than TimeRange counts as SelectedDay.
    /// </summary>
    public class cDayByDaySelectedViewEnumToBooleanConverter : IValueConverter
    {
        public object Convert(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            string lsParameter = (poParameter.ToString());

            if ((eDayByDaySelectedView)poValue == eDayByDaySelectedView.TimeRange)
            {
                if (lsParameter.Equals(eDayByDaySelectedView.TimeRange.ToString()))
                    return true;
                return false;
            }
            if (lsParameter.Equals(eDayByDaySelectedView.SelectedDay.ToString()))
                return true;
            return false;
        }

        public object ConvertBack(object pbBoolean, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            var checkbox = (Boolean)pbBoolean;


            // Converting back casts the parameter to the enum, so the parameter must be an enum
            // value, not a string. An unchecked box leaves the view alone.
            if (!checkbox)
                return Binding.DoNothing;
            if ((eDayByDaySelectedView)poParameter == eDayByDaySelectedView.TimeRange)
                return eDayByDaySelectedView.TimeRange;

            return eDayByDaySelectedView.SelectedDay;
        }
    }
}
