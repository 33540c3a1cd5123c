/*
 * Holds the outcome of a statistics run as a bindable object derived from the MVVM Light
 * ViewModelBase. Most stored values sit behind a property whose setter goes through the Set
 * helper, so bound views hear about a value only when it actually changes. The constructor fixes
 * the blood glucose unit for the object's lifetime and builds the unit-specific translated
 * captions. It then calls ClearResults, which gives the per-day, meal and calculator lists empty
 * instances and the main counters zero. Several read-only label properties are computed from
 * insulin models, so the setters of those models raise the change notification for the dependent
 * label. Calculators fill in the values afterwards through the public setters.
 */
using GalaSoft.MvvmLight;
using NodaTime;
using System.Collections.Generic;
using Valrolin.mylife.Client.Services.Reports.Distribution;
using Valrolin.mylife.Client.Services.Reports.TrendReport;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Services.Reports
{
    /// <summary>
    /// Class for the result of the statistics calculation.
    /// 
    /// Members:
    /// 
    /// 4. BG Distribution
    ///    a. percentage of values above/below target range
    /// </summary>
    public class cStatisticsResult : ViewModelBase
    {
        #region members

        // -- Used for shared features with DiabetesManager-Formulas -- //

        private readonly eBloodGlucoseUnit moPreferredBgUnit;

        /// <summary>
        /// 1. Overall Result
        ///    a) amount BG readings
        /// </summary>
        private int miBgReadingsCount;

        /// <summary>
        /// 1. Overall Result
        ///    b) average BG values
        /// </summary>
        private decimal mdBgAverageValue;

        /// <summary>
        /// 1. Overall Result
        ///    c) average amount of BG readings per day
        /// </summary>
        private decimal mdBgAverageReadingsPerDay;

        /// <summary>
        /// 1. Overall Result
        ///    d) hyper BG percentage
        /// </summary>
        private decimal mdHyperBgPercentage;

        /// <summary>
        /// 1. Overall Result
        ///    e) hypo BG percentage
        /// </summary>
        private decimal mdHypoBgPercentage;

        /// <summary>
        /// 1. Overall Result
        ///    f) above target range percentage
        /// </summary>
        private decimal mdAboveTargetRangeBgPercentage;

        /// <summary>
        /// Set by callers through WithinTargetRangeBgPercentage; ClearResults does not touch it, so
        /// it keeps the field default of zero until assigned.
        /// </summary>
        private decimal mdWithinTargetRangeBgPercentage;

        /// <summary>
        /// Like the within-range share, this is not reset by ClearResults and starts at the field
        /// default of zero.
        /// </summary>
        private decimal mdBellowTargetRangeBgPercentage;

        /// <summary>
        /// The numeric deviation, reset to zero by ClearResults; the caption with the unit is kept
        /// separately in mtStandardDeviation.
        /// </summary>
        private decimal mdBgStandardDeviation;

        private decimal mdHbA1c;

        /// <summary>
        /// CoefficientOfVariationLabel formats this value with one decimal, or shows "0" when it is
        /// exactly zero.
        /// </summary>
        private decimal mdCoefficientOfVariation;

        /// <summary>
        /// One entry per date; ClearResults replaces it with an empty list, so it is not null after
        /// construction unless a caller later assigns null.
        /// </summary>
        private List<cDecimalToDateMap> moBasalPerDay;

        /// <summary>
        /// Also reset to an empty list by ClearResults, next to the basal and bolus per-day lists.
        /// </summary>
        private List<cDecimalToDateMap> moTotalInsulinAmountPerDay;

        /// <summary>
        /// 4. BG Distribution
        ///    b) distribution diagram on total day
        ///    c) distribution diagram on day segements
        /// </summary>
        private cBgDistributionValues moBgDistribution;

        /// <summary>
        /// 3. BG Trend Report, Median
        /// </summary>
        private List<cTrendReportValue> mcolTrendReportMeasurementsMedian;

        /// <summary>
        /// Second trend series next to the median; neither series is created by ClearResults, so
        /// both are null until a caller assigns them.
        /// </summary>
        private List<cTrendReportValue> mcolTrendReportMeasurementsMiddle;

        /// <summary>
        /// 2. Bolus and Basal Distribution
        ///    c) amount of bolus insulin
        ///    d) amount of basal insulin
        ///    e) average daily insulin percentage
        /// </summary>
        private cDecimalAndLabelModel moAverageTotalInsulin;
        /// <summary>
        /// These models back properties whose setters assign the field directly and then notify the
        /// dependent label property rather than using Set.
        /// </summary>
        private cDecimalAndLabelModel moAverageBasalInsulin;
        private cDecimalAndLabelModel moAverageBolusInulins;
        /// <summary>
        /// The bolus and basal percentage models are joined by BolusBasalRatiosPctLabel as
        /// "bolus/basal", and a null model shows as "0".
        /// </summary>
        private cDecimalAndLabelModel moAverageDailyBolusInsulinPct;
        private cDecimalAndLabelModel moAverageDailyBasalInsulinPct;

        /// <summary>
        /// Reset to an empty list by ClearResults, as are the calculator overwrite statistics.
        /// </summary>
        private List<cDecimalAndLabelModel> mcolMealBoliStatistics;
        /// <summary>
        /// Exposed as CancelledBolusCount, a decimal despite holding a count; ClearResults does not
        /// reset it.
        /// </summary>
        private decimal mdBolusCancelled;
        /// <summary>
        /// Exposed as MealBolusInsulinAmount and reset to zero by ClearResults together with
        /// MealBolusCount.
        /// </summary>
        private decimal mdMealBolusAmountInsulin;
        private int miMealBolusCount;
        private int miTemporaryBasalChangesCount;
        /// <summary>
        /// Exposed as CalculatorOverwrittenCount; reset to zero by ClearResults.
        /// </summary>
        private int miCalculatorOverwrittenCount;
        /// <summary>
        /// Exposed through AverageBoliReadingsPerDay as a double, unlike the decimal BG
        /// readings-per-day value.
        /// </summary>
        private double mdAverageBoliReadingsPerDay;
        /// <summary>
        /// Set to false by ClearResults.
        /// </summary>
        private bool mbIsCGMData;
        /// <summary>
        /// Stays at zero until assigned; ClearResults does not reset it.
        /// </summary>
        private int miDistinctDaysCount;
        /// <summary>
        /// Exposed as PercentageCGMActive; not reset by ClearResults.
        /// </summary>
        private decimal mdPercentageCGMActive;
        /// <summary>
        /// The GMI getter rounds this to one decimal through string formatting and parsing; zero is
        /// returned directly.
        /// </summary>
        private decimal mdGMI;

        /// <summary>
        /// 2. Bolus and Finger Distribution
        ///    a) bar graph insulin units (distribution for every day)
        ///    b) dinamically switch to pictogram insulin units on one single day
        /// </summary>
        private List<cDecimalToDateMap> moBolusPerDay;

        private List<cDecimalAndLabelModel> mcolCalculatorOverwritesStatistics;
        /// <summary>
        /// The hourly quartile series are not created by ClearResults, so they are null until a
        /// caller sets them.
        /// </summary>
        private List<cDecimalToHourMap> mcolQuartile025PerHour;
        private List<cDecimalToHourMap> mcolQuartile05PerHour;
        private List<cDecimalToHourMap> mcolQuartile075PerHour;
        /// <summary>
        /// Null until set; the AverageCarbPerDay getter returns "0" in that case.
        /// </summary>
        private string mtAverageCarbPerDay;

        /// <summary>
        /// Special members 22.03.17 
        /// </summary>
        private decimal mdHypoBGAmount;

        /// <summary>
        /// Exposed under the property name HyperBGAmoount; not reset by ClearResults.
        /// </summary>
        private decimal mdHyperBGAmount;
        /// <summary>
        /// Translated caption with the preferred unit inserted, built once in the constructor and
        /// never reset.
        /// </summary>
        private string mtBgAverageValueLabel;
        private string mtCgmAverageValueLabel;
        private string mtHbA1cValueLabel;
        /// <summary>
        /// Counts of readings per target band; ClearResults does not reset them.
        /// </summary>
        private int miWithinTargetBGAmount;
        private int miAboveTargetBGAmount;
        private int miBelowTargetBGAmount;
        /// <summary>
        /// AGP target range percentages and counts are kept apart from the standard target range
        /// values, and none of them is reset by ClearResults.
        /// </summary>
        private decimal mdAboveAGPTargetRangePercentage;
        private decimal mdWithinAGPTargetRangePercentage;
        private decimal mdBellowAGPTargetRangePercentage;
        private int miWithinAGPTargetAmount;
        private int miAboveAGPTargetAmount;
        private int miBelowAGPTargetAmount;
        /// <summary>
        /// Holds the caption text shown as StandardDeviationLabel, not the numeric deviation, which
        /// lives in mdBgStandardDeviation.
        /// </summary>
        private string mtStandardDeviation;
        /// <summary>
        /// Count of calculated boli; CalculatedBolusOverwrittenPct is stored separately and is not
        /// derived from this count here.
        /// </summary>
        private int miCalculatedBolusAmount;
        private decimal mdCalculatedBolusOverwrittenPct;

        #endregion members

        /// <summary>
        /// The unit is stored in a readonly field and is used in the translated captions, so a
        /// result for another unit needs a new instance.
        /// </summary>
        public cStatisticsResult(eBloodGlucoseUnit poPreferredBgUnit)
        {
            moPreferredBgUnit = poPreferredBgUnit;
            // ClearResults never sets these captions, so they keep the translated text for the
            // object's lifetime.
            HbA1cValueLabel = MylifeTranslationDesigner.GetString("EstimatedA1CPct");
            // The translated "AvgBG" text serves as the format string, and the unit's translated
            // name is passed as its first argument.
            BgAverageValueLabel = string.Format(MylifeTranslationDesigner.GetString("AvgBG"), moPreferredBgUnit.GetTranslation());
            CgmAverageValueLabel = string.Format(MylifeTranslationDesigner.GetString("AvgCGM"), moPreferredBgUnit.GetTranslation());
            // The standard deviation caption follows the same pattern, with the unit name as the
            // format argument.
            StandardDeviationLabel = string.Format(MylifeTranslationDesigner.GetString("StandardDeviationWithUnit"), moPreferredBgUnit.GetTranslation());
            // Runs after the captions are built, leaving the per-day, meal and calculator lists
            // empty and the main counters at zero.
            ClearResults();
        }

        #region properties

        // -- Used for shared features with DiabetesManager-Formulas -- //

        public eBloodGlucoseUnit PreferredBgUnit
        {
            get { return moPreferredBgUnit;}
        }

        public decimal BgAverageReadingsPerDay
        {
            get { return mdBgAverageReadingsPerDay; }
            // Set assigns the value and raises PropertyChanged only when the new value differs
            // from the current one; every Set-based setter here follows this pattern.
            set { Set(() => BgAverageReadingsPerDay, ref mdBgAverageReadingsPerDay, value); }
        }

        public List<cDecimalToDateMap> BasalPerDay
        {
            get { return moBasalPerDay; }
            set { Set(() => BasalPerDay, ref moBasalPerDay, value); }
        }

        public List<cDecimalToDateMap> TotalInsulinAmountPerDay
        {
            get { return moTotalInsulinAmountPerDay; }
            set { Set(() => TotalInsulinAmountPerDay, ref moTotalInsulinAmountPerDay, value); }
        }

        public int BgReadingsCount
        {
            get { return miBgReadingsCount; }
            set { Set(() => BgReadingsCount, ref miBgReadingsCount, value); }
        }

        public List<cDecimalToDateMap> BolusPerDay
        {
            get { return moBolusPerDay; }
            set { Set(() => BolusPerDay, ref moBolusPerDay, value); }
        }

        public List<cDecimalAndLabelModel> MealBoliStatistics
        {
            get { return mcolMealBoliStatistics; }
            set { Set(() => MealBoliStatistics, ref mcolMealBoliStatistics, value); }
        }

        public List<cDecimalAndLabelModel> CalculatorOverwritesStatistics
        {
            get { return mcolCalculatorOverwritesStatistics; }
            set { Set(() => CalculatorOverwritesStatistics, ref mcolCalculatorOverwritesStatistics, value); }
        }

        public List<cDecimalToHourMap> Quartile025PerHour
        {
            get { return mcolQuartile025PerHour; }
            set { Set(() => Quartile025PerHour, ref mcolQuartile025PerHour, value); }
        }

        public List<cDecimalToHourMap> Quartile05PerHour
        {
            get { return mcolQuartile05PerHour; }
            set { Set(() => Quartile05PerHour, ref mcolQuartile05PerHour, value); }
        }

        public List<cDecimalToHourMap> Quartile075PerHour
        {
            get { return mcolQuartile075PerHour; }
            set { Set(() => Quartile075PerHour, ref mcolQuartile075PerHour, value); }
        }

        public decimal BgAverageValue
        {
            get { return mdBgAverageValue; }
            set { Set(() => BgAverageValue, ref mdBgAverageValue, value); }
        }

        public string BgAverageValueLabel
        {
            get { return mtBgAverageValueLabel; }
            set { Set(() => BgAverageValueLabel, ref mtBgAverageValueLabel, value); }
        }

        public string CgmAverageValueLabel
        {
            get { return mtCgmAverageValueLabel; }
            set { Set(() => CgmAverageValueLabel, ref mtCgmAverageValueLabel, value); }
        }

        public string HbA1cValueLabel
        {
            get { return mtHbA1cValueLabel; }
            set { Set(() => HbA1cValueLabel, ref mtHbA1cValueLabel, value); }
        }

        public string AverageDailyInsulinLabel
        {
            // Formats the average total insulin with one decimal in the current culture, so 42.37
            // becomes "42.4"; a null model gives "0".
            get { return AverageDailyTotalInsulin == null ? "0" : string.Format("{0:N1}", AverageDailyTotalInsulin.Value); }
        }

        /// <summary>
        /// The band counts use Set, so a bound view updates only when a count actually changes.
        /// </summary>
        public int WithinTargetBGAmount
        {
            get { return miWithinTargetBGAmount; }
            set { Set(() => WithinTargetBGAmount, ref miWithinTargetBGAmount, value); }
        }

        public int AboveTargetBGAmount
        {
            get { return miAboveTargetBGAmount; }
            set { Set(() => AboveTargetBGAmount, ref miAboveTargetBGAmount, value); }
        }

        public int BelowTargetBGAmount
        {
            get { return miBelowTargetBGAmount; }
            set { Set(() => BelowTargetBGAmount, ref miBelowTargetBGAmount, value); }
        }

        public int WithinAGPTargetAmount
        {
            get { return miWithinAGPTargetAmount; }
            set { Set(() => WithinAGPTargetAmount, ref miWithinAGPTargetAmount, value); }
        }

        public int AboveAGPTargetAmount
        {
            get { return miAboveAGPTargetAmount; }
            set { Set(() => AboveAGPTargetAmount, ref miAboveAGPTargetAmount, value); }
        }

        public int BelowAGPTargetAmount
        {
            get { return miBelowAGPTargetAmount; }
            set { Set(() => BelowAGPTargetAmount, ref miBelowAGPTargetAmount, value); }
        }

        public string AverageCarbPerDay
        {
            // A null value reads as "0", so bindings do not show empty text before the carb
            // average is set.
            get { return mtAverageCarbPerDay ?? "0"; }
            set { Set(() => AverageCarbPerDay, ref mtAverageCarbPerDay, value); }
        }

        public string AverageDailyBasalInsulinLabel
        {
            // Same one-decimal formatting as the total insulin label; a null basal model gives
            // "0".
            get { return AverageDailyBasalInsulin == null ? "0" : string.Format("{0:N1}", AverageDailyBasalInsulin.Value); }
        }

        public string AverageDailyBolusInsulinLabel
        {
            get { return AverageDailyBolusInsulin == null ? "0" : string.Format("{0:N1}", AverageDailyBolusInsulin.Value); }
        }

        public double AverageBoliReadingsPerDay
        {
            get { return mdAverageBoliReadingsPerDay; }
            set { Set(() => AverageBoliReadingsPerDay, ref mdAverageBoliReadingsPerDay, value); }
        }

        public bool IsCGMData
        {
            get { return mbIsCGMData; }
            set { Set(() => IsCGMData, ref mbIsCGMData, value); }
        }

        public string BolusBasalRatiosPctLabel
        {
            get
            {
                // Each side defaults to "0" when its model is missing, so a bolus percentage of 60
                // with no basal model gives "60/0".
                string lsBolusPart = "0";
                string lsbasalPart = "0";
                if (AverageDailyBolusInsulinPct != null)
                {
                    lsBolusPart = AverageDailyBolusInsulinPct.Value.ToString();
                }
                if  (AverageDailyBasalInsulinPct != null)
                {
                    lsbasalPart = AverageDailyBasalInsulinPct.Value.ToString();
                }
                // Both parts use unformatted ToString, so they are not rounded to one decimal like
                // the N1 labels.
                return lsBolusPart + "/" + lsbasalPart;
            }
        }

        // -- Used for shared features with DiabetesManager-Formulas -- //
        public decimal HyperBgPercentage
        {
            get { return mdHyperBgPercentage; }
            set { Set(() => HyperBgPercentage, ref mdHyperBgPercentage, value); }
        }

        // -- Used for shared features with DiabetesManager-Formulas -- //
        public decimal HypoBgPercentage
        {
            get { return mdHypoBgPercentage; }
            set { Set(() => HypoBgPercentage, ref mdHypoBgPercentage, value); }
        }

        // -- Used for shared features with DiabetesManager-Formulas -- //
        public decimal HypoBGAmoount
        {
            get { return mdHypoBGAmount; }
            set { Set(() => HypoBGAmoount, ref mdHypoBGAmount, value); }
        }

        // -- Used for shared features with DiabetesManager-Formulas -- //
        public decimal HyperBGAmoount
        {
            get { return mdHyperBGAmount; }
            set { Set(() => HyperBGAmoount, ref mdHyperBGAmount, value); }
        }

        // -- Used for shared features with DiabetesManager-Formulas -- //
        public decimal AboveTargetRangeBgPercentage
        {
            get { return mdAboveTargetRangeBgPercentage; }
            set { Set(() => AboveTargetRangeBgPercentage, ref mdAboveTargetRangeBgPercentage, value); }
        }

        // -- Used for shared features with DiabetesManager-Formulas -- //
        public decimal WithinTargetRangeBgPercentage
        {
            get { return mdWithinTargetRangeBgPercentage; }
            set { Set(() => WithinTargetRangeBgPercentage, ref mdWithinTargetRangeBgPercentage, value); }
        }

        public decimal BellowTargetRangeBgPercentage
        {
            get { return mdBellowTargetRangeBgPercentage; }
            set { Set(() => BellowTargetRangeBgPercentage, ref mdBellowTargetRangeBgPercentage, value); }
        }

        // -- Used for shared features with DiabetesManager-Formulas -- //
        public decimal AboveAGPTargetRangePercentage
        {
            get { return mdAboveAGPTargetRangePercentage; }
            set { Set(() => AboveAGPTargetRangePercentage, ref mdAboveAGPTargetRangePercentage, value); }
        }

        // -- Used for shared features with DiabetesManager-Formulas -- //
        public decimal WithinAGPTargetRangePercentage
        {
            get { return mdWithinAGPTargetRangePercentage; }
            set { Set(() => WithinAGPTargetRangePercentage, ref mdWithinAGPTargetRangePercentage, value); }
        }

        // -- Used for shared features with DiabetesManager-Formulas -- //
        public decimal BellowAGPTargetRangePercentage
        {
            get { return mdBellowAGPTargetRangePercentage; }
            set { Set(() => BellowAGPTargetRangePercentage, ref mdBellowAGPTargetRangePercentage, value); }
        }

        // -- Used for shared features with DiabetesManager-Formulas -- //
        public cBgDistributionValues BgDistribution
        {
            get { return moBgDistribution; }
            set { Set(() => BgDistribution, ref moBgDistribution, value); }
        }

        // -- Used for shared features with DiabetesManager-Formulas -- //
        public decimal BgStandardDeviation
        {
            get { return mdBgStandardDeviation; }
            set { Set(() => BgStandardDeviation, ref mdBgStandardDeviation, value); }
        }

        // -- Used for shared features with DiabetesManager-Formulas -- //
        public decimal HbA1c
        {
            get { return mdHbA1c; }
            set { Set(() => HbA1c, ref mdHbA1c, value); }
        }

        // -- Used for shared features with DiabetesManager-Formulas -- //
        public decimal CoefficientOfVariation
        {
            get { return mdCoefficientOfVariation; }
            set { Set(() => CoefficientOfVariation, ref mdCoefficientOfVariation, value); }
        }

        /// <summary>
        /// Property DistinctDaysCount
        /// </summary>
        public int DistinctDaysCount
        {
            get { return miDistinctDaysCount; }
            set { Set(() => DistinctDaysCount, ref miDistinctDaysCount, value); }
        }

        public decimal PercentageCGMActive
        {
            get { return mdPercentageCGMActive; }
            set { Set(() => PercentageCGMActive, ref mdPercentageCGMActive, value); }
        }

        public string CoefficientOfVariationLabel
        {
            // Zero shows as "0" rather than "0.0"; any other value gets one decimal, so 36.27
            // gives "36.3".
            get { return CoefficientOfVariation != 0 ? string.Format("{0:N1}", CoefficientOfVariation) : "0"; }
        }

        public string StandardDeviationLabel
        {
            get { return mtStandardDeviation; }
            set { Set(() => StandardDeviationLabel, ref mtStandardDeviation, value); }
        }

        // -- Used for shared features with DiabetesManager-Formulas -- //
        public List<cTrendReportValue> TrendReportMeasurementsMedian
        {
            get { return mcolTrendReportMeasurementsMedian; }
            set { Set(() => TrendReportMeasurementsMedian, ref mcolTrendReportMeasurementsMedian, value); }
        }

        // -- Used for shared features with DiabetesManager-Formulas -- //
        public List<cTrendReportValue> TrendReportMeasurementsMiddle
        {
            get { return mcolTrendReportMeasurementsMiddle; }
            set { Set(() => TrendReportMeasurementsMiddle, ref mcolTrendReportMeasurementsMiddle, value); }
        }

        /// <summary>
        /// The value is read through AverageDailyInsulinLabel, which formats it for display.
        /// </summary>
        public cDecimalAndLabelModel AverageDailyTotalInsulin
        {
            get { return moAverageTotalInsulin; }
            set { 
                moAverageTotalInsulin = value;
                // Only AverageDailyInsulinLabel is notified, because that label reads this model;
                // no notification is raised for AverageDailyTotalInsulin itself.
                RaisePropertyChanged(() => AverageDailyInsulinLabel);
            }
        }

        public decimal CancelledBolusCount
        {
            get { return mdBolusCancelled; }
            set { Set(() => CancelledBolusCount, ref mdBolusCancelled, value); }
        }

        public cDecimalAndLabelModel AverageDailyBasalInsulin
        {
            get { return moAverageBasalInsulin; }
            set { 
                moAverageBasalInsulin = value;
                RaisePropertyChanged(() => AverageDailyBasalInsulinLabel);
            }
        }

        /// <summary>
        /// Its setter notifies AverageDailyBolusInsulinLabel, the label that formats this model.
        /// </summary>
        public cDecimalAndLabelModel AverageDailyBolusInsulin
        {
            get { return moAverageBolusInulins; }
            set { 
                moAverageBolusInulins = value;
                RaisePropertyChanged(() => AverageDailyBolusInsulinLabel);
            }
        }

        public cDecimalAndLabelModel AverageDailyBasalInsulinPct
        {
            get { return moAverageDailyBasalInsulinPct; }
            set {
                moAverageDailyBasalInsulinPct = value;
                // Both percentage setters notify BolusBasalRatiosPctLabel because it reads these
                // two models.
                RaisePropertyChanged(() => BolusBasalRatiosPctLabel);
            }
        }

        public cDecimalAndLabelModel AverageDailyBolusInsulinPct
        {
            get { return moAverageDailyBolusInsulinPct; }
            set
            {
                moAverageDailyBolusInsulinPct = value;
                RaisePropertyChanged(() => BolusBasalRatiosPctLabel);
            }
        }

        public decimal MealBolusInsulinAmount
        {
            get { return mdMealBolusAmountInsulin; }
            set { Set(() => MealBolusInsulinAmount, ref mdMealBolusAmountInsulin, value); }
        }

        public int MealBolusCount
        {
            get { return miMealBolusCount; }
            set { Set(() => MealBolusCount, ref miMealBolusCount, value); }
        }

        public int TemporaryBasalChangesCount
        {
            get { return miTemporaryBasalChangesCount; }
            set { Set(() => TemporaryBasalChangesCount, ref miTemporaryBasalChangesCount, value); }
        }

        public int CalculatorOverwrittenCount
        {
            get {return miCalculatorOverwrittenCount;}
            set { Set(() => CalculatorOverwrittenCount, ref miCalculatorOverwrittenCount, value); }
        }

        public int CalculatedBolusAmount
        {
            get { return miCalculatedBolusAmount; }
            set { Set(() => CalculatedBolusAmount, ref miCalculatedBolusAmount, value); }
        }

        public decimal CalculatedBolusOverwrittenPct
        {
            get { return mdCalculatedBolusOverwrittenPct; }
            set { Set(() => CalculatedBolusOverwrittenPct, ref mdCalculatedBolusOverwrittenPct, value); }
        }


        public decimal GMI
        {
            // Formats with one decimal and parses the text back, so 7.14 is returned as 7.1; zero
            // skips the round trip.
            get { return mdGMI != 0 ? decimal.Parse(string.Format("{0:N1}", mdGMI)) : 0; }
            set { Set(() => GMI, ref mdGMI, value); }
        }

        /// <summary>
        /// Plain auto-property without change notification; ClearResults gives it an empty
        /// dictionary keyed by date.
        /// </summary>
        public Dictionary<LocalDate, cDayEventSortModel> LogbookViewReportData { get; set; }

        #endregion properties

        #region methods

        /// <summary>
        /// Method ClearResults: Clears the results of all statistic values.
        /// </summary>
        private void ClearResults()
        {
            // 1. Overall Result
            // a) amount BG readings
            BgReadingsCount = 0;

            // a) average amount of BG readings per day
            BgAverageReadingsPerDay = decimal.Zero;

            // b) average BG values
            BgAverageValue = decimal.Zero;

            // c) standard deviation BG values
            BgStandardDeviation = decimal.Zero;

            // HbA1c and the coefficient of variation start at zero with the other overall values.
            HbA1c = decimal.Zero;

            CoefficientOfVariation = decimal.Zero;

            // 2. Bolus and Basal Distribution diagram
            // a) bar graph insulin units (distribution for every day)
            BasalPerDay = new List<cDecimalToDateMap>();

            // b) dinamically switch to pictogram insulin units on one single day
            BolusPerDay = new List<cDecimalToDateMap>();

            // c) total insulin amount per day
            TotalInsulinAmountPerDay = new List<cDecimalToDateMap>();

            // d) Meal Bolus Distribution
            MealBoliStatistics = new List<cDecimalAndLabelModel>();
            
            // e) Calculator Result
            CalculatorOverwritesStatistics = new List<cDecimalAndLabelModel>();

            // 4. BG Distribution
            // a) percentage of values above/below target range
            moBgDistribution = null;

            // 5. Distribution (Bolus, Fingerprick)
            CalculatorOverwrittenCount = 0;
            // ClearResults runs only from the constructor, where these fields are already zero, so
            // these Set calls raise nothing; the list assignments above do raise, as each new list
            // differs from null.
            TemporaryBasalChangesCount = 0;
            MealBolusInsulinAmount = 0;
            MealBolusCount = 0;

            // Only the above-range percentage is reset; the within and below percentages and the
            // AGP values keep their field default of zero.
            AboveTargetRangeBgPercentage = 0;

            // LogbookViewReportData has no Set helper, so this assignment raises no notification.
            LogbookViewReportData = new Dictionary<LocalDate, cDayEventSortModel>();

            // Starts as non-CGM data until a calculator sets the flag.
            IsCGMData = false;
        }

        #endregion methods
    }
}
