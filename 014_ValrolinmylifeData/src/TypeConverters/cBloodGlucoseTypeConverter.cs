/*
 * Converts between raw decimal, string and int values and the app's nutrition, blood glucose and
 * glucose-unit types. cDecimalConverter does all the string parsing and formatting in the
 * invariant culture, so stored text reads back the same whatever the device locale.
 * cDataTransportTypeConverters gathers these and other converters behind properties that build a
 * fresh, stateless instance on every read.
 */
using System;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Data.TypeConverters
{
    public class cNutritionTypeConverter : ITypeConverter
    {
        public sNutrition ToNutrition(decimal pdValueInCarb)
        {
            return sNutrition.FromCarb(pdValueInCarb);
        }
        /// <summary>
        /// Text is parsed through cDecimalConverter.ToDecimal, so unparsable input yields a
        /// zero-carb value instead of throwing.
        /// </summary>
        public sNutrition ToNutrition(string ptValueInCarb)
        {
            return sNutrition.FromCarb(cDecimalConverter.ToDecimal(ptValueInCarb));
        }

        /// <summary>
        /// Writes the carb amount in invariant format, which the string overload of ToNutrition can
        /// read back.
        /// </summary>
        public string ToText(sNutrition poNutrition)
        {
            return cDecimalConverter.ToString(poNutrition.AsCarb);
        }
    }

    public class cBloodGlucoseTypeConverter : ITypeConverter
    {
        public sBloodGlucose ToBloodGlucose(decimal pValue)
        {
            return sBloodGlucose.FromMgDl(pValue);
        }
        /// <summary>
        /// The number is taken as mg/dL. An unparsable string becomes 0 mg/dL, and the value type
        /// stays Unknown unless the caller passes one.
        /// </summary>
        public sBloodGlucose ToBloodGlucose(string ptValue, eBGValueType peBgValueType = eBGValueType.Unknown)
        {
            return sBloodGlucose.FromMgDl(cDecimalConverter.ToDecimal(ptValue), peBgValueType);
        }

        /// <summary>
        /// Emits the mg/dL figure in invariant format, the same unit the string overload of
        /// ToBloodGlucose expects.
        /// </summary>
        public string ToText(sBloodGlucose poBloodGlucose)
        {
            return cDecimalConverter.ToString(poBloodGlucose.AsMgDl);
        }
    }

    public static class cDecimalConverter
    {
        public static string ToString(decimal pdValue)
        {
            return Convert.ToString(pdValue, System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Parses with the invariant culture and handles only FormatException: "abc" is logged and
        /// the 0 default is returned, while other conversion errors reach the caller.
        /// </summary>
        public static decimal ToDecimal(string ptValue)
        {
            var ldValue = 0.0M;
            try
            {
                ldValue = Convert.ToDecimal(ptValue, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (FormatException e)
            {
                aLogger.LogException(typeof(cDecimalConverter), e, "");
            }
            return ldValue;
        }
        /// <summary>
        /// Accepts either separator by first turning every comma into a dot. "7,2" becomes "7.2"
        /// and gives 7.2. "1.000,5" becomes "1.000.5", fails to parse and gives 0, because TryParse
        /// sets its out value to zero on failure.
        /// </summary>
        public  static decimal ToCulturelessNumber(string ptValue)
        {
            decimal resultValue;
            resultValue = new decimal();
            ptValue = ptValue.Replace(",", ".");
            decimal.TryParse(ptValue, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out resultValue);
            return resultValue;
        }
    }

    public class cBloodGlucoseUnitConverter : ITypeConverter
    {
        /// <summary>
        /// This is a plain cast with no range check, so any int comes back as an eBloodGlucoseUnit,
        /// even one with no matching member.
        /// </summary>
        public eBloodGlucoseUnit ToBloodGlucoseUnit(int pValue)
        {
            return (eBloodGlucoseUnit)pValue;
        }

        public int ToInt(eBloodGlucoseUnit pBloodGlucoseUnit)
        {
            return (int)pBloodGlucoseUnit;
        }
    }

    /// <summary>
    /// Each property builds a new converter on every access, so callers share no instance between
    /// reads.
    /// </summary>
    public class cDataTransportTypeConverters : ITypeConverter
    {
        public cBloodGlucoseTypeConverter BloodGlucoseConverter => new cBloodGlucoseTypeConverter();

        public eActivitiesTypeConverter ActivitiesConverter => new eActivitiesTypeConverter(); 

        public cNutritionTypeConverter NutritionTypeConverter => new cNutritionTypeConverter();

        public cGenderTypeConverter GenderTypeConverter => new cGenderTypeConverter();

        public cDateTypeConverter DateTypeConverter => new cDateTypeConverter();

        public cHeightTypeConverter HeightTypeConverter => new cHeightTypeConverter();

        public cWeightTypeConverter WeightTypeConverter => new cWeightTypeConverter();

        public cDiabetesTypeConverter DiabetesTypeConverter => new cDiabetesTypeConverter();

        public cDiabetesTherapyTypeConverter DiabetesTherapyTypeConverter => new cDiabetesTherapyTypeConverter();

        public cTimeTypeConverter TimeTypeConverter => new cTimeTypeConverter();

        public cLocaleTypeConverter LocaleTypeConverter => new cLocaleTypeConverter();

        public cBloodGlucoseUnitConverter BloodGlucoseUnitConverter => new cBloodGlucoseUnitConverter();

        public cHeightUnitConverter HeightUnitConverter => new cHeightUnitConverter();

        public cTimeFormatConverter TimeFormatConverter => new cTimeFormatConverter();

        public cWeightUnitConverter WeightUnitConverter => new cWeightUnitConverter();

        public cInstantInTimeConverter  InstantInTimeConverter { get => new cInstantInTimeConverter(); }

        public cEventValueTypeConverter EventValueTypeConverter { get => new cEventValueTypeConverter(); }

        public cListConverter<string> ListConverter=> new cListConverter<string>(); 

        public cListConverter<int> IntegerListConverter => new cListConverter<int>();
    }

}
