/*
 * Records an extended bolus, an amount delivered over a duration, with the same kind of
 * bolus-calculator inputs and results as the combined bolus, serialized through XmlSerializer and
 * DataContract. The event's numeric value and text are the extended amount alone.
 * GetFormattedInformationFromDevice starts from a head line holding only the duration. When
 * Calculated is set, it appends either an itemized list of positive values (advised IOB mode) or a
 * single template of twelve values, plus a line with the extended amount and an optional cancelled
 * note. The advised path returns early, so the code after its block serves only the other modes.
 */
using Valrolin.mylife.Client.Entities.Constants;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Valrolin.mylife.Client.Entities.Event
{
    /// <summary>
    /// Event to save an extended bolus. 
    /// </summary>
    [XmlType(Namespace = "Valrolin.mylife.2012.10.23")]
    [DataContract(Namespace = "Valrolin.mylife.2012.10.23", Name = "cEventExtendedBolus")]
    public class cEventExtendedBolus : cEvent
    {
        #region Properties

        /// <summary>
        /// Contains the amount of bolused insulin. 
        /// </summary>
        [XmlElement(ElementName = "AmountOfBolus")]
        [DataMember(Name = "AmountOfBolus", Order = 0)]
        public Decimal AmountOfBolus { get; set; }

        /// <summary>
        /// Gets or sets the duration in timeunits of the medium device
        /// </summary>
        [XmlElement(ElementName = "DurationInMin")]
        [DataMember(Name = "DurationInMin", Order = 1)]
        public int DurationInMin { get; set; }


        /// <summary>
        /// Gets or sets the duration in label. (in units of time of the medium device, e.g. halfhours for mylife Pump)
        /// </summary>
        [XmlElement(ElementName = "DurationInLabel")]
        [DataMember(Name = "DurationInLabel", Order = 2)]
        public int DurationInLabel { get; set; }

        /// <summary>
        /// The DataMember Order numbers here are this contract's own sequence and differ from those
        /// used for the same names in the combined bolus contract. Each set must therefore match
        /// its own serialized data. When set, a cancelled note is added to the description.
        /// </summary>
        [XmlElement(ElementName = "Cancelled")]
        [DataMember(Name = "Cancelled", Order = 3)]
        public Boolean Cancelled { get; set; }

        /// <summary>
        /// The itemized layout prints it only when positive; the template prints it always.
        /// </summary>
        [XmlElement(ElementName = "SuggestedMealBolus")]
        [DataMember(Name = "SuggestedMealBolus", Order = 4)]
        public Decimal SuggestedMealBolus { get; set; }

        /// <summary>
        /// Follows the same printing rule as SuggestedMealBolus.
        /// </summary>
        [XmlElement(ElementName = "SuggestedCorrectionBolus")]
        [DataMember(Name = "SuggestedCorrectionBolus", Order = 5)]
        public Decimal SuggestedCorrectionBolus { get; set; }

        /// <summary>
        /// Carbs, with which bolus has been calculated
        /// </summary>
        [XmlElement(ElementName = "CalcCarbs")]
        [DataMember(Name = "CalcCarbs", Order = 6)]
        public Decimal CalcCarbs { get; set; }

        /// <summary>
        /// IC ratio, with which bolus has been calculated
        /// </summary>
        [XmlElement(ElementName = "CalcICRatio")]
        [DataMember(Name = "CalcICRatio", Order = 7)]
        public Decimal CalcICRatio { get; set; }

        /// <summary>
        /// Wrapped in sBloodGlucose with eBGValueType.Unknown and printed in the requested unit.
        /// </summary>
        [XmlElement(ElementName = "CalcBG")]
        [DataMember(Name = "CalcBG", Order = 8)]
        public Decimal CalcBG { get; set; }

        /// <summary>
        /// The target BG, used for calculation the bolus
        /// </summary>
        [XmlElement(ElementName = "CalcTargetBG")]
        [DataMember(Name = "CalcTargetBG", Order = 9)]
        public Decimal CalcTargetBG { get; set; }

        /// <summary>
        /// Correction Factor, with which bolus has been calculated
        /// </summary>
        [XmlElement(ElementName = "CalcCorrectionFactor")]
        [DataMember(Name = "CalcCorrectionFactor", Order = 10)]
        public Decimal CalcCorrectionFactor { get; set; }

        /// <summary>
        /// Duration of insulin activity (DIA), with which bolus has been calculated
        /// </summary>
        [XmlElement(ElementName = "CalcDurationInsulinActivity")]
        [DataMember(Name = "CalcDurationInsulinActivity", Order = 11)]
        public Decimal CalcDurationInsulinActivity { get; set; }

        /// <summary>
        /// In the itemized layout a positive value is printed both among the results and among the
        /// parameters.
        /// </summary>
        [XmlElement(ElementName = "IOB")]
        [DataMember(Name = "IOB", Order = 12)]
        public Decimal IOB { get; set; }

        /// <summary>
        /// Printed only by the template layout; the itemized layout here has no adjustment line.
        /// </summary>
        [XmlElement(ElementName = "IobAdjustmentInU")]
        [DataMember(Name = "IobAdjustmentInU", Order = 13)]
        public Decimal IobAdjustmentInU { get; set; }

        /// <summary>
        /// Only BolusCalculatorAdvised selects the itemized layout with its early return.
        /// </summary>
        [XmlElement(ElementName = "IOBHandlingMode")]
        [DataMember(Name = "IOBHandlingMode", Order = 14)]
        public eIOBHandlingMode IOBHandlingMode { get; set; }

        /// <summary>
        /// Printed only by the template layout.
        /// </summary>
        [XmlElement(ElementName = "BGCorrectionInU")]
        [DataMember(Name = "BGCorrectionInU", Order = 15)]
        public Decimal BGCorrectionInU { get; set; }

        /// <summary>
        /// Gates all calculation details and the extended amount line; without it, AmountOfBolus
        /// never appears in the description.
        /// </summary>
        [XmlElement(ElementName = "Calculated")]
        [DataMember(Name = "Calculated", Order = 16)]
        public Boolean Calculated { get; set; }

        /// <summary>
        /// BolusType - remembering what the initial bolus type was.
        /// </summary>
        [XmlElement(ElementName = "BolusType")]
        [DataMember(Name = "BolusType", Order = 17)]
        public eBolusType BolusType { get; set; }

        /// <summary>
        /// calculated amount of bolus without factoring in any of: rounded down, ignore IOB, adjust IOB
        /// </summary>
        [XmlElement(ElementName = "CalculatedAmountOfBolus")]
        [DataMember(Name = "CalculatedAmountOfBolus", Order = 18)]
        public Decimal CalculatedAmountOfBolus { get; set; }

        #endregion

        #region Methods
        /// <summary>
        /// Gets the value of the event casted to decimal as formated string.
        /// </summary>
        /// <returns></returns>
        public override string GetValueAsText(iFormatting poFormatting)
        {
            // Gives the same result as AmountOfBolus.ToString("N2") in the current culture, e.g.
            // 1.5 becomes "1.50".
            return string.Format("{0:N2}", this.AmountOfBolus);
        }

        /// <summary>
        /// Gets the value of the event casted to decimal.
        /// </summary>
        /// <returns></returns>
        public override decimal GetValueAsDecimal(iFormatting poFormatting)
        {
            // The whole bolus is the extended amount, so no sum is formed here, unlike the
            // combined bolus.
            return this.AmountOfBolus;
        }

        /// <summary>
        /// Gets the formatted information from device.
        /// </summary>
        public override string GetFormattedInformationFromDevice(eBloodGlucoseUnit peBloodGlucoseUnit)
        {
            // Only the duration in minutes goes into the head line; the amount is added later, and
            // only in the Calculated branch.
            String lcFormattedInformation = String.Format(MylifeTranslationDesigner.GetString("ExtendedBolusInformation"), this.DurationInMin);

            // add the bolus calculation details
            if (Calculated)
            {
                // Unit label appended after every blood glucose value.
                string unitBGValue = peBloodGlucoseUnit.GetTranslation();
                // Raw stored numbers are wrapped so each can be read through AsMgDl or AsMmolL.
                var lcBGValueCalc = new sBloodGlucose(CalcBG, eBGValueType.Unknown);
                var lcTargetValueCalc = new sBloodGlucose(CalcTargetBG, eBGValueType.Unknown);
                var lcCorrectionFactorValueCalc = new sBloodGlucose(CalcCorrectionFactor, eBGValueType.Unknown);

                // Advised mode prints only positive values, each on a new line, then returns at
                // the end of this block.
                if (this.IOBHandlingMode == eIOBHandlingMode.BolusCalculatorAdvised)
                {
                    // Example: a correction of 1.2 and a meal bolus of 0 give one line, the
                    // "CorrectionBolus" label followed by ": 1.2 U".
                    if (SuggestedCorrectionBolus > decimal.Zero)
                    {
                        lcFormattedInformation += System.Environment.NewLine + MylifeTranslationDesigner.GetString("CorrectionBolus")
                                            + ": " + this.SuggestedCorrectionBolus.ToString() + " U";
                    }
                    if (SuggestedMealBolus > decimal.Zero)
                    {
                        lcFormattedInformation += System.Environment.NewLine + MylifeTranslationDesigner.GetString("MealBolus")
                                                    + ": " + this.SuggestedMealBolus.ToString() + " U";
                    }
                    // A positive IOB appears here and again among the parameters below.
                    if (IOB > decimal.Zero)
                    {
                        lcFormattedInformation += System.Environment.NewLine + MylifeTranslationDesigner.GetString("ActiveInsulin")
                                                + ": " + this.IOB.ToString() + " U";
                    }
                    // Uses the "SuggestedBolus" label, where the combined bolus uses the
                    // "CalculatedBolusWas" format.
                    if (CalculatedAmountOfBolus > decimal.Zero)
                    {
                        lcFormattedInformation += System.Environment.NewLine + MylifeTranslationDesigner.GetString("SuggestedBolus")
                                                + ": " + this.CalculatedAmountOfBolus.ToString() + " U";
                    }

                    // now add parameters used for calculation
                    if (lcBGValueCalc.AsMgDl > decimal.Zero
                        || lcTargetValueCalc.AsMgDl > decimal.Zero
                        || lcCorrectionFactorValueCalc.AsMgDl > decimal.Zero
                        || CalcCarbs > decimal.Zero
                        || CalcICRatio > decimal.Zero
                        || IOB > decimal.Zero
                        || CalcDurationInsulinActivity > decimal.Zero)
                    {
                        // The header appears only if some parameter is positive. The blood glucose
                        // tests in the condition read AsMgDl whatever unit was requested, while
                        // the lines below test the requested unit.
                        lcFormattedInformation += System.Environment.NewLine + System.Environment.NewLine + MylifeTranslationDesigner.GetString("CalculationParameters");
                    }

                    // MG_DL reads AsMgDl; every other unit value goes to the mmol/L branch.
                    if (peBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL)
                    {
                        // A value of zero or less in the chosen unit leaves its line out.
                        if (lcBGValueCalc.AsMgDl > decimal.Zero)
                        {
                            lcFormattedInformation += System.Environment.NewLine + MylifeTranslationDesigner.GetString("TypedInBG")
                                                                + ": " + lcBGValueCalc.AsMgDl.ToString() + " " + unitBGValue;
                        }
                        if (lcTargetValueCalc.AsMgDl > decimal.Zero)
                        {
                            lcFormattedInformation += System.Environment.NewLine + MylifeTranslationDesigner.GetString("BGTargetValue")
                                                                + ": " + lcTargetValueCalc.AsMgDl.ToString() + " " + unitBGValue;
                        }
                        // The correction factor is shown as glucose per unit of insulin.
                        if (lcCorrectionFactorValueCalc.AsMgDl > decimal.Zero)
                        {
                            lcFormattedInformation += System.Environment.NewLine + MylifeTranslationDesigner.GetString("BolusCalcCorrectionFactor")
                                                            + ": " + lcCorrectionFactorValueCalc.AsMgDl.ToString() + " " + unitBGValue + " / U";
                        }
                    }
                    else
                    {
                        // Mirrors the mg/dL lines, reading AsMmolL.
                        if (lcBGValueCalc.AsMmolL > decimal.Zero)
                        {
                            lcFormattedInformation += System.Environment.NewLine + MylifeTranslationDesigner.GetString("TypedInBG")
                                                                + ": " + lcBGValueCalc.AsMmolL.ToString() + " " + unitBGValue;
                        }
                        if (lcTargetValueCalc.AsMmolL > decimal.Zero)
                        {
                            lcFormattedInformation += System.Environment.NewLine + MylifeTranslationDesigner.GetString("BGTargetValue")
                                                                + ": " + lcTargetValueCalc.AsMmolL.ToString() + " " + unitBGValue;
                        }
                        if (lcCorrectionFactorValueCalc.AsMmolL > decimal.Zero)
                        {
                            lcFormattedInformation += System.Environment.NewLine + MylifeTranslationDesigner.GetString("BolusCalcCorrectionFactor")
                                                            + ": " + lcCorrectionFactorValueCalc.AsMmolL.ToString() + " " + unitBGValue + " / U";
                        }
                    }
                    // Carbs use the "FoodIntakeG" label as their unit.
                    if (CalcCarbs > decimal.Zero)
                    {
                        lcFormattedInformation += System.Environment.NewLine + MylifeTranslationDesigner.GetString("Carbohydrates")
                                                            + ": " + this.CalcCarbs.ToString() + " " + MylifeTranslationDesigner.GetString("FoodIntakeG");
                    }
                    // The IC ratio is shown in the "FoodIntakeG" unit per unit of insulin.
                    if (CalcICRatio > decimal.Zero)
                    {
                        lcFormattedInformation += System.Environment.NewLine + MylifeTranslationDesigner.GetString("ICRatio")
                                                            + ": " + this.CalcICRatio.ToString() + " " + MylifeTranslationDesigner.GetString("FoodIntakeG") + " / U";
                    }
                    // Second printing of a positive IOB, this time as a parameter.
                    if (IOB > decimal.Zero)
                    {
                        lcFormattedInformation += System.Environment.NewLine + MylifeTranslationDesigner.GetString("ActiveInsulin")
                                                    + ": " + this.IOB.ToString() + " U";
                    }
                    // Insulin duration uses "ExerciseDurationMin" as its unit label.
                    if (CalcDurationInsulinActivity > decimal.Zero)
                    {
                        lcFormattedInformation += System.Environment.NewLine + MylifeTranslationDesigner.GetString("BolusCalcInsulinDuration")
                                                            + ": " + this.CalcDurationInsulinActivity.ToString() + " " + MylifeTranslationDesigner.GetString("ExerciseDurationMin");
                    }
                    // Advised mode adds the extended amount line and the cancelled note here
                    // and returns.
                    lcFormattedInformation += System.Environment.NewLine + string.Format(MylifeTranslationDesigner.GetString("Msg_Bolus_ExtendedValue"), this.AmountOfBolus.ToString() + " " + MylifeTranslationDesigner.GetString("UnitsInsulin"));
                    // The cancelled note follows the amount line after a blank line.
                    if (Cancelled)
                    {
                        lcFormattedInformation += System.Environment.NewLine + System.Environment.NewLine + MylifeTranslationDesigner.GetString("BolusCancelledSing").Substring(0, MylifeTranslationDesigner.GetString("BolusCancelledSing").IndexOf(":"));
                    }
                    // Returning here keeps the template and the second cancelled block from
                    // running in advised mode.
                    return lcFormattedInformation;
                }
                // Appended straight after the head line without a line break, so any separation
                // comes from the translations.
                lcFormattedInformation += string.Format(MylifeTranslationDesigner.GetString("Msg_Bolus_ExtendedValue"), this.AmountOfBolus.ToString() + " " + MylifeTranslationDesigner.GetString("UnitsInsulin"));
                // Twelve values in fixed order: correction, meal and calculated bolus, blood
                // glucose, target, correction factor, BG correction, IOB adjustment, carbs, IC
                // ratio, IOB and insulin duration. Zero values are printed too. Each argument but
                // the last ends with a line break, and the break appended after Format closes the
                // last one.
                lcFormattedInformation += string.Format(
                    MylifeTranslationDesigner.GetString("Msg_Bolus_CalculationDetails_progressive"),
                    SuggestedCorrectionBolus.ToString() + " " + MylifeTranslationDesigner.GetString("UnitsInsulin") + System.Environment.NewLine,
                    SuggestedMealBolus.ToString() + " " + MylifeTranslationDesigner.GetString("UnitsInsulin") + System.Environment.NewLine,
                    CalculatedAmountOfBolus.ToString() + " " + MylifeTranslationDesigner.GetString("UnitsInsulin") + System.Environment.NewLine,
                    (peBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL ? lcBGValueCalc.AsMgDl : lcBGValueCalc.AsMmolL).ToString() + " " + unitBGValue + System.Environment.NewLine,
                    (peBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL ? lcTargetValueCalc.AsMgDl : lcTargetValueCalc.AsMmolL).ToString() + " " + unitBGValue + System.Environment.NewLine,
                    (peBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL ? lcCorrectionFactorValueCalc.AsMgDl : lcCorrectionFactorValueCalc.AsMmolL).ToString() + " " + unitBGValue + "/U" + System.Environment.NewLine,
                    this.BGCorrectionInU.ToString() + " " + MylifeTranslationDesigner.GetString("UnitsInsulin") + System.Environment.NewLine,
                    this.IobAdjustmentInU.ToString() + " " + MylifeTranslationDesigner.GetString("UnitsInsulin") + System.Environment.NewLine,
                    this.CalcCarbs.ToString() + " " + MylifeTranslationDesigner.GetString("FoodIntakeG") + System.Environment.NewLine,
                    this.CalcICRatio.ToString() + " " + MylifeTranslationDesigner.GetString("FoodIntakeG") + " / " + MylifeTranslationDesigner.GetString("UnitsInsulin") + System.Environment.NewLine,
                    this.IOB.ToString() + " " + MylifeTranslationDesigner.GetString("UnitsInsulin") + System.Environment.NewLine,
                    this.CalcDurationInsulinActivity.ToString() + " " + MylifeTranslationDesigner.GetString("ExerciseDurationMin")) + System.Environment.NewLine;

                // In the template path, the cancelled note follows a blank line whenever text
                // already precedes it.
                if (Cancelled)
                {
                    if (lcFormattedInformation.Equals(string.Empty))
                    {
                        // Precondition: "BolusCancelledSing" must contain a colon, since only the
                        // text before the first colon is kept; with no colon, Substring receives
                        // -1 and throws ArgumentOutOfRangeException.
                        lcFormattedInformation += MylifeTranslationDesigner.GetString("BolusCancelledSing").Substring(0, MylifeTranslationDesigner.GetString("BolusCancelledSing").IndexOf(":"));
                    }
                    else
                    {
                        lcFormattedInformation += System.Environment.NewLine + System.Environment.NewLine + MylifeTranslationDesigner.GetString("BolusCancelledSing").Substring(0, MylifeTranslationDesigner.GetString("BolusCancelledSing").IndexOf(":"));
                    }
                }
            }
            else if (Cancelled == true)
            {
                // "Empfohlene Bolusmenge wurde sowieso nicht berechnet"
                lcFormattedInformation += MylifeTranslationDesigner.GetString("BolusCancelledSing").Substring(0, MylifeTranslationDesigner.GetString("BolusCancelledSing").IndexOf(":"));
            }

            // Without Calculated the result is the head line, with the cancelled note directly
            // after it when Cancelled is set.
            return lcFormattedInformation;
        }
        #endregion
    }
}
