/*
 * Builds report data the way the report collector does, from events made by the event factory and
 * the chart and statistics service, and lets cTestReport write the PDF and the logbook CSV while
 * recording the paths it would open. The PDF is read back with PdfPig, as each page's words or as
 * the rectangles its drawn paths cover, whose footer top marks how low other drawings may reach.
 * The daily summary's internal view is created by reflection to check how its timelines split over
 * pages. Chart tests give a chart a cRecordingBrowser and check the scripts it would run in the
 * page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Dorbetia.UI.SvgCharts.Common;
using Dorbetia.UI.SvgCharts.Controller;
using Newtonsoft.Json.Linq;
using NodaTime;
using UglyToad.PdfPig;
using Valrolin.mylife.Client.Charts.Charts;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.EntityFactories;
using Valrolin.mylife.Client.Services.Formatting;
using Valrolin.mylife.Client.Services.Tests;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Data.TypeConverters;
using Xunit;

namespace Valrolin.mylife.Client.PDFReport.Tests
{
    public partial class cPDFReportTests
    {
        /// <summary>What 005's cPDFReport adds to aPDFReport, without the shell: it keeps the files it is asked to open.</summary>
        private class cTestReport : aPDFReport
        {
            /// <summary>
            /// The paths Create asks to open, in order; the tests expect the PDF first and the CSV
            /// second, and delete them at the end.
            /// </summary>
            public readonly List<string> OpenedFiles = new List<string>();
            public readonly List<Exception> Exceptions = new List<Exception>();
            public cTestReport(IPDFReportData poData) : base(poData) { }
            /// <summary>
            /// Returns true without starting a viewer.
            /// </summary>
            public override bool OpenFile(string ptPath) { OpenedFiles.Add(ptPath); return true; }
            /// <summary>
            /// Failures land here instead of a dialog; the tests require none.
            /// </summary>
            public override void DisplayException(Exception poException) { Exceptions.Add(poException); }
        }

        /// <summary>018's cWPFChartControl without its WPF view: resources loaded by name, scripts kept until Load hands them to the DotNetBrowser stand-in.</summary>
        private class cRecordingBrowser : iBrowserControl
        {
            public readonly List<string> Executed = new List<string>();
            /// <summary>
            /// Created with the recorder, so scripts recorded before Load can run in it afterwards.
            /// </summary>
            private readonly DotNetBrowser.Browser moBrowser = DotNetBrowser.BrowserFactory.Create();
            private string msHtml;
            private bool mbIsLoaded;
            public object GetBrowserControl() => null;
            public void SetPage(object poPage) { }
            public void SetHtml(string ptHtmls) { msHtml = ptHtmls; }
            /// <summary>
            /// Every way of adding a script ends in ExecuteScript, so Executed holds all of them in
            /// call order; CSS and script references by path are dropped.
            /// </summary>
            public void AddScript(string ptScript) { ExecuteScript(ptScript); }
            public void AddScript(string ptScriptName, string ptScript) { ExecuteScript(ptScript); }
            public void AddScriptReferenceByPath(string ptScriptPath) { }
            public void AddAssemblyScript(string ptAssemblyName, string ptScriptPath) { ExecuteScript(cResourceController.GetAssemblyEmbededResource(ptAssemblyName, ptScriptPath)); }
            public void AddCss(string ptCss) { }
            public void AddAssemblyCss(string ptAssemblyName, string ptCssPath) { AddCss(cResourceController.GetAssemblyEmbededResource(ptAssemblyName, ptCssPath)); }
            /// <summary>
            /// Before Load a script is only recorded; once loaded it also runs in the browser.
            /// </summary>
            public void ExecuteScript(string ptScript) { Executed.Add(ptScript); if (mbIsLoaded) moBrowser.ExecuteJavaScript(ptScript); }
            public void ExecuteScript(string ptScriptName, string ptScript) { ExecuteScript(ptScript); }
            public DotNetBrowser.JSValue ExecuteJavaScriptAndReturnValue(string javaScript) => moBrowser.ExecuteJavaScriptAndReturnValue(javaScript);
            /// <summary>
            /// The HTML first, then every script recorded so far in one run, and only then the
            /// loaded flag, so later scripts run at once and none runs twice.
            /// </summary>
            public void Load() { moBrowser.LoadHTML(msHtml); moBrowser.ExecuteJavaScript(string.Join(Environment.NewLine, Executed)); mbIsLoaded = true; }
            public bool IsLoaded() => mbIsLoaded;
            public void CleanUp() { }
            public void Flush() { }
        }

        /// <summary>
        /// The report's first day; mdtTo is 13 days later, so the range holds 14 days, matching
        /// Last14Days and the two weeks of events.
        /// </summary>
        private static readonly LocalDate mdtFrom = new LocalDate(2024, 3, 4);
        private static readonly LocalDate mdtTo = mdtFrom.PlusDays(13);
        /// <summary>
        /// Each test gets its own context with the manufacturer's default preferences.
        /// </summary>
        private readonly cTestExecutionContext moContext = new cTestExecutionContext(DefaultPreferences());

        private static cUserPreferences DefaultPreferences()
        {
            var loPreferences = cManufacturerDefaults.GetDefaultPreferences();
            // The dotted day-month-year format replaces the default's.
            loPreferences.DateFormat = cDateFormatDDMMYYDot.FormatName;
            return loPreferences;
        }
        private readonly cDateTimeService moDateTimeService;
        private readonly cDefaultFormattingService moFormatting;
        private readonly cPatient moPatient;

        /// <summary>
        /// Runs once per process, before any instance exists, and sets a static path every later
        /// cLanguageService reads.
        /// </summary>
        static cPDFReportTests()
        {
            // The build lays the shipped translations beside the program.
            cLanguageService.LOCAL_APPLICATION_DATA_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mylife Software");
        }

        public cPDFReportTests()
        {
            // Invariant culture on the test's thread, so numbers and texts formatted during the
            // test don't follow the machine's settings.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            moDateTimeService = new cDateTimeService(moContext, SystemClock.Instance);
            moFormatting = new cDefaultFormattingService(moContext);
            // The patient as 004's cPatientService.AddPatient completes it.
            moPatient = new cPatient { Id = Guid.NewGuid(), FirstName = "Anna", LastName = "Muster", DateOfBirth = new LocalDate(1980, 5, 17) };
            // The profile comes from the default preferences, then is bound to this patient and
            // given the default tracked events.
            moPatient.PatientProfile = moContext.GetUserPreferences().DefaultPatientProfile;
            moPatient.PatientProfile.PatientId = moPatient.Id;
            moPatient.PatientProfile.ListOfTrackedEventTypeIDs = cManufacturerDefaults.GetDefaultTrackedManufacturerEvents();
            moPatient.PatientTherapy = cPatientTherapy.EmptyTherapy;
        }

        /// <summary>
        /// Two weeks with a glucose reading at 8:00 (manual and meter, ids 2 and 1, on alternate days) and a meal at
        /// 12:00 each day, made by 004's event factory.
        /// </summary>
        private List<cEvent> GetTwoWeeksOfEvents()
        {
            var loFactory = new cEventFactory(new cDataTransportTypeConverters(), moDateTimeService);
            // Per day two events, 28 in all: glucose of 90 + 5 × day mg/dL (90 on the first day,
            // 155 on the fourteenth) at 08:00 and 60 g carbohydrate at 12:00; even days use
            // BloodGlucoseMeasurementId, odd days type 1.
            return Enumerable.Range(0, 14).SelectMany(liDay => new[]
            {
                loFactory.FromImportDataValues(Guid.NewGuid(), moPatient.Id, moDateTimeService.ConvertToInstant(mdtFrom.PlusDays(liDay).At(new LocalTime(8, 0))),
                    string.Empty, liDay % 2 == 0 ? cManufacturerEventTypes.BloodGlucoseMeasurementId : 1, sBloodGlucose.FromMgDl(90 + liDay * 5), string.Empty, true),
                loFactory.FromImportDataValues(Guid.NewGuid(), moPatient.Id, moDateTimeService.ConvertToInstant(mdtFrom.PlusDays(liDay).At(new LocalTime(12, 0))),
                    string.Empty, cManufacturerEventTypes.FoodId, sNutrition.FromCarb(60), string.Empty, true)
            }).ToList();
        }

        /// <summary>What 005's cPDFReportDataColector gathers for the chosen pages.</summary>
        private cPDFReportData GetReportData(List<cEvent> pcolEvents, params ePDFReportPage[] paPages)
        {
            var loPreferences = moContext.GetUserPreferences();
            var loStatisticsService = new cUIChartAndStatisticsDataService(moFormatting, moDateTimeService);
            // Statistics over the whole range with the overall view's statistic types and the
            // user's units, filter, profile and formats.
            var loStatistics = loStatisticsService.GetStatisticsResultsFor(pcolEvents.ToArray(), mdtFrom, mdtTo, loPreferences.PreferredNutritionUnit,
                loPreferences.PreferredBloodGlucoseUnit, loPreferences.DefaultFilter, moPatient.PatientProfile, loPreferences.DateFormat,
                loPreferences.PreferredTimeFormat, loStatisticsService.GetStatisticTypesForOverallView(), false, loPreferences);
            // Logbook view data for the same range in the user's glucose unit.
            loStatistics.LogbookViewReportData = loStatisticsService.GetLogbookViewData(mdtFrom, mdtTo, pcolEvents, loPreferences.PreferredBloodGlucoseUnit);
            // One presenter per event in the logbook's text form: the type id as label, mg/dL for
            // glucose and a fixed 60 g otherwise, with empty information.
            var lcolEntries = pcolEvents.Select(loEvent =>
            {
                var ldtLocal = moDateTimeService.GetAsLocalDateTime(loEvent.EventDateTime);
                return new cPDFReportEventPresenter
                {
                    EventTypeID = loEvent.EventTypeId,
                    DayOfWeek = moFormatting.GetDayOfWeek(ldtLocal.Date),
                    Date = moFormatting.GetShortDate(ldtLocal.Date),
                    Time = moFormatting.GetFormattedTime(ldtLocal.TimeOfDay),
                    Label = loEvent.EventTypeId.ToString(),
                    Value = loEvent is cEventBg loBg ? loBg.Value.AsMgDl.ToString() : "60",
                    Unit = loEvent is cEventBg ? "mg/dL" : "g",
                    InformationAsLargeString = string.Empty
                };
            }).ToList();
            // Built-in types as 004's cEventTypeFactory.GetManufacturerEvent makes them.
            var lcolEventTypes = new[] { (cManufacturerEventTypes.BloodGlucoseMeasurementId, "BloodGlucoseManualEntry"), (cManufacturerEventTypes.FoodId, "Carbohydrates") }
                .Select(loType => new cEventType { Id = loType.Item1, DescriptionLabel = MylifeTranslationDesigner.GetString(loType.Item2), Description = string.Empty, Unit = string.Empty }).ToList();
            // PDF and CSV are asked for, which gives the two files Create opens; each chosen page
            // carries its chart drawings from GetChartSvgs.
            return new cPDFReportData(loStatistics, loPreferences.DefaultFilter,
                new cDateRange(mdtFrom.ToDateTimeUnspecified(), mdtTo.ToDateTimeUnspecified(), ePDFDateRangeKind.Last14Days),
                moPatient, moFormatting, loPreferences, moDateTimeService, pcolEvents, lcolEntries, lcolEventTypes, null, null,
                new List<eReportType> { eReportType.PDF, eReportType.CSV }, false,
                paPages.Select(lePage => new cPDFPageData(lePage, GetChartSvgs(lePage, pcolEvents))).ToArray());
        }

        private static List<string> ReadPageTexts(string ptPath)
        {
            using (var loDocument = PdfDocument.Open(ptPath))
            {
                // A page's words joined by single spaces, so callers split on spaces to get the
                // words back.
                return loDocument.GetPages().Select(loPage => string.Join(" ", loPage.GetWords().Select(loWord => loWord.Text))).ToList();
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Report_DrawsTheChosenPagesAndWritesTheLogbookCsv(bool pbWithEvents)
        {
            // Without events every chosen view should give a no-data page and the CSV only its
            // header.
            var lcolEvents = pbWithEvents ? GetTwoWeeksOfEvents() : new List<cEvent>();
            var loReport = new cTestReport(GetReportData(lcolEvents, ePDFReportPage.LogbookPage, ePDFReportPage.DailySummary));

            loReport.Create();

            Assert.Empty(loReport.Exceptions);
            Assert.Equal(new[] { ".pdf", ".csv" }, loReport.OpenedFiles.Select(Path.GetExtension));
            var lcolPages = ReadPageTexts(loReport.OpenedFiles[0]);
            // Skia draws the page titles as outlines, so each view's pages are told by the text it writes: the
            // chronological logbook's column captions, the daily summary's meal times, or the "no data" page.
            string ltCaption = MylifeTranslation.ResourceManager.GetString("Information");
            string ltMeal = MylifeTranslation.ResourceManager.GetString("Breakfast");
            string ltNoData = MylifeTranslation.ResourceManager.GetString("NoDataToPlot");
            // Each page is named by what it holds, the no-data text checked first, then the
            // logbook caption, then the meal; any other page keeps its own text and fails the
            // assertions.
            var lcolKinds = lcolPages.Select(ltText => ltText.Contains(ltNoData) ? ltNoData : ltText.Contains(ltCaption) ? ePDFReportPage.LogbookPage.ToString()
                : ltText.Contains(ltMeal) ? ePDFReportPage.DailySummary.ToString() : ltText).ToList();
            if (pbWithEvents)
            {
                // The chosen views in report order, and every event a row of the chronological logbook.
                Assert.Equal(new[] { ePDFReportPage.LogbookPage.ToString(), ePDFReportPage.DailySummary.ToString() }, lcolKinds.Distinct());
                // All logbook pages come first in one run: their count equals the length of the
                // leading run of logbook pages.
                Assert.Equal(lcolKinds.Count(ltKind => ltKind == ePDFReportPage.LogbookPage.ToString()), lcolKinds.TakeWhile(ltKind => ltKind == ePDFReportPage.LogbookPage.ToString()).Count());
                // Each of the 28 events puts its time on a page once: 14 at 08:00 and 14 at 12:00.
                Assert.Equal(lcolEvents.Count, lcolPages.Sum(ltText => ltText.Split(' ').Count(ltWord => ltWord == "08:00" || ltWord == "12:00")));
            }
            else
            {
                // Without events each chosen view is one page saying so.
                Assert.Equal(new[] { ltNoData, ltNoData }, lcolKinds);
            }

            // The CSV holds the header and one line per event in the range.
            string[] laCsv = File.ReadAllLines(loReport.OpenedFiles[1]);
            // 29 lines with the two weeks of events, 1 without.
            Assert.Equal(1 + lcolEvents.Count, laCsv.Length);
            // The header's first field is the quoted "Day" translation, followed by the separator.
            Assert.StartsWith("\"" + MylifeTranslation.ResourceManager.GetString("Day") + "\";", laCsv[0]);
            // Each data line splits into eight fields at the semicolons.
            Assert.All(laCsv.Skip(1), ltLine => Assert.Equal(8, ltLine.Split(';').Length));
            loReport.OpenedFiles.ForEach(File.Delete);
        }

        [Fact]
        public void Logbook_CutsAWordTooLongForItsColumnWithoutLosingCharacters()
        {
            var loData = GetReportData(GetTwoWeeksOfEvents(), ePDFReportPage.LogbookPage);
            // 120 digits, ten repeated twelve times, far wider than the information column.
            string ltWord = string.Concat(Enumerable.Repeat("0123456789", 12));
            // Put in the first logbook entry's information text, which the presenters otherwise
            // leave empty.
            loData.AllChronologicalLogbookEvents[0].InformationAsLargeString = ltWord;
            var loReport = new cTestReport(loData);

            loReport.Create();

            // The word's lines, among the page's other words: the only ones of more than four digits.
            Assert.Equal(ltWord, string.Concat(ReadPageTexts(loReport.OpenedFiles[0])[0].Split(' ').Where(ltPart => ltPart.Length > 4 && ltPart.All(char.IsDigit))));
            loReport.OpenedFiles.ForEach(File.Delete);
        }

        /// <summary>
        /// Each page's drawings as the rectangles they cover (PDF points from the bottom left): Skia draws the
        /// timeline's notes and marker labels as outlines, one per text. With the top of the footer's date and page
        /// number, the drawings that reach below the page's 23-point bottom margin.
        /// </summary>
        private static List<(double, List<UglyToad.PdfPig.Core.PdfRectangle>)> ReadPageDrawings(string ptPath)
        {
            using (var loDocument = PdfDocument.Open(ptPath))
            {
                return loDocument.GetPages().Select(loPage =>
                {
                    // Paths without a bounding rectangle are skipped.
                    var lcolRects = loPage.ExperimentalAccess.Paths.Select(loPath => loPath.GetBoundingRectangle()).Where(loRect => loRect.HasValue).Select(loRect => loRect.Value).ToList();
                    return (lcolRects.Where(loRect => loRect.Bottom < 23).Max(loRect => loRect.Top), lcolRects);
                }).ToList();
            }
        }

        /// <summary>The daily summary's timelines in page order, each one's day data. The view and its timelines are internal: its layout is read as aPDFReport gets it.</summary>
        private static List<object> GetDailySummaryTimeLines(cPDFReportData poData)
        {
            // The internal view type and page format are looked up by name, so a rename breaks the
            // lookup here and not at compile time.
            var loViewType = typeof(aPDFReport).Assembly.GetType("Valrolin.mylife.Client.PDFReport.Pages.cLogbookLogbookView");
            var loPageFormat = Enum.Parse(typeof(aPDFReport).Assembly.GetTypes().Single(loType => loType.Name == "ePageFormat"), "DinA4");
            // Its constructor is non-public and takes the data and the A4 format.
            var loView = Activator.CreateInstance(loViewType, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { poData, loPageFormat }, null);
            // PrepareDataForReport, called with 1, fills the private timeline list read next.
            loViewType.GetMethod("PrepareDataForReport").Invoke(loView, new object[] { 1 });
            // Each timeline's Data object is returned as is; callers read its properties by
            // reflection.
            return ((IEnumerable)loViewType.GetField("mcolTimeLines", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(loView)).Cast<object>()
                .Select(loTimeLine => loTimeLine.GetType().GetProperty("Data").GetValue(loTimeLine)).ToList();
        }

        /// <summary>
        /// A day with 24 meals, each with a note of 120 words: more note lines than fit on a page. Each page repeats the
        /// day's grid under its date, for a patient with a sensor (a Dexcom G6, type 140) without a curve too.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DailySummary_DayWithMoreNotesThanAPage_ContinuesThemAboveTheFooter(bool pbCgmMode)
        {
            // In the CGM case an active device of type 140 is mapped to the patient, without any
            // sensor readings.
            if (pbCgmMode)
            {
                moPatient.Devices = new List<cDevice> { new cDevice { DeviceId = Guid.NewGuid(), DeviceTypeId = 140, MappedPatientId = moPatient.Id, Active = true } };
            }
            var loFactory = new cEventFactory(new cDataTransportTypeConverters(), moDateTimeService);
            // 24 meals at ten past each hour of the first day, each with a note of the words note0
            // to note119.
            var lcolEvents = Enumerable.Range(0, 24).Select(liHour =>
            {
                var loMeal = loFactory.FromImportDataValues(Guid.NewGuid(), moPatient.Id, moDateTimeService.ConvertToInstant(mdtFrom.At(new LocalTime(liHour, 10))),
                    string.Empty, cManufacturerEventTypes.FoodId, sNutrition.FromCarb(60), string.Empty, true);
                loMeal.UserComment = string.Join(" ", Enumerable.Range(0, 120).Select(liWord => "note" + liWord));
                return loMeal;
            }).ToList();
            // A 4 U meal bolus at 07:00, the day's only insulin, so each of the first day's
            // timelines must show 4.
            lcolEvents.Add(loFactory.FromImportDataValues(Guid.NewGuid(), moPatient.Id, moDateTimeService.ConvertToInstant(mdtFrom.At(new LocalTime(7, 0))),
                string.Empty, cManufacturerEventTypes.MealBolusId, new cEventBolus { AmountOfBolus = 4m }, string.Empty, true));
            var loData = GetReportData(lcolEvents, ePDFReportPage.DailySummary);

            // Each timeline, in page order, is under a day of the report: a continuation under its own day, with its insulin.
            var lcolTimeLines = GetDailySummaryTimeLines(loData);
            // Each timeline's day, read from its data's Date property.
            var lcolDates = lcolTimeLines.Select(loChartData => (DateTime)loChartData.GetType().GetProperty("Date").GetValue(loChartData)).ToList();
            Assert.All(lcolDates, ldtDate => Assert.InRange(ldtDate, mdtFrom.ToDateTimeUnspecified(), mdtTo.ToDateTimeUnspecified()));
            // In non-decreasing order, so a continuation never comes before an earlier day's
            // timeline.
            Assert.Equal(lcolDates.OrderBy(ldtDate => ldtDate), lcolDates);
            Assert.All(lcolTimeLines.Where((loChartData, liIndex) => lcolDates[liIndex] == mdtFrom.ToDateTimeUnspecified()),
                loChartData => Assert.Equal(4m, loChartData.GetType().GetProperty("InsulinSumPerDay").GetValue(loChartData)));

            var loReport = new cTestReport(loData);
            loReport.Create();

            Assert.Empty(loReport.Exceptions);
            // A note line starts in the notes column, 97 points in (34 margin and 63 label column), and is wide.
            var lcolPages = ReadPageDrawings(loReport.OpenedFiles[0]).Select(loPage => (loPage.Item1, loPage.Item2.Where(loRect => Math.Abs(loRect.Left - 97) < 1 && loRect.Width > 100).ToList())).ToList();
            // More than one page has note lines, so the notes went on past the first page.
            Assert.True(lcolPages.Count(loPage => loPage.Item2.Any()) > 1);
            // Each note line's bottom lies above its page's footer top.
            Assert.All(lcolPages, loPage => Assert.All(loPage.Item2, loLine => Assert.True(loLine.Bottom > loPage.Item1)));
            loReport.OpenedFiles.ForEach(File.Delete);
        }

        /// <summary>A day with 20 readings an hour, each with 12 markers: more marker rows than fit on a page.</summary>
        [Fact]
        public void DailySummary_DayWithMoreMarkersThanAPage_KeepsEachOneAboveTheFooter()
        {
            var loFactory = new cEventFactory(new cDataTransportTypeConverters(), moDateTimeService);
            // 480 readings, 20 per hour of the first day at minutes 0 to 19: reading 45 falls at
            // 02:05.
            var lcolEvents = Enumerable.Range(0, 24 * 20).Select(liReading =>
            {
                var loBg = loFactory.FromImportDataValues(Guid.NewGuid(), moPatient.Id, moDateTimeService.ConvertToInstant(mdtFrom.At(new LocalTime(liReading / 20, liReading % 20))),
                    string.Empty, cManufacturerEventTypes.BloodGlucoseMeasurementId, sBloodGlucose.FromMgDl(100), string.Empty, true);
                // Twelve markers on each reading.
                loBg.Marker = "P1,P2,T8,MM,EX,SI,FX,BV,++,S,M,AL";
                return loBg;
            }).ToList();
            var loData = GetReportData(lcolEvents, ePDFReportPage.DailySummary);

            var lcolMarkerKeys = new List<object>();
            var lcolDates = new List<DateTime>();
            foreach (object loChartData in GetDailySummaryTimeLines(loData))
            {
                lcolMarkerKeys.AddRange(((IDictionary)loChartData.GetType().GetProperty("MarkersToBePrinted").GetValue(loChartData)).Keys.Cast<object>());
                lcolDates.Add((DateTime)loChartData.GetType().GetProperty("Date").GetValue(loChartData));
            }
            // Each timeline, in page order, is under a day of the report: a continuation under its own day.
            Assert.All(lcolDates, ldtDate => Assert.InRange(ldtDate, mdtFrom.ToDateTimeUnspecified(), mdtTo.ToDateTimeUnspecified()));
            Assert.Equal(lcolDates.OrderBy(ldtDate => ldtDate), lcolDates);
            // Each reading's markers are listed once, under their hour's index and the reading's letter.
            Assert.Equal(lcolEvents.Count, lcolMarkerKeys.Distinct().Count());
            Assert.Equal(lcolEvents.Count, lcolMarkerKeys.Count);

            var loReport = new cTestReport(loData);
            loReport.Create();

            Assert.Empty(loReport.Exceptions);
            // The marker labels are small outlines; the footer's texts are wider.
            Assert.All(ReadPageDrawings(loReport.OpenedFiles[0]), loPage => Assert.DoesNotContain(loPage.Item2, loRect => loRect.Width < 40 && loRect.Bottom < loPage.Item1));
            loReport.OpenedFiles.ForEach(File.Delete);
        }

        [Fact]
        public void CsvField_WithQuotes_DoublesThem()
        {
            // The field is wrapped in quotes and each inner quote doubled; no report data is
            // needed for it.
            Assert.Equal("\"say \"\"hi\"\"\"", new CSV.aCSVReport(null).GetEscapedString("say \"hi\""));
        }

        [Fact]
        public void ChartItems_CutAnExtendedBolusRunningPastTheLastDayAtItsEnd()
        {
            // An extended bolus starting at 23:00 on the range's last day and lasting 120 minutes,
            // so it would end an hour past midnight.
            var loBolus = new cEventExtendedBolus { EventDateTime = moDateTimeService.ConvertToInstant(mdtTo.At(new LocalTime(23, 0))), DurationInMin = 120 };

            var loItems = new Charts.Charts.Helper.cChartItemConverter(moDateTimeService, moFormatting)
                .GetExtededBolusItems(new List<cEvent> { loBolus }, mdtFrom.ToDateTimeUnspecified(), mdtTo.ToDateTimeUnspecified());

            // The bar ends at 23:59, the label keeps the two hours.
            var loItem = (Charts.Charts.Models.cBolusSeriesItem)loItems.ItemList.Single();
            // From 23:00 to 23:59: 59 minutes, 3540 seconds.
            Assert.Equal(59 * 60, loItem.width);
            // The label keeps the full 7200 seconds.
            Assert.Equal(120 * 60, loItem.durationShownInLabel);
        }

        [Fact]
        public void AgpReportChart_WithTrendComparison_SendsThePercentilesToTheChartsOfItsBands()
        {
            var lcolEvents = GetTwoWeeksOfEvents();
            var loBrowser = new cRecordingBrowser();
            // Trend comparison, with the same events in both lists.
            var loChart = new cAgpReportChart
            {
                BrowserControl = loBrowser,
                ChartData = new cMylifeChartData
                {
                    EventList = lcolEvents, SecondaryEventList = lcolEvents, DateTimeService = moDateTimeService, Formatting = moFormatting,
                    UserPreferences = moContext.GetUserPreferences(), TrendreportAGP = true
                }
            };

            // Every script the chart sends is recorded; no Load happens, so none runs in the
            // browser.
            loChart.ExportChartData();

            // The chart objects a setter is called on, e.g. "AgpReportLast28d" for "AgpReportLast28d.setAgpItems(...)".
            Func<string, IEnumerable<string>> lfObjects = ltSetter => loBrowser.Executed.Where(ltLine => ltLine.Contains("." + ltSetter + "(")).Select(ltLine => ltLine.Substring(0, ltLine.IndexOf('.'))).Distinct();
            // Two chart objects receive AGP items, one per band.
            Assert.Equal(2, lfObjects("setAgpItems").Count());
            // Each percentile's setter goes to exactly the objects that received AGP items.
            Assert.All(new[] { "Five", "TwentyFive", "Median", "SeventyFive", "NinetyFive" }, ltPercentile => Assert.Equal(lfObjects("setAgpItems"), lfObjects("set" + ltPercentile + "PercentileItems")));
        }

        [Fact]
        public void StandardDayChart_TurnsTheGlucoseEventsIntoSeriesPoints()
        {
            var lcolEvents = GetTwoWeeksOfEvents();
            var loBrowser = new cRecordingBrowser();
            var loChart = new cStandardDayChart
            {
                BrowserControl = loBrowser,
                ChartData = new cMylifeChartData { EventList = lcolEvents, DateTimeService = moDateTimeService, Formatting = moFormatting }
            };

            loChart.ExportChartData();

            // The first script that sets the standard day's glucose items.
            string ltScript = loBrowser.Executed.First(ltLine => ltLine.StartsWith("StandardDay.setBgItems("));
            // The argument without its call prefix and trailing ");", parsed as a JSON array of
            // points.
            var laPoints = JArray.Parse(ltScript.Substring("StandardDay.setBgItems(".Length).TrimEnd(';', ')'));
            var laGlucose = lcolEvents.OfType<cEventBg>().ToList();
            // One point per glucose event, in the same order, with x its instant in Unix seconds.
            Assert.Equal(laGlucose.Select(loE => loE.EventDateTime.ToUnixTimeSeconds()), laPoints.Select(loP => (long)loP["x"]));
            // y is the mg/dL value, 90 to 155.
            Assert.Equal(laGlucose.Select(loE => loE.Value.AsMgDl), laPoints.Select(loP => (decimal)loP["y"]));
            // Every reading is at 08:00, 28800 seconds into the day.
            Assert.All(laPoints, loP => Assert.Equal(8 * 3600, (int)loP["time"]));
        }
    }
}
