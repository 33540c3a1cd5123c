namespace Valrolin.mylife.Client.CommonUI.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    using Valrolin.mylife.Core.Common;

    /// <summary>
    ///     Converts a BloodGlucose from the mg/dl unit to the required unit
    /// </summary>
    public class cBloodGlucoseConverter : IMultiValueConverter
    {
        #region Constants and Fields

        private eBloodGlucoseUnit meBloodGlucoseUnit;

        #endregion

        #region Implemented Interfaces

        #region IMultiValueConverter

        /// <summary>
        /// Converts the mg/dl bloodglucose value to a to a string in the correct unit 
        /// </summary>
        /// <returns>The bloodglucose in the respective unit as a string.</returns>
        /// <param name="values"> 
        ///     values[0] = mg/dl bloodglucose 
        ///     values[1] = the unit into which the value must be converted
        ///     values[2] = formatting string (convered by parameter)
        /// </param>
        /// <param name="targetType">       The type of the value to convert </param>
        /// <param name="parameter">        The dynamic formatting string would be sent as a parameter</param>
        /// <param name="culture">          The cluture = language based format </param>
        public object Convert(object[] paValues, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            // Two or three values are accepted. The third is ignored, and the format comes from
            // the parameter instead.
            if ((paValues.Length <= 3) && paValues[0] is sBloodGlucose && paValues[1] is eBloodGlucoseUnit)
            {
                sBloodGlucose ldbGlucose = (sBloodGlucose)paValues[0];
                eBloodGlucoseUnit lBloodGlucoseUnit = (eBloodGlucoseUnit)paValues[1];
                meBloodGlucoseUnit = lBloodGlucoseUnit;

                if (lBloodGlucoseUnit != eBloodGlucoseUnit.Undefined)
                {
                    String format;

                    // In xaml Datatrigger the parameter is $p2 (not bound as of now) and therefore the poParameter is a String.Empty
                    if (poParameter is String && ((String)poParameter).Length > 0)
                    {
                        format = (String)poParameter;
                    }
                    else
                    {
                        // The poParamater may overwrite the format for a specific case
                        format = lBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL ? "{0:N0}" : "{0:N1}";
                    }

                    return string.Format(format,                    
                                         ldbGlucose.InUnits(lBloodGlucoseUnit),
                                         lBloodGlucoseUnit.GetTranslation());
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Converts a string representing a bloodglucose value from the input control in the view to its representation in sBloodGlucose
        /// </summary>
        /// <param name="value">        String representing the bloodglucose </param>
        /// <param name="targetTypes">  array of the types of the sources</param>
        /// <param name="parameter">    optional parmameter</param>
        /// <param name="culture">      Language etc</param>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            decimal lBloodGlucose;
            // Text is parsed in the current thread culture, as Convert formats it; text that
            // does not parse is not written back.
            if (!decimal.TryParse((value as String), out lBloodGlucose))
            {
                return new object[] { Binding.DoNothing };
            }

            // Unit None, or a ConvertBack before any Convert, throws.
            switch (meBloodGlucoseUnit)
            {
                case eBloodGlucoseUnit.MG_DL:
                    return new object[] { sBloodGlucose.FromMgDl(lBloodGlucose) };

                case eBloodGlucoseUnit.MmolL:
                    return new object[] { sBloodGlucose.FromMmolL(lBloodGlucose) };

                default:
                    throw new ArgumentOutOfRangeException("meBloodGlucoseUnit", this.meBloodGlucoseUnit, null);
            }
        }

        #endregion

        #endregion
    }
}
