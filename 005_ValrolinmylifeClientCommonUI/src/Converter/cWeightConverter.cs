/*
 * Shows a weight as text in the unit given by the second binding value, and turns edited text back
 * into a weight. Convert stores that unit in a field, and ConvertBack reads it, so a Convert call
 * on the same instance must come first.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.CommonUI.Converter
{
    public class cWeightConverter : IMultiValueConverter
    {
        private eWeightUnit meWeightUnit;
        private string mtWeight;
        
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(values[0] is sWeight) || !(values[1] is eWeightUnit))
            {
                return string.Empty;
            }
            
            meWeightUnit = (eWeightUnit) values[1];

            mtWeight = ((sWeight) values[0]).GetAsTextInUnits(meWeightUnit);
            // A zero weight is shown as empty text rather than "0".
            if (mtWeight.Equals("0"))
            {
                return string.Empty;
            }
            return mtWeight;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            var lvResultWeight = new object[0];
            // If parsing fails, lcNumber stays 0. For example, "abc" with METRIC yields
            // sWeight.FromKilograms(0).
            decimal.TryParse(value as string, out var lcNumber);

            switch (meWeightUnit)
            {
                case eWeightUnit.METRIC:
                    {
                        lvResultWeight = new object[] { sWeight.FromKilograms(lcNumber) };
                    }
                    break;
                case eWeightUnit.IMPERIAL:
                    {
                        lvResultWeight = new object[] { sWeight.FromPounds(lcNumber) };
                    }
                    break;
                // Any unit other than METRIC or IMPERIAL throws.
                default:
                    {
                        throw new NotSupportedException();
                    }
            }

            return lvResultWeight;
        }
    }
}
