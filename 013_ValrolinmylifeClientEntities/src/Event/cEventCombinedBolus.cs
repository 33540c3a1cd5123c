/*
 * Records a combined bolus, which is an immediate portion plus an extended portion delivered over
 * a duration. It also stores the bolus-calculator inputs and results that were used for it, and
 * serializes everything through both XmlSerializer and DataContract under the same element names.
 * Generic event consumers see the sum of both portions as the event's value and text.
 * GetFormattedInformationFromDevice builds a localized multi-line description: a head line with
 * both amounts and the duration, then calculation details (only when Calculated is set) in one of
 * two layouts chosen by IOBHandlingMode, then a cancelled note. All properties are plain auto
 * properties, so the description reflects whatever values are set when it is called.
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
    /// Event to save combined bolus (immediately and extended). 
    /// </summary>
    [XmlType(Namespace = "Valrolin.mylife.2012.10.23")]
    [DataContract(Namespace = "Valrolin.mylife.2012.10.23", Name = "cEventCombinedBolus")]
    public class cEventCombinedBolus : cEvent
    {
        /// <summary>
        /// Contains the amount of bolused insulin. 
        /// </summary>
        [XmlElement(ElementName = "AmountOfBolus")]
        [DataMember(Name = "AmountOfBolus", Order = 0)]
        public Decimal AmountOfBolus { get; set; }

        /// <summary>
        /// Contains the amount of bolused insulin. 
        /// </summary>
        [XmlElement(ElementName = "AmountOfBolusImmediate")]
        [DataMember(Name = "AmountOfBolusImmediate", Order = 1)]
        public Decimal AmountOfBolusImmediate { get; set; }

        /// <summary>
        /// Gets or sets the duration in label. (in units of time of the medium device)
        /// </summary>
        [XmlElement(ElementName = "DurationInLabel")]
        [DataMember(Name = "DurationInLabel", Order = 2)]
        public int DurationInLabel { get; set; }

        /// <summary>
        /// Sum of bolus = immediate bolus + extended bolus
        /// </summary>
        public decimal SumOfBolus
        {
            // Read-only and without serialization attributes, so neither serializer writes it. It
            // is recomputed from the two stored amounts on every read, e.g. 2.50 in AmountOfBolus
            // plus 1.00 immediate gives 3.50.
            get { return AmountOfBolus + AmountOfBolusImmediate; }
        }

        /// <summary>
        /// Duration in minutes, passed as the third argument of the head line in the description;
        /// DurationInLabel is not read by any formatting here.
        /// </summary>
        [XmlElement(ElementName = "DurationInMin")]
        [DataMember(Name = "DurationInMin", Order = 3)]
        public int DurationInMin { get; set; }


        /// <summary>
        /// When set, a cancelled note ends the description, after a blank line if calculation
        /// details were written.
        /// </summary>
        [XmlElement(ElementName = "Cancelled")]
        [DataMember(Name = "Cancelled", Order = 4)]
        public Boolean Cancelled { get; set; }

        /// <summary>
        /// Gates every calculation detail in the description; when false, none of the calculator
        /// fields are printed.
        /// </summary>
        [XmlElement(ElementName = "Calculated")]
        [DataMember(Name = "Calculated", Order = 5)]
        public Boolean Calculated { get; set; }

        /// <summary>
        /// calculated amount of bolus without factoring in any of: rounded down, ignore IOB, adjust IOB
        /// </summary>
        [XmlElement(ElementName = "CalculatedAmountOfBolus")]
        [DataMember(Name = "CalculatedAmountOfBolus", Order = 6)]
        public Decimal CalculatedAmountOfBolus { get; set; }

        /// <summary>
        /// BolusType - remembering what the initial bolus type was.
        /// </summary>
        [XmlElement(ElementName = "BolusType")]
        [DataMember(Name = "BolusType", Order = 7)]
        public eBolusType BolusType { get; set; }

        /// <summary>
        /// The itemized layout prints it only when greater than zero; the template layout prints it
        /// even when it is zero.
        /// </summary>
        [XmlElement(ElementName = "SuggestedMealBolus")]
        [DataMember(Name = "SuggestedMealBolus", Order = 8)]
        public Decimal SuggestedMealBolus { get; set; }

        /// <summary>
        /// Follows the same printing rule as SuggestedMealBolus and is the first value in both
        /// layouts.
        /// </summary>
        [XmlElement(ElementName = "SuggestedCorrectionBolus")]
        [DataMember(Name = "SuggestedCorrectionBolus", Order = 9)]
        public Decimal SuggestedCorrectionBolus { get; set; }

        /// <summary>
        /// Carbs, with which bolus has been calculated
        /// </summary>
        [XmlElement(ElementName = "CalcCarbs")]
        [DataMember(Name = "CalcCarbs", Order = 10)]
        public Decimal CalcCarbs { get; set; }

        /// <summary>
        /// IC ratio, with which bolus has been calculated
        /// </summary>
        [XmlElement(ElementName = "CalcICRatio")]
        [DataMember(Name = "CalcICRatio", Order = 11)]
        public Decimal CalcICRatio { get; set; }

        /// <summary>
        /// Raw blood glucose number; the description wraps it in sBloodGlucose with
        /// eBGValueType.Unknown and prints it through AsMgDl or AsMmolL depending on the requested
        /// unit.
        /// </summary>
        [XmlElement(ElementName = "CalcBG")]
        [DataMember(Name = "CalcBG", Order = 12)]
        public Decimal CalcBG { get; set; }

        /// <summary>
        /// The target BG, used for calculation the bolus
        /// </summary>
        [XmlElement(ElementName = "CalcTargetBG")]
        [DataMember(Name = "CalcTargetBG", Order = 13)]
        public Decimal CalcTargetBG { get; set; }

        /// <summary>
        /// Correction Factor, with which bolus has been calculated
        /// </summary>
        [XmlElement(ElementName = "CalcCorrectionFactor")]
        [DataMember(Name = "CalcCorrectionFactor", Order = 14)]
        public Decimal CalcCorrectionFactor { get; set; }

        /// <summary>
        /// Duration of insulin activity (DIA), with which bolus has been calculated
        /// </summary>
        [XmlElement(ElementName = "CalcDurationInsulinActivity")]
        [DataMember(Name = "CalcDurationInsulinActivity", Order = 15)]
        public Decimal CalcDurationInsulinActivity { get; set; }

        /// <summary>
        /// Active insulin. In the itemized layout a positive value is printed twice, once among the
        /// results and once among the calculation parameters, and on its own it is enough to make
        /// the parameter header appear.
        /// </summary>
        [XmlElement(ElementName = "IOB")]
        [DataMember(Name = "IOB", Order = 16)]
        public Decimal IOB { get; set; }

        /// <summary>
        /// The itemized layout prints it only when positive, through the "IOBAdjustment" format;
        /// the template layout always prints it.
        /// </summary>
        [XmlElement(ElementName = "IobAdjustmentInU")]
        [DataMember(Name = "IobAdjustmentInU", Order = 17)]
        public Decimal IobAdjustmentInU { get; set; }

        /// <summary>
        /// Only the template layout prints this value; the itemized layout never shows it.
        /// </summary>
        [XmlElement(ElementName = "BGCorrectionInU")]
        [DataMember(Name = "BGCorrectionInU", Order = 18)]
        public Decimal BGCorrectionInU { get; set; }

        /// <summary>
        /// Only eIOBHandlingMode.BolusCalculatorAdvised selects the itemized layout; every other
        /// value selects the single template.
        /// </summary>
        [XmlElement(ElementName = "IOBHandlingMode")]
        [DataMember(Name = "IOBHandlingMode", Order = 19)]
        public eIOBHandlingMode IOBHandlingMode { get; set; }

        /// <summary>
        /// Gets the value of the event casted to decimal as formated string.
        /// </summary>
        /// <returns></returns>
        public override string GetValueAsText(iFormatting poFormatting)
        {
            // Formats the sum with two decimals and the current culture's separators, e.g. 3.5
            // becomes "3.50" under en-US.
            return SumOfBolus.ToString("N2");
        }

        /// <summary>
        /// Gets the value of the event casted to decimal.
        /// </summary>
        /// <returns></returns>
        public override decimal GetValueAsDecimal(iFormatting poFormatting)
        {
            // Returns the same sum that the text view shows, so the numeric and text values of the
            // event agree.
            return this.SumOfBolus;
        }

        /// <summary>
        /// Gets the formatted information from device.
        /// </summary>
        public override string GetFormattedInformationFromDevice(eBloodGlucoseUnit peBloodGlucoseUnit)
        {
            // Built by repeated concatenation; each section after the head line adds its own
            // leading line break.
            var lcFormattedInformation = String.Empty;

            // Arguments are passed as immediate amount, extended amount and duration in minutes,
            // and the translation decides where each appears. This line is always written,
            // whatever the other flags are.
            lcFormattedInformation += String.Format(MylifeTranslationDesigner.GetString("CombinedBolusInformation"), this.AmountOfBolusImmediate, this.AmountOfBolus, this.DurationInMin);

            // add the bolus calculation details
            if (Calculated)
            {
                // Unit label for the requested unit, appended after every blood glucose value in
                // both layouts.
                string unitBGValue = peBloodGlucoseUnit.GetTranslation();
                // These wrappers are created even for the template layout, which prints their
                // values without any zero check.
                var lcBGValueCalc = new sBloodGlucose(CalcBG, eBGValueType.Unknown);
                var lcTargetValueCalc = new sBloodGlucose(CalcTargetBG, eBGValueType.Unknown);
                var lcCorrectionFactorValueCalc = new sBloodGlucose(CalcCorrectionFactor, eBGValueType.Unknown);

                // The itemized layout prints only positive values, each on its own line; any other
                // mode goes to the single template in the else branch.
                if (IOBHandlingMode == eIOBHandlingMode.BolusCalculatorAdvised)
                {
                    // Example: a correction of 0 and a meal bolus of 2.4 produce just one line,
                    // the "MealBolus" label followed by ": 2.4 U". decimal.ToString keeps the
                    // stored scale, so 2.40 prints as "2.40".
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
                    if (IOB > decimal.Zero)
                    {
                        lcFormattedInformation += System.Environment.NewLine + MylifeTranslationDesigner.GetString("ActiveInsulin")
                                + ": " + this.IOB.ToString() + " U";
                    }
                    // The adjustment is formatted into the "IOBAdjustment" translation rather than
                    // given a label and unit here.
                    if (IobAdjustmentInU > decimal.Zero)
                    {
                        //System.Environment.NewLine is unnecessary if no previous content
                        if (lcFormattedInformation.Equals(string.Empty))
                        {
                            // Taken when nothing precedes it, so the text does not start with a
                            // line break.
                            lcFormattedInformation += string.Format(MylifeTranslationDesigner.GetString("IOBAdjustment"), this.IobAdjustmentInU);
                        }
                        else
                        {
                            lcFormattedInformation += System.Environment.NewLine + string.Format(MylifeTranslationDesigner.GetString("IOBAdjustment"), this.IobAdjustmentInU);
                        }
                    }
                    // Printed through the "CalculatedBolusWas" format; a zero calculated amount
                    // leaves the line out.
                    if (CalculatedAmountOfBolus > decimal.Zero)
                    {
                        lcFormattedInformation += System.Environment.NewLine + string.Format(MylifeTranslationDesigner.GetString("CalculatedBolusWas"), this.CalculatedAmountOfBolus);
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
                        // The header appears only if at least one parameter is positive, and the
                        // two line breaks leave a blank line before it. The blood glucose tests in
                        // the condition above read AsMgDl regardless of unit, while the lines
                        // below test the requested unit.
                        lcFormattedInformation += System.Environment.NewLine + System.Environment.NewLine + MylifeTranslationDesigner.GetString("CalculationParameters");
                    }
                    // Only MG_DL reads AsMgDl; every other unit value falls into the mmol/L
                    // branch.
                    if (peBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL)
                    {
                        // Each blood glucose line is skipped when its value in the chosen unit is
                        // zero or less.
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
                        // The correction factor is printed as blood glucose per unit of insulin,
                        // so it goes through the same unit conversion as a glucose value.
                        if (lcCorrectionFactorValueCalc.AsMgDl > decimal.Zero)
                        {
                            lcFormattedInformation += System.Environment.NewLine + MylifeTranslationDesigner.GetString("BolusCalcCorrectionFactor") + ": "
                                                    + lcCorrectionFactorValueCalc.AsMgDl.ToString() + " " + unitBGValue + " / U ";
                        }
                    }
                    else
                    {
                        // Produces the same three lines as the mg/dL branch, read through AsMmolL
                        // instead.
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
                            lcFormattedInformation += System.Environment.NewLine + MylifeTranslationDesigner.GetString("BolusCalcCorrectionFactor") + ": "
                                                    + lcCorrectionFactorValueCalc.AsMmolL.ToString() + " " + unitBGValue + " / U";
                        }
                    }

                    // Carbs and IC ratio both use the "FoodIntakeG" label as their unit, the IC
                    // ratio per unit of insulin.
                    if (CalcCarbs > decimal.Zero)
                    {
                        lcFormattedInformation += System.Environment.NewLine + MylifeTranslationDesigner.GetString("Carbohydrates")
                                            + ": " + this.CalcCarbs.ToString() + " " + MylifeTranslationDesigner.GetString("FoodIntakeG");
                    }
                    if (CalcICRatio > decimal.Zero)
                    {
                        lcFormattedInformation += System.Environment.NewLine + MylifeTranslationDesigner.GetString("ICRatio")
                                                            + ": " + this.CalcICRatio.ToString() + " " + MylifeTranslationDesigner.GetString("FoodIntakeG") + " / U";
                    }
                    // Second printing of a positive IOB, this time as a calculation parameter.
                    if (IOB > decimal.Zero)
                    {
                        lcFormattedInformation += System.Environment.NewLine + MylifeTranslationDesigner.GetString("ActiveInsulin")
                                            + ": " + this.IOB.ToString() + " U";
                    }
                    // Shown with the "ExerciseDurationMin" label as its unit.
                    if (CalcDurationInsulinActivity > decimal.Zero)
                    {
                        lcFormattedInformation += System.Environment.NewLine + MylifeTranslationDesigner.GetString("BolusCalcInsulinDuration")
                                                            + ": " + this.CalcDurationInsulinActivity.ToString() + " " + MylifeTranslationDesigner.GetString("ExerciseDurationMin");
                    }
                }
                else
                {
                    // The template receives twelve values in fixed order: correction, meal and
                    // calculated bolus, blood glucose, target, correction factor, BG correction,
                    // IOB adjustment, carbs, IC ratio, IOB and insulin duration. Zero values are
                    // printed too. Every argument but the last ends in a line break, and the break
                    // appended after Format closes the last one. It follows the head line with no
                    // break of its own, so any separation comes from the template text.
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
                }

                // Inside the Calculated branch, the cancelled note is separated from the details
                // by a blank line.
                if (Cancelled)
                {
                    lcFormattedInformation += System.Environment.NewLine;
                    lcFormattedInformation += System.Environment.NewLine;
                    // Precondition: the "BolusCancelledSing" translation must contain a colon,
                    // since only the text before the first colon is kept. With no colon, IndexOf
                    // returns -1 and Substring throws ArgumentOutOfRangeException. For a text such
                    // as "Bolus cancelled: {0}", the note reads "Bolus cancelled".
                    lcFormattedInformation += MylifeTranslationDesigner.GetString("BolusCancelledSing").Substring(0, MylifeTranslationDesigner.GetString("BolusCancelledSing").IndexOf(":"));
                }
            }
            else if (Cancelled == true)
            {
                // "Empfohlene Bolusmenge wurde sowieso nicht berechnet"
                lcFormattedInformation += MylifeTranslationDesigner.GetString("BolusCancelledSing").Substring(0, MylifeTranslationDesigner.GetString("BolusCancelledSing").IndexOf(":"));
            }

            // With neither Calculated nor Cancelled set, the result is just the head line.
            return lcFormattedInformation;
        }
    }
}
