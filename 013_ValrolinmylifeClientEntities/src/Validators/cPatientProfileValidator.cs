/*
 * Checks a patient profile with FluentValidation rules that are all declared in the constructor.
 * The glucose thresholds must run hypo, lower target, upper target, hyper. The meal time ranges
 * must follow each other through the day, with the night range fitted between dinner and
 * breakfast. The therapy-trend grading thresholds must step in order within fixed bounds. Glucose
 * values are compared in mg/dL through AsMgDl, and some messages show limits in a display unit
 * that is kept in a static field and read while the constructor builds those messages.
 */
using FluentValidation;
using FluentValidation.Results;
using NodaTime;
using Valrolin.mylife.Client.Entities.EntityBase;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Entities.Validators
{
    /// <summary>
    /// Each RuleFor below is its own rule, so one validation can report several failures at once.
    /// Rules without OverridePropertyName report under FluentValidation's default property name.
    /// </summary>
    public class cPatientProfileValidator : AbstractValidator<cPatientProfile>, IBloodGlucoseValidator
    {
        /// <summary>
        /// These keys are passed to OverridePropertyName so callers can find glucose threshold
        /// failures by a fixed name. HYPO_KEY is used by two rules, so a profile can get two
        /// failures under that one key.
        /// </summary>
        public const string HYPO_KEY = "HYPO";
        public const string HYPER_KEY = "Hyper";
        public const string UPPERTARGET_KEY = "UPPER";
        public const string LOWERTARGET_KEY = "LOWER";
        /// <summary>
        /// This field is static, so every validator instance reads and writes the same unit.
        /// Setting it on one instance changes the messages built by validators constructed
        /// afterwards.
        /// </summary>
        private static eBloodGlucoseUnit meCurrentBLoodGlucoseUnit;

        /// <summary>
        /// Every message argument, including translated strings and unit texts, is formatted here
        /// once. A validator keeps the language and unit that were current when it was built, even
        /// if they change later.
        /// </summary>
        public cPatientProfileValidator()
        {
            // Together with the next two rules this enforces hypo <= lower <= upper <= hyper in
            // mg/dL. For example, hypo 70, lower 80, upper 160 and hyper 250 passes, but lower 170
            // with upper 160 fails under UPPERTARGET_KEY.
            RuleFor(obj => obj.GlucoseTargetUpper.AsMgDl)
                .GreaterThanOrEqualTo(obj => obj.GlucoseTargetLower.AsMgDl)
                .OverridePropertyName(UPPERTARGET_KEY)
                .WithMessage(ErrorMessages.BloodGlucoseTargetRangeTwisted);

            RuleFor(obj => obj.GlucoseHyper.AsMgDl)
                .GreaterThanOrEqualTo(obj => obj.GlucoseTargetUpper.AsMgDl)
                .OverridePropertyName(HYPER_KEY)
                .WithMessage(ErrorMessages.Hyperglycaemia);

            RuleFor(obj => obj.GlucoseHypo.AsMgDl)
                .LessThanOrEqualTo(obj => obj.GlucoseTargetLower.AsMgDl)
                .OverridePropertyName(HYPO_KEY)
                .WithMessage(ErrorMessages.Hypoglycaemia);

            // The hypo value must be strictly positive, so a zero hypo fails here even when it is
            // also below the lower target.
            RuleFor(obj => obj.GlucoseHypo.AsMgDl).GreaterThan(decimal.Zero)
                .OverridePropertyName(HYPO_KEY)
                .WithMessage(string.Format(ErrorMessages.GreaterThan, MylifeTranslationDesigner.GetString("Hypoglycemia"), "0"));

            // 999 is compared against AsMgDl, so the cap is in mg/dL whatever unit is displayed.
            // This rule has no OverridePropertyName, so it is not reported under HYPER_KEY.
            RuleFor(obj => obj.GlucoseHyper.AsMgDl)
                .LessThanOrEqualTo(999)
                .WithMessage(string.Format(MylifeTranslationDesigner.GetString("ValidationError_InsertLowerValue"), MylifeTranslationDesigner.GetString("Hyperglycemia")));

            // TickOfDay compares times within one day, so night must end no later than
            // before-breakfast starts. A night ending at 06:00 with breakfast from 06:30 passes.
            RuleFor(obj => obj.NightTimeRangeTo.TickOfDay)
                .LessThanOrEqualTo(obj => obj.BeforeBreakfastTimeRangeFrom.TickOfDay)
                .WithMessage(ErrorMessages.TimeRanges,
                    MylifeTranslationDesigner.GetString("NightTime"),
                    MylifeTranslationDesigner.GetString("BeforeBreakfast"));

            // Id only anchors the rule. The Must overload hands the whole profile to
            // BeAValidNightInterval, which reads the night, after-dinner and before-breakfast
            // times. Any failure is reported under the Id property name.
            RuleFor(obj => obj.Id)
                .Must(BeAValidNightInterval)
                .WithMessage(ErrorMessages.TimeRanges, 
                    MylifeTranslationDesigner.GetString("NightTime"),
                    MylifeTranslationDesigner.GetString("BeforeBreakfast") + " / " + MylifeTranslationDesigner.GetString("AfterDinner"));

            // For each meal range, 00:00 as the end time is treated specially. When the end is not
            // midnight, the start must not be after the end. When it is midnight, the paired rule
            // below checks the start against another range's start instead.
            RuleFor(obj => obj.BeforeBreakfastTimeRangeFrom.TickOfDay)
                .LessThanOrEqualTo(obj => obj.BeforeBreakfastTimeRangeTo.TickOfDay)
                .When(obj => obj.BeforeBreakfastTimeRangeTo != new LocalTime(0, 0))
                .WithMessage(ErrorMessages.CheckEntry, MylifeTranslationDesigner.GetString("BeforeBreakfast"));

            // This rule only runs when before-breakfast ends at 00:00. It then requires its start
            // to be at or after the after-breakfast start.
            RuleFor(obj => obj.BeforeBreakfastTimeRangeFrom)
                .GreaterThanOrEqualTo(obj => obj.AfterBreakfastTimeRangeFrom)
                .When(obj => obj.BeforeBreakfastTimeRangeTo == new LocalTime(0, 0))
                .WithMessage(ErrorMessages.TimeRanges, 
                    MylifeTranslationDesigner.GetString("BeforeBreakfast"),
                    MylifeTranslationDesigner.GetString("AfterBreakfast"));

            // This rule has no midnight condition. An end of 00:00 has TickOfDay 0, so it always
            // passes, and only real end times are checked against the next range's start.
            RuleFor(obj => obj.BeforeBreakfastTimeRangeTo.TickOfDay)
                .LessThanOrEqualTo(obj => obj.AfterBreakfastTimeRangeFrom.TickOfDay)
                .WithMessage(ErrorMessages.TimeRanges,
                    MylifeTranslationDesigner.GetString("BeforeBreakfast"),
                    MylifeTranslationDesigner.GetString("AfterBreakfast"));

            // The after-breakfast pair follows the same pattern: a start-before-end check when the
            // end is not midnight, and a comparison with the after-lunch start when it is.
            RuleFor(obj => obj.AfterBreakfastTimeRangeFrom.TickOfDay)
                .LessThanOrEqualTo(obj => obj.AfterBreakfastTimeRangeTo.TickOfDay)
                .When(obj => obj.AfterBreakfastTimeRangeTo != new LocalTime(0, 0))
                .WithMessage(ErrorMessages.CheckEntry, MylifeTranslationDesigner.GetString("AfterBreakfast"));

            RuleFor(obj => obj.AfterBreakfastTimeRangeFrom)
                .GreaterThanOrEqualTo(obj => obj.AfterLunchTimeRangeFrom)
                .When(obj => obj.AfterBreakfastTimeRangeTo == new LocalTime(0, 0))
                .WithMessage(ErrorMessages.TimeRanges, 
                    MylifeTranslationDesigner.GetString("AfterBreakfast"),
                    MylifeTranslationDesigner.GetString("BeforeLunch"));

            // Each "end <= next start" rule in this chain keeps neighbouring ranges from
            // overlapping, for example after breakfast ending 10:00 and before lunch starting
            // 11:30.
            RuleFor(obj => obj.AfterBreakfastTimeRangeTo.TickOfDay)
                .LessThanOrEqualTo(obj => obj.BeforeLunchTimeRangeFrom.TickOfDay)
                .WithMessage(ErrorMessages.TimeRanges,
                    MylifeTranslationDesigner.GetString("AfterBreakfast"),
                    MylifeTranslationDesigner.GetString("BeforeLunch"));

            RuleFor(obj => obj.BeforeLunchTimeRangeFrom.TickOfDay)
                .LessThanOrEqualTo(obj => obj.BeforeLunchTimeRangeTo.TickOfDay)
                .When(obj => obj.BeforeLunchTimeRangeTo != new LocalTime(0, 0))
                .WithMessage(ErrorMessages.CheckEntry, MylifeTranslationDesigner.GetString("BeforeLunch"));

            RuleFor(obj => obj.BeforeLunchTimeRangeFrom)
                .GreaterThanOrEqualTo(obj => obj.AfterLunchTimeRangeFrom)
                .When(obj => obj.BeforeLunchTimeRangeTo == new LocalTime(0, 0))
                .WithMessage(ErrorMessages.TimeRanges, 
                    MylifeTranslationDesigner.GetString("BeforeLunch"),
                    MylifeTranslationDesigner.GetString("AfterLunch"));

            RuleFor(obj => obj.BeforeLunchTimeRangeTo.TickOfDay)
                .LessThanOrEqualTo(obj => obj.AfterLunchTimeRangeFrom.TickOfDay)
                .WithMessage(ErrorMessages.TimeRanges,
                    MylifeTranslationDesigner.GetString("BeforeLunch"),
                    MylifeTranslationDesigner.GetString("AfterLunch"));

            RuleFor(obj => obj.AfterLunchTimeRangeFrom.TickOfDay)
                .LessThanOrEqualTo(obj => obj.AfterLunchTimeRangeTo.TickOfDay)
                .When(obj => obj.AfterLunchTimeRangeTo != new LocalTime(0, 0))
                .WithMessage(ErrorMessages.CheckEntry, MylifeTranslationDesigner.GetString("AfterLunch"));

            RuleFor(obj => obj.AfterLunchTimeRangeTo.TickOfDay)
                .LessThanOrEqualTo(obj => obj.BeforeDinnerTimeRangeFrom.TickOfDay)
                .WithMessage(ErrorMessages.TimeRanges,
                    MylifeTranslationDesigner.GetString("AfterLunch"),
                    MylifeTranslationDesigner.GetString("BeforeDinner"));

            // The before-dinner pair follows the same midnight pattern, comparing with the
            // after-dinner start when its end is 00:00.
            RuleFor(obj => obj.BeforeDinnerTimeRangeFrom.TickOfDay)
                .LessThanOrEqualTo(obj => obj.BeforeDinnerTimeRangeTo.TickOfDay)
                .When(obj => obj.BeforeDinnerTimeRangeTo != new LocalTime(0, 0))
                .WithMessage(ErrorMessages.CheckEntry, MylifeTranslationDesigner.GetString("BeforeDinner"));

            RuleFor(obj => obj.BeforeDinnerTimeRangeFrom)
                .GreaterThanOrEqualTo(obj => obj.AfterDinnerTimeRangeFrom)
                .When(obj => obj.BeforeDinnerTimeRangeTo == new LocalTime(0, 0))
                .WithMessage(ErrorMessages.TimeRanges, 
                    MylifeTranslationDesigner.GetString("BeforeDinner"),
                    MylifeTranslationDesigner.GetString("AfterDinner"));

            RuleFor(obj => obj.AfterLunchTimeRangeFrom)
                .GreaterThanOrEqualTo(obj => obj.AfterDinnerTimeRangeFrom)
                .When(obj => obj.AfterLunchTimeRangeTo == new LocalTime(0, 0))
                .WithMessage(ErrorMessages.TimeRanges, 
                    MylifeTranslationDesigner.GetString("AfterLunch"),
                    MylifeTranslationDesigner.GetString("BeforeDinner"));

            RuleFor(obj => obj.BeforeDinnerTimeRangeTo.TickOfDay)
                .LessThanOrEqualTo(obj => obj.AfterDinnerTimeRangeFrom.TickOfDay)
                .WithMessage(ErrorMessages.TimeRanges,
                    MylifeTranslationDesigner.GetString("BeforeDinner"),
                    MylifeTranslationDesigner.GetString("AfterDinner"));

            RuleFor(obj => obj.AfterDinnerTimeRangeFrom.TickOfDay)
                .LessThanOrEqualTo(obj => obj.AfterDinnerTimeRangeTo.TickOfDay)
                .When(obj => obj.AfterDinnerTimeRangeTo != new LocalTime(0, 0))
                .WithMessage(ErrorMessages.CheckEntry, MylifeTranslationDesigner.GetString("AfterDinner"));

            // The check is skipped when the night starts earlier in the day than before-lunch. For
            // example, a night from 00:30 with before-lunch from 11:00 skips it, because an
            // after-dinner end of 23:00 would otherwise fail against 00:30.
            RuleFor(obj => obj.AfterDinnerTimeRangeTo)
                .LessThanOrEqualTo(obj => obj.NightTimeRangeFrom)
                .Unless(obj => obj.NightTimeRangeFrom < obj.BeforeLunchTimeRangeFrom)
                .WithMessage(ErrorMessages.TimeRanges, 
                    MylifeTranslationDesigner.GetString("AfterDinner"),
                    MylifeTranslationDesigner.GetString("NightTime"));

            // When after-dinner ends at midnight, its start must not be before the night start.
            RuleFor(obj => obj.AfterDinnerTimeRangeFrom)
                .GreaterThanOrEqualTo(obj => obj.NightTimeRangeFrom)
                .When(obj => obj.AfterDinnerTimeRangeTo == new LocalTime(0, 0))
                .WithMessage(ErrorMessages.TimeRanges, 
                    MylifeTranslationDesigner.GetString("AfterDinner"),
                    MylifeTranslationDesigner.GetString("NightTime"));
            

            #region BG Trend

            // Standard deviation thresholds must satisfy 1 <= excellent < good < satisfactory <=
            // 180 in mg/dL. The bound texts are converted into the display unit that is current at
            // construction.
            RuleFor(obj => obj.StandardDeviationExcellentSmallerThan.AsMgDl)
                .GreaterThanOrEqualTo(decimal.One)
                .WithMessage(string.Format(MylifeTranslationDesigner.GetString("TherapyTrendValueMustBeLargerOrEqualTo"),
                    MylifeTranslationDesigner.GetString("StandardDeviation"),
                    MylifeTranslationDesigner.GetString("Excellent"),
                    sBloodGlucose.FromMgDl(decimal.One).GetAsTextInUnits(CurrentBloodGlucoseUnit)));


            // LessThan is strict, so equal excellent and good thresholds fail. Each grade must
            // cover a distinct band.
            RuleFor(obj => obj.StandardDeviationExcellentSmallerThan.AsMgDl)
                .LessThan(obj => obj.StandardDeviationGoodSmallerThan.AsMgDl)
                .WithMessage(string.Format(MylifeTranslationDesigner.GetString("TherapyTrendValueMustBeSmallerThan"),
                    MylifeTranslationDesigner.GetString("StandardDeviation"),
                    MylifeTranslationDesigner.GetString("Excellent"),
                    MylifeTranslationDesigner.GetString("Good")));

            RuleFor(obj => obj.StandardDeviationGoodSmallerThan.AsMgDl)
                .LessThan(obj => obj.StandardDeviationSatisfactorySmallerThan.AsMgDl)
                .WithMessage(string.Format(MylifeTranslationDesigner.GetString("TherapyTrendValueMustBeSmallerThan"),
                    MylifeTranslationDesigner.GetString("StandardDeviation"),
                    MylifeTranslationDesigner.GetString("Good"),
                    MylifeTranslationDesigner.GetString("Satisfactory")));

            RuleFor(obj => obj.StandardDeviationSatisfactorySmallerThan.AsMgDl)
                .LessThanOrEqualTo(180)
                .WithMessage(string.Format(MylifeTranslationDesigner.GetString("TheValueOfMustBeLesserEqualTo"),
                    MylifeTranslationDesigner.GetString("StandardDeviation"),
                    MylifeTranslationDesigner.GetString("Satisfactory"),
                    sBloodGlucose.FromMgDl(180).GetAsTextInUnits(CurrentBloodGlucoseUnit)));

            // Monthly hypo counts follow the same shape as standard deviation, with 0 <= excellent
            // < good < satisfactory <= 30. These are plain numbers, so no unit conversion is used.
            RuleFor(obj => obj.AvNumberOfHyposExcellentSmallerThan)
                .GreaterThanOrEqualTo(0)
                .WithMessage(string.Format(MylifeTranslationDesigner.GetString("TherapyTrendValueMustBeLargerOrEqualTo"),
                    MylifeTranslationDesigner.GetString("AvNumberOfHyposPerMonth"),
                    MylifeTranslationDesigner.GetString("Excellent"),
                    0));

            RuleFor(obj => obj.AvNumberOfHyposExcellentSmallerThan)
                .LessThan(obj => obj.AvNumberOfHyposGoodSmallerThan)
                .WithMessage(string.Format(MylifeTranslationDesigner.GetString("TherapyTrendValueMustBeSmallerThan"),
                    MylifeTranslationDesigner.GetString("AvNumberOfHyposPerMonth"),
                    MylifeTranslationDesigner.GetString("Excellent"),
                    MylifeTranslationDesigner.GetString("Good")));

            RuleFor(obj => obj.AvNumberOfHyposGoodSmallerThan)
                .LessThan(obj => obj.AvNumberOfHyposSatisfactorySmallerThan)
                .WithMessage(string.Format(MylifeTranslationDesigner.GetString("TherapyTrendValueMustBeSmallerThan"),
                    MylifeTranslationDesigner.GetString("AvNumberOfHyposPerMonth"),
                    MylifeTranslationDesigner.GetString("Good"),
                    MylifeTranslationDesigner.GetString("Satisfactory")));

            RuleFor(obj => obj.AvNumberOfHyposSatisfactorySmallerThan)
                .LessThanOrEqualTo(30)
                .WithMessage(string.Format(MylifeTranslationDesigner.GetString("TheValueOfMustBeLesserEqualTo"),
                    MylifeTranslationDesigner.GetString("AvNumberOfHyposPerMonth"),
                    MylifeTranslationDesigner.GetString("Satisfactory"),
                    30));

            // Average glucose thresholds must satisfy 50 <= excellent < good < satisfactory <= 300
            // in mg/dL. For example, 120, 150 and 180 pass.
            RuleFor(obj => obj.AvBloodGlucoseReadingExcellentSmallerThan.AsMgDl)
                .GreaterThanOrEqualTo(50)
                .WithMessage(string.Format(MylifeTranslationDesigner.GetString("TherapyTrendValueMustBeLargerOrEqualTo"),
                    MylifeTranslationDesigner.GetString("AvBloodGlucoseReading"),
                    MylifeTranslationDesigner.GetString("Excellent"),
                    sBloodGlucose.FromMgDl(50).GetAsTextInUnits(CurrentBloodGlucoseUnit)));

            RuleFor(obj => obj.AvBloodGlucoseReadingExcellentSmallerThan.AsMgDl)
                .LessThan(obj => obj.AvBloodGlucoseReadingGoodSmallerThan.AsMgDl)
                .WithMessage(string.Format(MylifeTranslationDesigner.GetString("TherapyTrendValueMustBeSmallerThan"),
                    MylifeTranslationDesigner.GetString("AvBloodGlucoseReading"),
                    MylifeTranslationDesigner.GetString("Excellent"),
                    MylifeTranslationDesigner.GetString("Good")));

            RuleFor(obj => obj.AvBloodGlucoseReadingGoodSmallerThan.AsMgDl)
                .LessThan(obj => obj.AvBloodGlucoseReadingSatisfactorySmallerThan.AsMgDl)
                .WithMessage(string.Format(MylifeTranslationDesigner.GetString("TherapyTrendValueMustBeSmallerThan"),
                    MylifeTranslationDesigner.GetString("AvBloodGlucoseReading"),
                    MylifeTranslationDesigner.GetString("Good"),
                    MylifeTranslationDesigner.GetString("Satisfactory")));

            RuleFor(obj => obj.AvBloodGlucoseReadingSatisfactorySmallerThan.AsMgDl)
                .LessThanOrEqualTo(300)
                .WithMessage(string.Format(MylifeTranslationDesigner.GetString("TheValueOfMustBeLesserEqualTo"),
                    MylifeTranslationDesigner.GetString("AvBloodGlucoseReading"),
                    MylifeTranslationDesigner.GetString("Satisfactory"),
                    sBloodGlucose.FromMgDl(300).GetAsTextInUnits(CurrentBloodGlucoseUnit)));

            // Reading-frequency thresholds run the other way from the others. Together these rules
            // require 0 < satisfactory < good < excellent < poor <= 25, so satisfactory 2, good 3,
            // excellent 4 and poor 5 pass.
            RuleFor(obj => obj.FrequencyBgExcellentGreaterThan)
                .LessThanOrEqualTo(25)
                .WithMessage(string.Format(MylifeTranslationDesigner.GetString("TheValueOfMustBeLesserEqualTo"),
                    MylifeTranslationDesigner.GetString("NumberOfBGReadings"),
                    MylifeTranslationDesigner.GetString("Excellent"),
                    25));

            RuleFor(obj => obj.FrequencyBgPoorGreaterThan)
                .LessThanOrEqualTo(25)
                .WithMessage(string.Format(MylifeTranslationDesigner.GetString("TheValueOfMustBeLesserEqualTo"),
                    MylifeTranslationDesigner.GetString("NumberOfBGReadings"),
                    MylifeTranslationDesigner.GetString("Worse"),
                    25));

            // Strict GreaterThan means poor equal to excellent fails, and the same holds for each
            // neighbouring pair below.
            RuleFor(obj => obj.FrequencyBgPoorGreaterThan)
                .GreaterThan(obj => obj.FrequencyBgExcellentGreaterThan)
                .WithMessage(string.Format(MylifeTranslationDesigner.GetString("GreaterThanValidation"),
                    MylifeTranslationDesigner.GetString("NumberOfBGReadings") + " " + MylifeTranslationDesigner.GetString("Worse"),
                    MylifeTranslationDesigner.GetString("Excellent")));

            RuleFor(obj => obj.FrequencyBgExcellentGreaterThan)
                .GreaterThan(obj => obj.FrequencyBgGoodGreaterThan)
                .WithMessage(string.Format(MylifeTranslationDesigner.GetString("GreaterThanValidation"),
                    MylifeTranslationDesigner.GetString("NumberOfBGReadings") + " " + MylifeTranslationDesigner.GetString("Excellent"),
                    MylifeTranslationDesigner.GetString("Good")));

            RuleFor(obj => obj.FrequencyBgGoodGreaterThan)
                .GreaterThan(obj => obj.FrequencyBgSatisfactoryGreaterThan)
                .WithMessage(string.Format(MylifeTranslationDesigner.GetString("GreaterThanValidation"),
                    MylifeTranslationDesigner.GetString("NumberOfBGReadings") + " " + MylifeTranslationDesigner.GetString("Good"),
                    MylifeTranslationDesigner.GetString("Satisfactory")));

            // Zero satisfies GreaterThanOrEqual but not GreaterThan, so a satisfactory frequency
            // of 0 is rejected.
            RuleFor(obj => obj.FrequencyBgSatisfactoryGreaterThan)
                .GreaterThan(0)
                .WithMessage(string.Format(MylifeTranslationDesigner.GetString("GreaterThanValidation"),
                    MylifeTranslationDesigner.GetString("NumberOfBGReadings") + " " + MylifeTranslationDesigner.GetString("Satisfactory"),
                    0));

            #endregion
        }

        /// <summary>
        /// Returns true only when the night range fits between the after-dinner end and the
        /// before-breakfast start, allowing the range to wrap past midnight. A night range whose
        /// start equals its end takes neither branch and is reported as invalid.
        /// </summary>
        private bool BeAValidNightInterval(cPatientProfile obj, int id)
        {
            bool isValid = false;

            // A start later than the end means the night crosses midnight, for example 22:00 to
            // 06:00.
            if (obj.NightTimeRangeFrom > obj.NightTimeRangeTo)
            {
                obj.NightTimeRangeTo = obj.NightTimeRangeTo.PlusHours(24);
                obj.BeforeBreakfastTimeRangeFrom = obj.BeforeBreakfastTimeRangeFrom.PlusHours(24);
                // For 22:00 to 06:00 with after dinner ending 21:00 and before breakfast starting
                // 06:30, 22:00 >= 21:00 and 06:00 <= 06:30, so the range is valid.
                isValid = obj.NightTimeRangeFrom >= obj.AfterDinnerTimeRangeTo && obj.NightTimeRangeTo <= obj.BeforeBreakfastTimeRangeFrom;
            }
            else if (obj.NightTimeRangeFrom < obj.NightTimeRangeTo)
            {
                // Here the night stays on one side of midnight. This first case accepts a range
                // lying entirely at or after both the after-dinner end and the before-breakfast
                // start, such as 22:00 to 23:30 with dinner ending 21:00 and breakfast from 06:00.
                if (obj.NightTimeRangeFrom >= obj.AfterDinnerTimeRangeTo && obj.NightTimeRangeTo > obj.AfterDinnerTimeRangeTo && obj.NightTimeRangeFrom >= obj.BeforeBreakfastTimeRangeFrom && obj.NightTimeRangeTo >= obj.BeforeBreakfastTimeRangeFrom)
                {
                    isValid = true;
                }
                else if(obj.NightTimeRangeFrom <= obj.AfterDinnerTimeRangeTo && obj.NightTimeRangeTo <= obj.AfterDinnerTimeRangeTo && obj.NightTimeRangeFrom <= obj.BeforeBreakfastTimeRangeFrom && obj.NightTimeRangeTo <= obj.BeforeBreakfastTimeRangeFrom)
                {
                    // This second case accepts a range lying entirely at or before both reference
                    // times. For example, 00:30 to 05:30 with dinner ending 23:00 and breakfast
                    // from 06:00 passes all four comparisons.
                    isValid = true;
                }
            }
            return isValid;   
        }

        /// <summary>
        /// Reading never yields Undefined, because an unset unit is reported as mmol/L. Writing
        /// goes to the shared static field, so it affects validators constructed later but not
        /// messages that are already built.
        /// </summary>
        public eBloodGlucoseUnit CurrentBloodGlucoseUnit
        {
            get
            {
                if (meCurrentBLoodGlucoseUnit == eBloodGlucoseUnit.Undefined)
                {
                    return eBloodGlucoseUnit.MmolL;
                }
                return meCurrentBLoodGlucoseUnit;
            }
            set
            {
                meCurrentBLoodGlucoseUnit = value;
            }
        }
    }
}
