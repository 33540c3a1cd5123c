/*
 * Shows a nutrition amount as text in the bound unit and parses edited text back. Convert records
 * the unit it last saw in meNutritionUnit, and ConvertBack reads that field, so text is parsed in
 * whatever unit the latest Convert call used.
 */
namespace Valrolin.mylife.Client.CommonUI.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    using Valrolin.mylife.Core.Common;

    public class cNutritionConverter : IMultiValueConverter
    {
        #region Constants and Fields

        /// <summary>
        /// Shared by both methods; Convert updates it only when given exactly an sNutrition and an
        /// eNutritionUnit.
        /// </summary>
        private eNutritionUnit meNutritionUnit;

        #endregion

        #region Implemented Interfaces

        #region IMultiValueConverter

        /// <summary>
        ///     Converts a nutrition value to text in the given unit.
        /// </summary>
        public object Convert(object[] paValues, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            if (paValues.Length == 2 && paValues[0] is sNutrition && paValues[1] is eNutritionUnit)
            {
                sNutrition ldNutrition   = (sNutrition)paValues[0];
                eNutritionUnit lNutritionUnit = (eNutritionUnit)paValues[1];
                meNutritionUnit = lNutritionUnit;

                if (lNutritionUnit != eNutritionUnit.None)
                {
                    // N2 asks for two decimals, e.g. 12.5 is shown as 12.50.
                    return ldNutrition.GetAsTextInUnits(lNutritionUnit, "N2");
                }
            }

            return string.Empty;
        }


        /// <summary>
        ///     Parses the text back to a nutrition value in the last used unit.
        /// </summary>
        public object[] ConvertBack(object poValue, Type[] paTargetTypes, object paParameter, CultureInfo poCulture)
        {
            decimal lBloodGlucose;

            // Float allows a sign, decimal point, exponent and surrounding spaces but not
            // thousands separators; unparsable text throws rather than being skipped.
            if (!decimal.TryParse((poValue as string), NumberStyles.Float, poCulture, out lBloodGlucose))
            {
                throw new ArgumentException("poValue is not decimal: " + poValue, "poValue");
            }

            switch (meNutritionUnit)
            {
                case eNutritionUnit.Carbohydrate:
                    // Both sources get values back: the parsed amount and the unchanged unit. A
                    // recorded None unit reaches the default branch and throws.
                    return new object[] { sNutrition.FromCarb(lBloodGlucose), meNutritionUnit };
                case eNutritionUnit.BE:
                    return new object[] { sNutrition.FromBE(lBloodGlucose), meNutritionUnit };
                default:
                    throw new ArgumentOutOfRangeException("meNutrition", this.meNutritionUnit, null);
            }
        }

        #endregion

        #endregion
    }
}
