using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.CommonUI.Converter
{
    /// <summary>
    /// Compares a weight unit with the unit given as parameter and converts it to or from a Boolean
    /// </summary>
    public class cWeightUnitToBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Returns true if the weight unit matches the parameter
        /// </summary>
        public object Convert(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {

            // The bound value must be an eWeightUnit; the parameter is compared by its enum name,
            // e.g. "Kg".
            var leWeigthUnit = (eWeightUnit)poValue;
            var ltWeightUnit = poParameter.ToString();

            if (leWeigthUnit.ToString() == ltWeightUnit)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the weight unit for the selected Boolean
        /// </summary>
        public object ConvertBack(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {

            var leWeightUnit = poParameter.ToString();
            // A null value counts as unchecked.
            bool lbIsKG = (bool)(poValue ?? false);
            
            // Only a checked box whose parameter names Kg gives Kg, any other checked box Lb; an
            // unchecked box leaves the unit alone.
            if (lbIsKG)
            {                
                if (leWeightUnit == eWeightUnit.METRIC.ToString())
                {
                    return eWeightUnit.METRIC;
                }
                return eWeightUnit.IMPERIAL;
            }
            
            return Binding.DoNothing;
        }
    }
}
