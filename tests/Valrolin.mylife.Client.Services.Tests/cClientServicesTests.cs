/*
 * Tests for the client services: statistics calculation, report-page event type lists,
 * preference-driven formatting, start-up task queuing and file operations. The statistics tests
 * feed one glucose reading a day at 08:00 from 4 March 2024 into cStatisticsCalculator.Process,
 * with cStatisticsCalculationOptions saying which values to compute, then read cStatisticsResult.
 * The formatting tests keep the test execution context and swap its preferences under a live
 * cDefaultFormattingService. The start-up test redirects a static file location, then polls the
 * static cTaskManager.IsTaskRunning flag between runs, so it depends on process-wide state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using NodaTime;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services.Formatting;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Time;
using Valrolin.mylife.Data.EntitiesWS;
using Xunit;

namespace Valrolin.mylife.Client.Services.Tests
{
    public class cClientServicesTests
    {
        /// <summary>
        /// Runs once, before the class is first used. The invariant culture is set on the running
        /// thread so that decimal points and time patterns match the literal strings the formatting
        /// assertions expect.
        /// </summary>
        static cClientServicesTests()
        {
            // The build lays the shipped translations beside the program.
            cLanguageService.LOCAL_APPLICATION_DATA_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mylife Software");
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Every test uses the same dot-separated date format, and only the glucose unit and the
        /// clock format vary. Each call builds a fresh preferences object, so switching preferences
        /// never changes an earlier one.
        /// </summary>
        private static cUserPreferences GetPreferences(eBloodGlucoseUnit peUnit, eTimeFormat peTimeFormat)
        {
            return new cUserPreferences
            {
                DateFormat = cDateFormatDDMMYYDot.FormatName,
                PreferredBloodGlucoseUnit = peUnit,
                PreferredTimeFormat = peTimeFormat
            };
        }

        /// <summary>
        /// Worked values in mg/dL: the mean is (60+100+120+200)/4 = 120. The deviations are -60,
        /// -20, 0 and 80, with squares summing to 10400; 10400/4 = 2600 and the square root gives
        /// 51.0, so the expected spread divides by the count, not the count minus one. In mmol/L
        /// the same figures appear rounded to one decimal, 6.7 and 2.8.
        /// </summary>
        [Theory]
        [InlineData(eBloodGlucoseUnit.MG_DL, 120.0, 51.0)]
        [InlineData(eBloodGlucoseUnit.MmolL, 6.7, 2.8)]
        public void StatisticsCalculator_GivesAverageStdDevAndRanges(eBloodGlucoseUnit peUnit, double pdAverage, double pdStdDev)
        {
            var loDateTimeService = new cDateTimeService(new cTestExecutionContext(GetPreferences(peUnit, eTimeFormat.Format24)), SystemClock.Instance);
            var ldtFrom = new LocalDate(2024, 3, 4);
            // The range covers 7 days, 4 to 10 March. The four readings fall on the first four of
            // them, at 08:00 UTC.
            var ldtTo = ldtFrom.PlusDays(6);
            // One hypo (60), two in range (100, 120) and one hyper (200), with hypo 70, target 80-140 and hyper 180 mg/dL.
            var laEvents = new[] { 60m, 100m, 120m, 200m }.Select((ldValue, liDay) => new cEventBg
            {
                EventTypeId = 1,
                Value = sBloodGlucose.FromMgDl(ldValue),
                EventDateTime = ldtFrom.PlusDays(liDay).AtMidnight().PlusHours(8).InUtc().ToInstant()
            }).ToArray<cEvent>();
            var loOptions = new cStatisticsCalculationOptions
            {
                InclusiveLower = ldtFrom,
                InclusiveUpper = ldtTo,
                PreferredBloodGlucoseUnit = peUnit,
                PatientProfile = new cPatientProfile
                {
                    GlucoseHypo = sBloodGlucose.FromMgDl(70),
                    GlucoseTargetLower = sBloodGlucose.FromMgDl(80),
                    GlucoseTargetUpper = sBloodGlucose.FromMgDl(140),
                    GlucoseHyper = sBloodGlucose.FromMgDl(180)
                }
            };
            // Only the values set here are requested from the calculator. Other result fields are
            // not asserted.
            loOptions.SetOption(eStatisticsValue.BgReadingsCount);
            loOptions.SetOption(eStatisticsValue.BgAverageValue);
            loOptions.SetOption(eStatisticsValue.BgStdDev);
            loOptions.SetOption(eStatisticsValue.BgRanges);

            var loCalculator = new cStatisticsCalculator();
            loCalculator.Process(laEvents, loOptions, loDateTimeService, ldtFrom, ldtTo, false);
            var loResult = loCalculator.Result;

            Assert.Equal(4, loResult.BgReadingsCount);
            // The theory passes doubles because attribute arguments cannot be decimals. The cast
            // turns 6.7 into 6.7m, so the comparison is exact.
            Assert.Equal((decimal)pdAverage, loResult.BgAverageValue);
            Assert.Equal((decimal)pdStdDev, loResult.BgStandardDeviation);
            Assert.Equal(1m, loResult.HypoBGAmoount);
            Assert.Equal(1m, loResult.HyperBGAmoount);
            Assert.Equal(2, loResult.WithinTargetBGAmount);
            // 2 of 4 readings lie within 80-140, giving 50 %. The single hypo, 60 below 70, is 1
            // of 4, giving 25 %.
            Assert.Equal(50.0m, loResult.WithinTargetRangeBgPercentage);
            Assert.Equal(25.0m, loResult.HypoBgPercentage);
        }

        /// <summary>
        /// Builds one reading per array element on consecutive days, and sets the range to piDays
        /// days ending on day piDays-1. For example, piDays 7 gives 4 to 10 March. Unlike the first
        /// test, the events are placed at the date service's start of day plus 8 hours, and the
        /// options also carry the date and formatting services and an empty patient profile.
        /// </summary>
        private static cStatisticsResult Calculate(decimal[] paMgDl, int piDays, eStatisticsValue peOption, eBloodGlucoseUnit peUnit = eBloodGlucoseUnit.MG_DL)
        {
            var loDateTimeService = new cDateTimeService(new cTestExecutionContext(GetPreferences(peUnit, eTimeFormat.Format24)), SystemClock.Instance);
            var ldtFrom = new LocalDate(2024, 3, 4);
            // One reading a day at 08:00, the first on the first day.
            var laEvents = paMgDl.Select((ldValue, liDay) => new cEventBg
            {
                EventTypeId = 1,
                Value = sBloodGlucose.FromMgDl(ldValue),
                EventDateTime = loDateTimeService.AtStartOfTheDay(ldtFrom.PlusDays(liDay)).Plus(Duration.FromHours(8))
            }).ToArray<cEvent>();
            var loOptions = new cStatisticsCalculationOptions
            {
                InclusiveLower = ldtFrom,
                InclusiveUpper = ldtFrom.PlusDays(piDays - 1),
                PreferredBloodGlucoseUnit = peUnit,
                DateTimeService = loDateTimeService,
                Formatting = new cDefaultFormattingService(new cTestExecutionContext(GetPreferences(peUnit, eTimeFormat.Format24))),
                PatientProfile = new cPatientProfile()
            };
            // A single option per call, so each test checks one statistic in isolation.
            loOptions.SetOption(peOption);

            var loCalculator = new cStatisticsCalculator();
            loCalculator.Process(laEvents, loOptions, loDateTimeService, loOptions.InclusiveLower, loOptions.InclusiveUpper, false);
            return loCalculator.Result;
        }

        [Fact]
        public void StatisticsCalculator_DistributionGivesTheLowestAndHighestReading()
        {
            // The readings 120, 65 and 210 fall on the first three of 7 days. The distribution
            // must report 65 as the minimum and 210 as the maximum, regardless of input order.
            var loResult = Calculate(new[] { 120m, 65m, 210m }, 7, eStatisticsValue.BgDistribution);

            Assert.Equal(65m, loResult.BgDistribution.LowestReading.AsMgDl);
            Assert.Equal(210m, loResult.BgDistribution.HighestReading.AsMgDl);
        }

        [Fact]
        public void StatisticsCalculator_QuartileAtAWholePositionIsTheMeanOfTheTwoNeighbours()
        {
            // 28 readings 1..28 at 08:00: the lower quartile sits at position 7, the upper one at 21.
            var loResult = Calculate(Enumerable.Range(1, 28).Select(i => (decimal)i).ToArray(), 28, eStatisticsValue.Quartile);

            // 0.25 × 28 = 7, so the lower quartile averages the 7th and 8th values: (7+8)/2 = 7.5.
            // The median averages the 14th and 15th values, 14.5, and the upper quartile the 21st
            // and 22nd, 21.5. All readings sit at hour 8, so that hour holds the only entry.
            Assert.Equal(7.5m, loResult.Quartile025PerHour.Single(x => x.Hour == 8).Value);
            Assert.Equal(14.5m, loResult.Quartile05PerHour.Single(x => x.Hour == 8).Value);
            Assert.Equal(21.5m, loResult.Quartile075PerHour.Single(x => x.Hour == 8).Value);
        }

        [Fact]
        public void StatisticsCalculator_EstimatesNoHbA1cWithoutReadings()
        {
            // With no readings the estimate is 0. A single reading of 154 mg/dL gives 7.0.
            Assert.Equal(0m, Calculate(new decimal[0], 7, eStatisticsValue.HbA1c).HbA1c);
            Assert.Equal(7.0m, Calculate(new[] { 154m }, 7, eStatisticsValue.HbA1c).HbA1c);
        }

        [Fact]
        public void StatisticsCalculator_EstimatesTheSameHbA1cWhenGlucoseIsShownInMmolL()
        {
            // The reading is stored in mg/dL. Choosing mmol/L for display must not change the
            // HbA1c derived from it.
            Assert.Equal(7.0m, Calculate(new[] { 154m }, 7, eStatisticsValue.HbA1c, eBloodGlucoseUnit.MmolL).HbA1c);
        }

        [Theory]
        // Stored glucose 1, 2, 27; total daily insulin 3; insulin: temporary basal 4, bolus 5, 6, 7, basal rate 17, basal 22;
        // food 8; exercise 9.
        [InlineData("Overall", "1 2 27 4 5 6 7 8 9 17 22")]
        [InlineData("Insulin", "1 2 27 4 5 6 7 8 9 17 22")]
        [InlineData("Trend", "1 2 27 4 5 6 7 8 9 17 22")]
        [InlineData("StandardDay", "1 2 27 4 5 6 7 8 17 22")]
        [InlineData("Dashboard", "4 5 6 7 17 22")]
        public void ReportPages_AskForTheStoredEventsOfTheirKinds(string ptPage, string ptStoredIds)
        {
            // The service is built with null dependencies. Only its event-type lists are used
            // here.
            var loService = new cUIChartAndStatisticsDataService(null, null);
            // The page name picks the getter, and any name not matched falls through to the
            // dashboard list. The overall view also takes a date range, here 1 March to 30 April.
            List<int> lcolTypes = ptPage == "Overall" ? loService.GetEventTypesForOverallView(new DateTime(2024, 3, 1), new DateTime(2024, 4, 30))
                : ptPage == "Insulin" ? loService.GetEventTypesForInsulinReportPage() : ptPage == "Trend" ? loService.GetEventTypesForTrendReport()
                : ptPage == "StandardDay" ? loService.GetEventTypesForStandardDayView() : loService.GetEventTypesForDashboardPage();

            // The returned predicate is applied to bare DTOs carrying only an event type id.
            var lfQuery = cDataSourcePredicates.GetEventsWithGivenEventTypeIDsQuery(null, new cUserPreferences().DefaultFilter, null, lcolTypes.ToArray());

            // Candidates keep their array order, which is why 1, 2 and 27 lead each expected
            // string. Id 3 is a candidate on every page but appears in no expected list, so it
            // must never pass the query.
            Assert.Equal(ptStoredIds, string.Join(" ", new[] { 1, 2, 27, 3, 4, 5, 6, 7, 8, 9, 17, 22 }.Where(liId => lfQuery(new Data.Entities.cEventDTO { EventTypeId = liId }))));
        }

        [Fact]
        public void FormattingService_FormatsDecimalsAndFollowsThePreferredUnitsAndTimeFormat()
        {
            // The context stays in a local because the test later replaces its preferences. The
            // same service instance must then follow the new unit and clock.
            var loContext = new cTestExecutionContext(GetPreferences(eBloodGlucoseUnit.MG_DL, eTimeFormat.Format24));
            var loFormatting = new cDefaultFormattingService(loContext);

            // Two digits are always shown: 3.1 is padded to "3.10" and 2.718 is rounded to "2.72".
            Assert.Equal("3.10", loFormatting.GetFormattedDecimal(3.1m, 2));
            Assert.Equal("2.72", loFormatting.GetFormattedDecimal(2.718m, 2));
            Assert.Equal(180m, loFormatting.GetBloodGlucoseInPreferredUnits(sBloodGlucose.FromMgDl(180)));
            Assert.Equal("13:05", loFormatting.GetFormattedTime(new LocalTime(13, 5)));

            // A change of the user preferences switches the units and the clock the service formats with.
            loContext.UpdateUserPreferencesTo(GetPreferences(eBloodGlucoseUnit.MmolL, eTimeFormat.AmPm));

            // 180 mg/dL is about 9.99 mmol/L. The conversion yields more digits, hence the
            // rounding before comparing.
            Assert.Equal(9.99m, Math.Round(loFormatting.GetBloodGlucoseInPreferredUnits(sBloodGlucose.FromMgDl(180)), 2));
            // Only the start is checked: 13:05 in the AM/PM clock becomes 1:05 without a leading
            // zero.
            Assert.StartsWith("1:05", loFormatting.GetFormattedTime(new LocalTime(13, 5)));
        }

        [Fact]
        public void FormattingService_ShowsADayOrMoreAsHoursAndTheEndOfDayAsMidnight()
        {
            var loContext = new cTestExecutionContext(GetPreferences(eBloodGlucoseUnit.MG_DL, eTimeFormat.Format24));
            var loFormatting = new cDefaultFormattingService(loContext);

            // 135 minutes is 2 h 15, shown as "02:15". 1530 minutes is 25 h 30, and hours are not
            // wrapped at 24.
            Assert.Equal("02:15", loFormatting.GetMinutesInHoursAndMinutes(135));
            Assert.Equal("25:30", loFormatting.GetMinutesInHoursAndMinutes(1530));
            // The end of the day is shown as "24:00" on the 24-hour clock and as "12:00 AM" on the
            // AM/PM clock.
            Assert.Equal("24:00", loFormatting.Get24H());

            loContext.UpdateUserPreferencesTo(GetPreferences(eBloodGlucoseUnit.MG_DL, eTimeFormat.AmPm));

            Assert.Equal("12:00 AM", loFormatting.Get24H());
        }

        [Fact]
        public void Startup_TaskLineKeepsAHashInTheUserDataPaths()
        {
            // Both paths contain '#', the character that follows the task id in a task's text
            // line. The round trip must still keep the paths whole.
            var loTask = new cTask { TaskId = "id", TaskName = "ChangeTheUserDataPath", UserDataPath = @"C:\Data\C#", UserDataPathNew = @"C:\Data\F#\new", IsFinished = "False" };

            cTask loRead = cTaskManager.ConvertTextToTask(cTaskManager.ConvertTasktoText(loTask));

            Assert.Equal((loTask.TaskName, loTask.UserDataPath, loTask.UserDataPathNew, "False"), (loRead.TaskName, loRead.UserDataPath, loRead.UserDataPathNew, loRead.IsFinished));
        }

        [Fact]
        public void Startup_QueuesATaskInTheStartupFile_ThenRunsItAndRemovesItsLine()
        {
            // Unique temporary names per run. The new path and the start-up file are derived from
            // the old path.
            string ltOldPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string ltNewPath = ltOldPath + "_new";
            string ltStartupFile = ltOldPath + "_Startup.txt";
            // The start-up file's place is fixed under the user's documents: pointed at a temporary file instead.
            typeof(cManufacturerConstants).GetField(nameof(cManufacturerConstants.SOFTWARE_DATAUPLOADER_STARTUP_FILE_LOCATION)).SetValue(null, ltStartupFile);
            Directory.CreateDirectory(Path.Combine(ltOldPath, "patient"));
            try
            {
                File.WriteAllText(ltStartupFile, string.Empty);
                // The instance is discarded, so only what its constructor does matters here.
                new cFileOperations();
                var loTask = new cTask
                {
                    TaskId = cTaskManager.GenerateTaskId(),
                    TaskName = "DeleteDataUploaderUserFolderOnAccountChangeTask",
                    UserDataPath = ltOldPath,
                    UserDataPathNew = ltNewPath,
                    IsFinished = "False"
                };

                // Queuing writes the task as a line starting with its id and '#', which the next
                // assertion looks for.
                new cStartup(new[] { loTask });
                WaitForTaskRun();
                Assert.Contains(File.ReadAllLines(ltStartupFile), ltLine => ltLine.StartsWith(loTask.TaskId + "#"));

                // The flag is raised here, so WaitForTaskRun waits until the run started by the
                // parameterless cStartup lowers it. The poll ends as soon as the flag reads false.
                cTaskManager.IsTaskRunning = true;
                new cStartup();
                WaitForTaskRun();

                // After the run, the old patient folder is gone, the new path exists and the
                // task's line has been removed from the start-up file.
                Assert.False(Directory.Exists(Path.Combine(ltOldPath, "patient")));
                Assert.True(Directory.Exists(ltNewPath));
                Assert.DoesNotContain(File.ReadAllLines(ltStartupFile), ltLine => ltLine.StartsWith(loTask.TaskId + "#"));
            }
            finally
            {
                // The cleanup runs even when an assertion fails. The new path is deleted only if
                // the task created it.
                File.Delete(ltStartupFile);
                Directory.Delete(ltOldPath, true);
                if (Directory.Exists(ltNewPath)) Directory.Delete(ltNewPath, true);
            }
        }

        [Fact]
        public void FileOperations_KeepTheOnlinePatientListWhenAFailedReadIsLogged()
        {
            var loFileOperations = new cFileOperations();
            var loOnlinePatients = new List<cPatientRightsDTO>();
            loFileOperations.setOnlinePatientList(loOnlinePatients);

            // A random name in the temporary folder, so the read targets a file that does not
            // exist.
            cFileOperations.TextFileReader(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));

            // The static instance must still hold the very same list object, not a replacement.
            Assert.Same(loOnlinePatients, cFileOperations.moInstance.getOnlinePatientList());
        }

        /// <summary>
        /// Up to 100 polls of 50 ms, about 5 seconds. If the flag is still set afterwards, the
        /// final assertion fails the test.
        /// </summary>
        private static void WaitForTaskRun()
        {
            for (int liTry = 0; liTry < 100 && cTaskManager.IsTaskRunning; liTry++)
            {
                Thread.Sleep(50);
            }
            Assert.False(cTaskManager.IsTaskRunning);
        }
    }
}
