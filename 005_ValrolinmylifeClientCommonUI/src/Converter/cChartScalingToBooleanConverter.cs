using System;
using System.Globalization;
using System.Windows.Data;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.CommonUI.Converter
{
   /// <summary>
   /// Maps eChartScaling to checkbox state by comparing the enum name with the parameter.
   /// </summary>
   public class cChartScalingToBooleanConverter : IValueConverter
    {
        public object Convert(object poBoundValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            var loChartScaling = (eChartScaling)poBoundValue;
            string lsParameter = (poParameter.ToString());

            if (loChartScaling.ToString().Equals(lsParameter))
                return true;
            return false;
        }

        public object ConvertBack(object poCheckboxState, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            var lbCheckboxState = (Boolean)poCheckboxState;

            // An unchecked box leaves the scaling alone.
            if (!lbCheckboxState)
                return Binding.DoNothing;

            // The non-short-circuit & still evaluates both sides. Only a checked Automatic box
            // gives Automatic; any other checked box gives Individual.
            if ((poParameter.ToString()).Equals(eChartScaling.Automatic.ToString()) & lbCheckboxState)
            {
                return eChartScaling.Automatic;
            }

            return eChartScaling.Individual;
        }
    }
}
