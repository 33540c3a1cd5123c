using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Multiple Value Converter that will determine if the radiobutton is enabled.  It is conditional.
    /// If nCGM has been selected (for the Therapy Target Range) then there should be no override.  Therefore,
    /// if the nCGM radio button is selected and both radio button (inner and outer) are also selected, then the
    /// controls VM should default to the Settings.
    /// </summary>
    public class cAGPTargetRangesEnabledMultiValueConverter : IMultiValueConverter
    {
        /// <summary>
        /// Multiple Value Converter that will determine if the radiobutton is enabled.  It is conditional.
        /// If nCGM has been selected (for the Therapy Target Range) then there should be no override.  Therefore,
        /// if the nCGM radio button is selected and both radio button (inner and outer) are also selected, then the
        /// controls VM should default to the Settings.
        /// </summary>
        /// <param name="parrValues">The values which will determine if the combination is allowed</param>
        public object Convert(object[] parrValues, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            // Returns UnsetValue while either binding has no value yet, so the target falls back
            // to its default. More than two values are accepted, but only the first two are read.
            if ((parrValues == null) || (parrValues.Length < 2) ||
                (DependencyProperty.UnsetValue == parrValues[0] ||
                 DependencyProperty.UnsetValue == parrValues[1]))
            {
                return DependencyProperty.UnsetValue;
            }

            //first item should be the AGP Target Ranges
            //the second item should be the Only nCGM Based item
            var AGPTarget = (bool)parrValues[0];
            // Both values must be bool; anything else that is not UnsetValue throws an invalid
            // cast.
            var OnlyNCGM = (bool)parrValues[1];

            // Disabled only when both flags are true; every other combination enables the control.
            if (AGPTarget && OnlyNCGM)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Only OneWay bindings are supported.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();

        }
    }
}
