/*
 * Runs each success report indicator on two lists of readings, past and current, with a fixed
 * patient profile of mg/dL limits, and checks the change it reports and the two values in its
 * summary. The body mass index calculator is checked too. Every text the indicators ask for is
 * replaced by a bare format pattern, so a summary comes back as "past|current" and Values parses
 * it into numbers. The ratings named in the tests' comments follow from the profile limits in
 * Options.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using Autofac;
using NodaTime;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Report;
using Valrolin.mylife.Client.Report.Calculator;
using Valrolin.mylife.Client.Report.Code;
using Valrolin.mylife.Client.Report.SuccessReport;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Xunit;

namespace Valrolin.mylife.Client.Report.Tests
{
    public class cSuccessReportIndicatorTests
    {
        static cSuccessReportIndicatorTests()
        {
            // The texts the build lays beside the tests, where first run puts them for the program.
            cLanguageService.LOCAL_APPLICATION_DATA_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mylife Software");
        }

        /// <summary>
        /// Texts that only carry the two values an indicator puts into its summary: past|current.
        /// The standard deviation texts have the units in {1} and {3}; the level texts take the rating.
        /// </summary>
        private class cValueTexts : ResourceManager
        {
            public override string GetString(string ptName, CultureInfo poCulture)
            {
                // The checks run in this order, so a StandardDeviation name that ends in LevelIs
                // still yields the rating alone.
                return ptName.EndsWith("LevelIs") ? "{0}" : ptName.StartsWith("StandardDeviation") ? "{0}|{2}" : "{0}|{1}";
            }
        }

        private static readonly ResourceManager moTexts = new cValueTexts();

        private static cEventBg Bg(decimal pdMgDl, int piDay = 1, string ptMarker = null)
        {
            // Every reading lies at 08:00 UTC in January 2024, so only piDay puts readings on
            // different days; Marker stays null unless given.
            return new cEventBg { Value = sBloodGlucose.FromMgDl(pdMgDl), EventDateTime = Instant.FromUtc(2024, 1, piDay, 8, 0), Marker = ptMarker };
        }

        private static sReportCalculationOptions Options(List<cEventBg> pcolCurrent, List<cEventBg> pcolPrevious, int piTrendDays = 30)
        {
            // These are the limits the tests' ratings are read against. A standard deviation under
            // 30 is Excellent and one of 50 or more is Poor. An average under 130 is Excellent and
            // one of 170 or more is Poor. More than 1 and up to 3 readings a day is Good.
            var loProfile = new cPatientProfile
            {
                GlucoseHypo = sBloodGlucose.FromMgDl(70), GlucoseTargetLower = sBloodGlucose.FromMgDl(80), GlucoseTargetUpper = sBloodGlucose.FromMgDl(180),
                AvNumberOfHyposExcellentSmallerThan = 1, AvNumberOfHyposGoodSmallerThan = 3, AvNumberOfHyposSatisfactorySmallerThan = 5,
                StandardDeviationExcellentSmallerThan = sBloodGlucose.FromMgDl(30), StandardDeviationGoodSmallerThan = sBloodGlucose.FromMgDl(40), StandardDeviationSatisfactorySmallerThan = sBloodGlucose.FromMgDl(50),
                FrequencyBgSatisfactoryGreaterThan = 0, FrequencyBgGoodGreaterThan = 1, FrequencyBgExcellentGreaterThan = 3, FrequencyBgPoorGreaterThan = 20,
                AvBloodGlucoseReadingExcellentSmallerThan = sBloodGlucose.FromMgDl(130), AvBloodGlucoseReadingGoodSmallerThan = sBloodGlucose.FromMgDl(150), AvBloodGlucoseReadingSatisfactorySmallerThan = sBloodGlucose.FromMgDl(170)
            };
            // The trend days become the period length, and the hypo indicator scales its count by
            // it.
            return new sReportCalculationOptions(new cPatient { PatientProfile = loProfile }, pcolCurrent, pcolPrevious, TimeSpan.FromDays(piTrendDays), eBloodGlucoseUnit.MG_DL);
        }

        /// <summary>The past and current values of a summary, units left off.</summary>
        private static decimal[] Values(sDiabetesIndicator poResult)
        {
            // A failed assessment stops here and shows its FailedCalculationSummary as the
            // message.
            Assert.True(poResult.FlagAssessmentSuccessful, poResult.FailedCalculationSummary);
            // Each part is cut at its first space, which drops any unit, before parsing; the past
            // value comes first.
            return poResult.ChangeSummary.Split('|').Select(x => decimal.Parse(x.Split(' ')[0], CultureInfo.CurrentCulture)).ToArray();
        }

        [Fact]
        public void TimeInTargetRange_CountsNonControlReadingsInRangeOverAllReadings()
        {
            // 100 is in range, 120 is a control measurement, 250 is above: 1 of 3 = 33.3 %.
            var loOptions = Options(new List<cEventBg> { Bg(100), Bg(120, 1, "CS"), Bg(250) }, new List<cEventBg> { Bg(250), Bg(300) });

            var loResult = new cTimeInTargetRange().CalculateIndicator(loOptions, CultureInfo.InvariantCulture, moTexts);

            // Both previous readings, 250 and 300, are above 180, so the past value is 0 and 33.3
            // counts as better.
            Assert.Equal(eDiabetesIndicatorChange.Improved, loResult.IndicatorChange);
            Assert.Equal(new[] { 0m, 33.3m }, Values(loResult));
        }

        [Fact]
        public void TimeInTargetRange_WithOneReadingIsNotAssessed()
        {
            // One current reading is too few to assess, even though the previous list has two.
            var loResult = new cTimeInTargetRange().CalculateIndicator(Options(new List<cEventBg> { Bg(100) }, new List<cEventBg> { Bg(100), Bg(110) }), CultureInfo.InvariantCulture, moTexts);

            Assert.False(loResult.FlagAssessmentSuccessful);
            // A failed assessment reports no direction of change.
            Assert.Equal(eDiabetesIndicatorChange.Unknown, loResult.IndicatorChange);
        }

        [Fact]
        public void StandardDeviation_FromTheModule_IsThePopulationDeviation()
        {
            // Resolving through cReportsModule checks the indicator as the module registers it,
            // not just a new instance.
            var loBuilder = new ContainerBuilder();
            loBuilder.RegisterModule<cReportsModule>();
            var loIndicator = loBuilder.Build().Resolve<cStandardDeviation>();
            // 100/140: mean 120, sqrt(800 / 2) = 20 (Excellent); 100/200: sqrt(5000 / 2) = 50 (Poor).
            var loResult = loIndicator.CalculateIndicator(Options(new List<cEventBg> { Bg(100), Bg(140) }, new List<cEventBg> { Bg(100), Bg(200) }), CultureInfo.InvariantCulture, moTexts);

            Assert.Equal(eDiabetesIndicatorChange.Improved, loResult.IndicatorChange);
            // Dividing by n rather than n - 1 matters here: the sample deviation of 100/140 would
            // be sqrt(800 / 1) ≈ 28.3.
            Assert.Equal(new[] { 50m, 20m }, Values(loResult));
        }

        [Fact]
        public void StandardDeviation_WithOneReadingIsNotAssessed()
        {
            var loResult = new cStandardDeviation().CalculateIndicator(Options(new List<cEventBg> { Bg(100) }, new List<cEventBg> { Bg(100), Bg(200) }), CultureInfo.InvariantCulture, moTexts);

            Assert.False(loResult.FlagAssessmentSuccessful);
            Assert.Equal(eDiabetesIndicatorChange.Unknown, loResult.IndicatorChange);
        }

        [Fact]
        public void AvgHypos_CountsReadingsBelowTheHypoLimitPerThirtyDays()
        {
            // 6 readings below 70 over 90 days give 2.0 a month (Good); 70 itself is no hypo.
            var lcolCurrent = Enumerable.Range(1, 6).Select(i => Bg(60, i)).Concat(new[] { Bg(70) }).ToList();

            // With no previous readings the past value is 0; the current 6 hypos over 90 days are
            // scaled to 6 / 90 × 30 = 2.
            var loResult = new cAvgHypos().CalculateIndicator(Options(lcolCurrent, new List<cEventBg>(), 90), CultureInfo.InvariantCulture, moTexts);

            // Going from 0 hypos to 2 a month counts as worse.
            Assert.Equal(eDiabetesIndicatorChange.Worsened, loResult.IndicatorChange);
            Assert.Equal(new[] { 0m, 2m }, Values(loResult));
        }

        [Fact]
        public void BgTrackingFrequency_AveragesReadingsPerDayWithReadings()
        {
            // 3 readings on one day and 1 on another give 2.0 a day (Good); 1 on one day is 1.0.
            var loOptions = Options(new List<cEventBg> { Bg(100, 1), Bg(110, 1), Bg(120, 1), Bg(130, 2) }, new List<cEventBg> { Bg(100, 5) });

            // The previous single reading gives 1.0 a day, which is above 0 but not above 1 and so
            // rates Satisfactory; the current 2.0 is Good.
            var loResult = new cBgTrackingFrequency().CalculateIndicator(loOptions, CultureInfo.InvariantCulture, moTexts);

            Assert.Equal(eDiabetesIndicatorChange.Improved, loResult.IndicatorChange);
            Assert.Equal(new[] { 1m, 2m }, Values(loResult));
        }

        [Fact]
        public void AvgBGReadings_ComparesThePeriodAverages()
        {
            // Averages 110 (Excellent) now and 170 (Poor, the limit itself rates worse) before.
            var loResult = new cAvgBGReadings().CalculateIndicator(Options(new List<cEventBg> { Bg(100), Bg(120) }, new List<cEventBg> { Bg(160), Bg(180) }), CultureInfo.InvariantCulture, moTexts);

            Assert.Equal(eDiabetesIndicatorChange.Improved, loResult.IndicatorChange);
            // The averages are (160 + 180) / 2 = 170 and (100 + 120) / 2 = 110, past first.
            Assert.Equal(new[] { 170m, 110m }, Values(loResult));
        }

        /// <summary>
        /// 70 kg at 1.75 m gives 70 / 3.0625 = 22.857, rounded to 22.86; a height of 0 yields 0
        /// instead of throwing.
        /// </summary>
        [Theory]
        [InlineData(70, 175, 22.86)]
        [InlineData(70, 0, 0)]
        public void BodyMassIndex_IsWeightOverHeightSquared(int piKilograms, int piCentimeters, double pdExpected)
        {
            // The expected double is cast to decimal so it compares with the calculator's decimal
            // result.
            Assert.Equal((decimal)pdExpected, cBodyMassIndexCalculator.GetBodyMassIndex(sWeight.FromKilograms(piKilograms), sHeight.FromCentimeters(piCentimeters)));
        }

        [Fact]
        public void BodyMassIndex_GivesBackTheWeight()
        {
            // 22.86 × 1.75² = 22.86 × 3.0625 = 70.00875, read back as 70.01 kg.
            Assert.Equal(70.01m, cBodyMassIndexCalculator.GetWeight(22.86m, sHeight.FromCentimeters(175)).AsKilograms);
        }
    }
}
