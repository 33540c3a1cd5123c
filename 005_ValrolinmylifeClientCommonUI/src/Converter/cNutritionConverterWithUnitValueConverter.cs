/*
 * Shows a nutrition amount followed by a space and its translated unit, and parses such text back.
 * BE amounts get one decimal and other units none, e.g. 45 carbohydrate is shown as 45, a space
 * and the unit text. Convert stores the unit in meNutritionUnit and ConvertBack parses in that
 * stored unit, so a Convert call must come first.
 */
namespace Valrolin.mylife.Client.CommonUI.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    using Valrolin.mylife.Core.Common;

    public class cNutritionConverterWithUnitValueConverter : IMultiValueConverter
    {
        #region Constants and Fields

        /// <summary>
        /// Written only when Convert receives exactly an sNutrition and an eNutritionUnit;
        /// ConvertBack depends on it.
        /// </summary>
        private eNutritionUnit meNutritionUnit;

        #endregion

        #region Implemented Interfaces

        #region IMultiValueConverter

        /// <summary>
        ///     Converts a nutrition value to text in the given unit, followed by the unit text.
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
                    if (lNutritionUnit == eNutritionUnit.BE)
                    {
                        return ldNutrition.GetAsTextInUnits(lNutritionUnit, "N1") + " " 
                               + lNutritionUnit.GetTranslation();
                    }

                    return ldNutrition.GetAsTextInUnits(lNutritionUnit, "N0") + " " 
                        + lNutritionUnit.GetTranslation();
                }
            }

            // Returned for a None unit and whenever the values are not exactly an sNutrition and
            // an eNutritionUnit.
            return string.Empty;
        }


        /// <summary>
        ///     Parses the text back to a nutrition value in the last used unit.
        /// </summary>
        public object[] ConvertBack(object poValue, Type[] paTargetTypes, object paParameter, CultureInfo poCulture)
        {
            decimal lBloodGlucose;
            string lsText = poValue as string;

            // Convert appends the unit text, so it is removed before parsing.
            if (lsText != null && meNutritionUnit != eNutritionUnit.None)
            {
                string lsUnitText = meNutritionUnit.GetTranslation();
                lsText = lsText.Trim();
                // The unit suffix is matched case-insensitively in the current culture: from "2.5
                // " plus the unit text, trimming and stripping leave "2.5 ", whose trailing space
                // Float parsing accepts.
                if (!string.IsNullOrEmpty(lsUnitText) && lsText.EndsWith(lsUnitText, StringComparison.CurrentCultureIgnoreCase))
                {
                    lsText = lsText.Substring(0, lsText.Length - lsUnitText.Length);
                }
            }

            // Text without a number, null text, or a number with thousands separators throws
            // ArgumentException instead of leaving the value unchanged.
            if (!decimal.TryParse(lsText, NumberStyles.Float, poCulture, out lBloodGlucose))
            {
                throw new ArgumentException("poValue is not decimal: " + poValue, "poValue");
            }

            switch (meNutritionUnit)
            {
                case eNutritionUnit.Carbohydrate:
                    // Returns the parsed amount and the unchanged unit for the two bound sources;
                    // a stored None throws in the default branch.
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
