using System;
using NodaTime;
using Valrolin.mylife.Apps.Services.RestCloud.Model;
using Valrolin.mylife.Client.Entities.Constants;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using static Valrolin.mylife.Data.TypeConverters.cEventValuesEncoder;

namespace Valrolin.mylife.Client.Entities.Event
{
    /// <summary>
    ///     The entity cEventBolus implements an event of type bolus.
    /// </summary>
    /// <seealso cref="Event.cEvent" />
    /// <seealso cref="cEvent" />
    public class cEventBolus : cEvent
    {
        /// <summary>
        ///     Gets the insulin amount of the bolus event.
        /// </summary>
        /// <value>The insulin amount.</value>
        public decimal AmountOfBolus { get; set; }

        /// <summary>
        ///     Calculated boluses.
        /// </summary>
        /// <value><c>true</c> if calculated; otherwise, <c>false</c>.</value>
        public bool Calculated { get; set; }

        /// <summary>
        ///     Cancelled boluses.
        /// </summary>
        /// <value><c>true</c> if cancelled; otherwise, <c>false</c>.</value>
        public bool Cancelled { get; set; }

        /// <summary>
        ///     Insulin amount of the meal bolus without reducing the delivered correction bolus of an earlier bolus (e.g. 12.4).
        /// </summary>
        /// <value>The sug meal bolus.</value>
        public decimal SuggestedMealBolus { get; set; }

        /// <summary>
        ///     Insulin amount of the correction bolus (e.g. 2.6).
        /// </summary>
        /// <value>The sug correction bolus.</value>
        public decimal SuggestedCorrectionBolus { get; set; }

        /// <summary>
        ///     Carbohydrates used for the bolus calculation.
        /// </summary>
        /// <value>The calc carbs.</value>
        public decimal CalcCarbs { get; set; }

        /// <summary>
        ///     IC-Ratio used for the bolus calculation.
        /// </summary>
        /// <value>The CalcICRatio.</value>
        public decimal CalcICRatio { get; set; }

        /// <summary>
        ///     BG used for the bolus calculation.
        /// </summary>
        /// <value>The calc bg.</value>
        public decimal CalcBG { get; set; }

        /// <summary>
        ///     BG target value used for the bolus calculation.
        /// </summary>
        /// <value>The calc target bg.</value>
        public decimal CalcTargetBG { get; set; }

        /// <summary>
        ///     Correction factor used for the bolus calculation.
        /// </summary>
        /// <value>The calc correction factor.</value>
        public decimal CalcCorrectionFactor { get; set; }

        /// <summary>
        ///     Duration insulin activity used for the bolus calculation.
        /// </summary>
        /// <value>The calc duration insulin activity.</value>
        public decimal CalcDurationInsulinActivity { get; set; }

        /// <summary>
        ///     Remaining, current bioactive insulin in [U]
        /// </summary>
        /// <value>The iob.</value>
        public decimal IOB { get; set; }

        /// <summary>
        ///     Adjustment insulin amount calculated for the calcultation of the bolus during the entry.
        /// </summary>
        /// <value>The IOB adjustment value.</value>
        public decimal IobAdjustmentInU { get; set; }

        /// <summary>
        ///     Correction insulin amount calculated for the calculation of the bolus during the entry.
        /// </summary>
        /// <value>The BG correction value.</value>
        public decimal BGCorrectionInU { get; set; }

        /// <summary>
        ///     Determines how IOB will be used in bolus calculation.
        ///     The value cannot be plausibilized against other calculation parameter and even contradicts.
        /// </summary>
        /// <value>The IOB handling mode.</value>
        public eIOBHandlingMode IOBHandlingMode { get; set; }

        /// <summary>
        ///     The calculated bolus value - explicit named. This value think, if its calculated as value 0, its not calculated as
        ///     such.
        /// </summary>
        /// <value>The calculated amount of bolus.</value>
        /// <remarks>This value should only be set by the repository function which maps the value from database column for domain object.</remarks>
        public decimal CalculatedAmountOfBolus { get; set; }

        /// <summary>
        ///     Gets the bolus type.
        /// </summary>
        /// <value>The type of the bolus.</value>
        public eBolusType BolusType { get; set; }

        /// <summary>
        ///     Creates a new instance of an event of type bolus within the given parameter properties.
        /// </summary>
        /// <param name="pdValue">The insulin amount of the bolus in unit [U].</param>
        /// <param name="peBolusType">Type of the bolus.</param>
        /// <param name="pbCalculated">Calculated state - true calculated boluses.</param>
        /// <param name="pbCancelled">Cancelled state - true cancelled boluses.</param>
        /// <param name="pdCalculatedValue">The calculated value - the calculated amount of bolus.</param>
        /// <param name="pdSuggestedMealBolus">
        ///     Insulin amount of the meal bolus without reducing the delivered correction bolus of
        ///     an earlier bolus (e.g. 12.4).
        /// </param>
        /// <param name="pdSuggestedCorrectionBolus">Insulin amount of the correction bolus (e.g. 2.6).</param>
        /// <param name="pdCalcCarbs">Carbohydrates used for the bolus calculation.</param>
        /// <param name="pdCalcICRatio">IC-Ratio used for the bolus calculation.</param>
        /// <param name="pdCalcBG">BG used for the bolus calculation.</param>
        /// <param name="pdCalcTargetBG">BG target value used for the bolus calculation.</param>
        /// <param name="pdCalcCorrectionFactor">Correction factor used for the bolus calculation.</param>
        /// <param name="pdCalcDurationInsulinActivity">Duration insulin activity used for the bolus calculation.</param>
        /// <param name="pdIOB">Remaining, current active insulin</param>
        /// <param name="pdIobAdjustmentInU">The iob adjustment in U.</param>
        /// <param name="pdBGCorrectionInU">The bg correction in U.</param>
        /// <param name="peIOBHandlingMode">Gets or sets the iob handling mode.</param>
        /// <returns>eventBolus.</returns>
        public static cEventBolus FromValue(
            decimal pdValue,
            eBolusType peBolusType,
            bool pbCalculated,
            bool pbCancelled,
            decimal pdCalculatedValue,
            decimal pdSuggestedMealBolus,
            decimal pdSuggestedCorrectionBolus,
            decimal pdCalcCarbs,
            decimal pdCalcICRatio,
            decimal pdCalcBG,
            decimal pdCalcTargetBG,
            decimal pdCalcCorrectionFactor,
            decimal pdCalcDurationInsulinActivity,
            decimal pdIOB,
            decimal pdIobAdjustmentInU,
            decimal pdBGCorrectionInU,
            eIOBHandlingMode peIOBHandlingMode)
        {
            // Only the first four arguments become typed properties here; the calculation details
            // are packed into InformationFromDevice, so the Suggested*, Calc*, IOB and adjustment
            // properties keep their defaults on an instance built this way.
            return new cEventBolus
            {
                AmountOfBolus = pdValue,
                BolusType = peBolusType,
                Calculated = pbCalculated,
                Cancelled = pbCancelled,
                InformationFromDevice = EncodeBolusEventValues(
                    pdValue,
                    pbCalculated,
                    pdCalculatedValue,
                    pbCancelled,
                    peBolusType,
                    pdSuggestedMealBolus,
                    pdSuggestedCorrectionBolus,
                    pdCalcCarbs,
                    pdCalcICRatio,
                    pdCalcBG,
                    pdCalcTargetBG,
                    pdCalcCorrectionFactor,
                    pdCalcDurationInsulinActivity,
                    pdIOB,
                    pdIobAdjustmentInU,
                    pdBGCorrectionInU,
                    peIOBHandlingMode)
            };
        }

        /// <summary>
        ///     Gets the insulin amount of a bolus event as decimal.
        /// </summary>
        /// <param name="poFormatting">The po formatting.</param>
        /// <returns>decimal.</returns>
        public override decimal GetValueAsDecimal(iFormatting poFormatting)
        {
            // The formatting argument is ignored; the raw insulin amount is returned unchanged.
            return AmountOfBolus;
        }

        /// <summary>
        ///     Gets the insulin amount of a bolus event as text.
        /// </summary>
        /// <param name="poFormatting">The po formatting.</param>
        /// <returns>string.</returns>
        public override string GetValueAsText(iFormatting poFormatting)
        {
            return poFormatting.GetFormattedDecimal(AmountOfBolus);
        }

        /// <summary>
        /// Builds the multi-line detail text for a bolus, with blood glucose values shown in the
        /// requested unit. Calculated boluses get the calculation breakdown, others only the
        /// cancelled notice, and an uncancelled manual bolus yields an empty string.
        /// </summary>
        public override string GetFormattedInformationFromDevice(eBloodGlucoseUnit peBloodGlucoseUnit)
        {
            if (Calculated)
            {
                // Stored BG, target and correction factor are wrapped so each can be read as mg/dL
                // or mmol/L; the condition further down tests them in mg/dL whatever unit is
                // displayed.
                var oBG = new sBloodGlucose(CalcBG);
                var lcUnit = peBloodGlucoseUnit.GetTranslation();
                var oTargetBg = new sBloodGlucose(CalcTargetBG);
                var oCorrectionFactor = new sBloodGlucose(CalcCorrectionFactor);
                var lcCalculationInfo = string.Empty;

                // In this mode each part is listed only when it is above zero, so zero or negative
                // values are dropped rather than shown as 0. In every other mode the fixed
                // template below lists all values, zeros included.
                if (IOBHandlingMode == eIOBHandlingMode.BolusCalculatorAdvised)
                {
                    if (SuggestedCorrectionBolus > 0)
                    {
                        // Every block checks for an empty string so that the first line has no
                        // leading newline; all later lines are prefixed by one.
                        if (lcCalculationInfo.Equals(string.Empty))
                            lcCalculationInfo += MylifeTranslationDesigner.GetString("CorrectionBolus") + ": " +
                                                 SuggestedCorrectionBolus + " U";
                        else
                            lcCalculationInfo += Environment.NewLine +
                                                 MylifeTranslationDesigner.GetString("CorrectionBolus") + ": " +
                                                 SuggestedCorrectionBolus + " U";
                    }

                    if (SuggestedMealBolus > 0)
                    {
                        if (lcCalculationInfo.Equals(string.Empty))
                            lcCalculationInfo += MylifeTranslationDesigner.GetString("MealBolus") + ": " +
                                                 SuggestedMealBolus + " U";
                        else
                            lcCalculationInfo += Environment.NewLine +
                                                 MylifeTranslationDesigner.GetString("MealBolus") + ": " +
                                                 SuggestedMealBolus + " U";
                    }

                    // IOB is shown here among the results and again further down among the
                    // calculation parameters, so a positive IOB appears twice.
                    if (IOB > 0)
                    {
                        if (lcCalculationInfo.Equals(string.Empty))
                            lcCalculationInfo += MylifeTranslationDesigner.GetString("ActiveInsulin") + ": " + IOB + " U";
                        else
                            lcCalculationInfo += Environment.NewLine +
                                                 MylifeTranslationDesigner.GetString("ActiveInsulin") + ": " + IOB +
                                                 " U";
                    }

                    if (CalculatedAmountOfBolus > 0)
                    {
                        if (lcCalculationInfo.Equals(string.Empty))
                            lcCalculationInfo += MylifeTranslationDesigner.GetString("SuggestedBolus") + ": " +
                                                 CalculatedAmountOfBolus + " U";
                        else
                            lcCalculationInfo += Environment.NewLine +
                                                 MylifeTranslationDesigner.GetString("SuggestedBolus") + ": " +
                                                 CalculatedAmountOfBolus + " U";
                    }

                    // The parameters heading is written only when at least one parameter will
                    // follow, and a blank line separates it from the results above. IOB in this
                    // condition means the heading also appears when only IOB is set.
                    if (oBG.AsMgDl > 0 || oTargetBg.AsMgDl > 0 || oCorrectionFactor.AsMgDl > 0 || CalcCarbs > 0 ||
                        CalcICRatio > 0 || IOB > 0 || CalcDurationInsulinActivity > 0)
                    {
                        if (lcCalculationInfo.Equals(string.Empty))
                            lcCalculationInfo +=
                                MylifeTranslationDesigner.GetString("CalculationParameters");
                        else
                            lcCalculationInfo += Environment.NewLine + Environment.NewLine +
                                                 MylifeTranslationDesigner.GetString("CalculationParameters");
                    }

                    // Any unit other than mg/dL falls through to the mmol/L branch.
                    if (peBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL)
                    {
                        if (oBG.AsMgDl > 0)
                        {
                            if (lcCalculationInfo.Equals(string.Empty))
                                lcCalculationInfo += MylifeTranslationDesigner.GetString("TypedInBG") + ": " +
                                                     oBG.AsMgDl + " " + lcUnit;
                            else
                                lcCalculationInfo += Environment.NewLine +
                                                     MylifeTranslationDesigner.GetString("TypedInBG") + ": " +
                                                     oBG.AsMgDl + " " + lcUnit;
                        }

                        // A target of 0 hides the line; the check is done in the display unit, so
                        // a tiny mg/dL value that converts to 0 mmol/L may also be hidden.
                        if (oTargetBg.AsMgDl > 0)
                        {
                            if (lcCalculationInfo.Equals(string.Empty))
                                lcCalculationInfo += MylifeTranslationDesigner.GetString("BGTargetValue") +
                                                     ": " + oTargetBg.AsMgDl + " " + lcUnit;
                            else
                                lcCalculationInfo += Environment.NewLine +
                                                     MylifeTranslationDesigner.GetString("BGTargetValue") +
                                                     ": " + oTargetBg.AsMgDl + " " + lcUnit;
                        }

                        // The correction factor is labelled as glucose per insulin unit, for
                        // example "40 mg/dL / U".
                        if (oCorrectionFactor.AsMgDl > 0)
                        {
                            if (lcCalculationInfo.Equals(string.Empty))
                                lcCalculationInfo += MylifeTranslationDesigner.GetString("BolusCalcCorrectionFactor") +
                                                     ": " + oCorrectionFactor.AsMgDl + " " + lcUnit + " / U";
                            else
                                lcCalculationInfo += Environment.NewLine +
                                                     MylifeTranslationDesigner.GetString("BolusCalcCorrectionFactor") +
                                                     ": " + oCorrectionFactor.AsMgDl + " " + lcUnit + " / U";
                        }
                    }
                    else
                    {
                        // The mmol/L checks use the converted value, so rounding in the conversion
                        // decides whether a small value counts as above zero.
                        if (oBG.AsMmolL > 0)
                        {
                            if (lcCalculationInfo.Equals(string.Empty))
                                lcCalculationInfo += MylifeTranslationDesigner.GetString("TypedInBG") + ": " +
                                                     oBG.AsMmolL + " " + lcUnit;
                            else
                                lcCalculationInfo += Environment.NewLine +
                                                     MylifeTranslationDesigner.GetString("TypedInBG") + ": " +
                                                     oBG.AsMmolL + " " + lcUnit;
                        }

                        if (oTargetBg.AsMmolL > 0)
                        {
                            if (lcCalculationInfo.Equals(string.Empty))
                                lcCalculationInfo += MylifeTranslationDesigner.GetString("BGTargetValue") +
                                                     ": " + oTargetBg.AsMmolL + " " + lcUnit;
                            else
                                lcCalculationInfo += Environment.NewLine +
                                                     MylifeTranslationDesigner.GetString("BGTargetValue") +
                                                     ": " + oTargetBg.AsMmolL + " " + lcUnit;
                        }

                        if (oCorrectionFactor.AsMmolL > 0)
                        {
                            if (lcCalculationInfo.Equals(string.Empty))
                                lcCalculationInfo += MylifeTranslationDesigner.GetString("BolusCalcCorrectionFactor") +
                                                     ": " + oCorrectionFactor.AsMmolL + " " + lcUnit + " / U";
                            else
                                lcCalculationInfo += Environment.NewLine +
                                                     MylifeTranslationDesigner.GetString("BolusCalcCorrectionFactor") +
                                                     ": " + oCorrectionFactor.AsMmolL + " " + lcUnit + " / U";
                        }
                    }

                    if (CalcCarbs > 0)
                    {
                        if (lcCalculationInfo.Equals(string.Empty))
                            lcCalculationInfo += MylifeTranslationDesigner.GetString("Carbohydrates") + ": " +
                                                 CalcCarbs + " " + MylifeTranslationDesigner.GetString("FoodIntakeG");
                        else
                            lcCalculationInfo += Environment.NewLine +
                                                 MylifeTranslationDesigner.GetString("Carbohydrates") + ": " +
                                                 CalcCarbs + " " + MylifeTranslationDesigner.GetString("FoodIntakeG");
                    }

                    // The IC ratio is labelled as grams per insulin unit, for example "10 g / U".
                    if (CalcICRatio > 0)
                    {
                        if (lcCalculationInfo.Equals(string.Empty))
                            lcCalculationInfo += MylifeTranslationDesigner.GetString("ICRatio") + ": " + CalcICRatio +
                                                 " " + MylifeTranslationDesigner.GetString("FoodIntakeG") + " / U";
                        else
                            lcCalculationInfo += Environment.NewLine +
                                                 MylifeTranslationDesigner.GetString("ICRatio") + ": " + CalcICRatio +
                                                 " " + MylifeTranslationDesigner.GetString("FoodIntakeG") + " / U";
                    }

                    if (IOB > 0)
                    {
                        if (lcCalculationInfo.Equals(string.Empty))
                            lcCalculationInfo += MylifeTranslationDesigner.GetString("ActiveInsulin") + ": " + IOB +
                                                 " U";
                        else
                            lcCalculationInfo += Environment.NewLine +
                                                 MylifeTranslationDesigner.GetString("ActiveInsulin") + ": " + IOB +
                                                 " U";
                    }

                    // Duration is labelled with the exercise minutes translation, so the value is
                    // taken as minutes.
                    if (CalcDurationInsulinActivity > 0)
                    {
                        if (lcCalculationInfo.Equals(string.Empty))
                            lcCalculationInfo += MylifeTranslationDesigner.GetString("BolusCalcInsulinDuration") + ": " +
                                                 CalcDurationInsulinActivity + " " +
                                                 MylifeTranslationDesigner.GetString("ExerciseDurationMin");
                        else
                            lcCalculationInfo += Environment.NewLine +
                                                 MylifeTranslationDesigner.GetString("BolusCalcInsulinDuration") + ": " +
                                                 CalcDurationInsulinActivity + " " +
                                                 MylifeTranslationDesigner.GetString("ExerciseDurationMin");
                    }
                }
                else
                {
                    // The 12 format arguments are filled positionally: correction, meal, suggested
                    // bolus, BG, target, correction factor, BG correction, IOB adjustment, carbs,
                    // IC ratio, IOB, duration. The template must use these indexes in this order.
                    // Each argument except the last carries its own trailing newline, and one more
                    // is added after the whole text.
                    lcCalculationInfo += string.Format(
                        MylifeTranslationDesigner.GetString(
                            "Msg_Bolus_CalculationDetails_progressive"), SuggestedCorrectionBolus + " " +
                        MylifeTranslationDesigner.GetString("UnitsInsulin") + Environment.NewLine, SuggestedMealBolus +
                        " " + MylifeTranslationDesigner.GetString("UnitsInsulin") +
                        Environment.NewLine, CalculatedAmountOfBolus + " " +
                        MylifeTranslationDesigner.GetString("UnitsInsulin") +
                        Environment.NewLine, (peBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL
                        ? oBG.AsMgDl
                        : oBG.AsMmolL) + " " + lcUnit + Environment.NewLine, (
                        peBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL
                            ? oTargetBg.AsMgDl
                            : oTargetBg.AsMmolL) + " " + lcUnit + Environment.NewLine, (peBloodGlucoseUnit ==
                                                                                        eBloodGlucoseUnit.MG_DL
                        ? oCorrectionFactor.AsMgDl
                        : oCorrectionFactor.AsMmolL) + " " + lcUnit + " / " +
                        MylifeTranslationDesigner.GetString("UnitsInsulin") +
                        Environment.NewLine, BGCorrectionInU + " " +
                        MylifeTranslationDesigner.GetString("UnitsInsulin") +
                        Environment.NewLine, IobAdjustmentInU + " " +
                        MylifeTranslationDesigner.GetString("UnitsInsulin") +
                        Environment.NewLine, CalcCarbs + " " + MylifeTranslationDesigner.GetString("FoodIntakeG") +
                        Environment.NewLine, CalcICRatio + " " +
                        MylifeTranslationDesigner.GetString("FoodIntakeG") + " / " +
                        MylifeTranslationDesigner.GetString("UnitsInsulin") +
                        Environment.NewLine, IOB + " " + MylifeTranslationDesigner.GetString("UnitsInsulin") + Environment.NewLine, CalcDurationInsulinActivity + " " + MylifeTranslationDesigner.GetString("ExerciseDurationMin")) +
                        Environment.NewLine;
                }

                // The cancelled notice always comes last, set apart by a blank line when details
                // come before it.
                if (Cancelled)
                {
                    // Only the text before the first colon of the translation is used. If a
                    // translation has no colon, IndexOf returns -1 and Substring throws
                    // ArgumentOutOfRangeException.
                    if (lcCalculationInfo.Equals(string.Empty))
                        lcCalculationInfo +=
                            MylifeTranslationDesigner.GetString("BolusCancelledSing")
                                .Substring(0, MylifeTranslationDesigner.GetString("BolusCancelledSing").IndexOf(":"));
                    else
                        lcCalculationInfo += Environment.NewLine + Environment.NewLine +
                                             MylifeTranslationDesigner.GetString("BolusCancelledSing")
                                                 .Substring(0,
                                                     MylifeTranslationDesigner.GetString("BolusCancelledSing")
                                                         .IndexOf(":"));
                }

                return lcCalculationInfo;
            }

            // Manual boluses show no calculation details; at most the cancelled notice.
            var formattedInformationFromDevice = string.Empty;

            if (Cancelled)
            {
                formattedInformationFromDevice +=
                    MylifeTranslationDesigner.GetString("BolusCancelledSing")
                        .Substring(0, MylifeTranslationDesigner.GetString("BolusCancelledSing").IndexOf(":"));
            }

            return formattedInformationFromDevice;
        }
    }
}
