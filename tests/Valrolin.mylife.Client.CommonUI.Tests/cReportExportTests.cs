/*
 * Two tests of report output over the shared container. One asks cPDFReportDataColector for the
 * insulin report page over a two-week range and counts its SVG charts. The other writes the
 * anonymous CSV export for a patient whose note contains quotes, then checks how the logbook file
 * escapes them.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using NodaTime;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Common;
using Xunit;

namespace Valrolin.mylife.Client.CommonUI.Tests
{
    /// <summary>
    /// The PDF report data and the anonymous CSV export, over the container and store of cCommonUITests.
    /// </summary>
    public partial class cCommonUITests
    {
        [Fact]
        public async Task PdfInsulinReportHasTheWholeRangeAndEachOfItsWeeks()
        {
            cPatient loPatient = AddPatientWithEvents(Instant.FromUtc(2024, 3, 5, 8, 0));
            moContainer.Resolve<iUIPatientService>().SelectPatientByID(loPatient.Id);
            // Monday 4 to Sunday 17 March.
            var loRange = new SelectedDateServiceModel { DateFrom = new DateTime(2024, 3, 4), DateTo = new DateTime(2024, 3, 17) };

            var loData = await moContainer.Resolve<cPDFReportDataColector>().PreparePDFData(loRange, null, new cFilterSettings { ShowManualGlucoseEntries = true, ShowDeviceGlucoseEntries = true, AllDay = true },
                loPatient, true, new[] { PDFReport.eReportType.PDF }, null, PDFReport.Model.ePDFReportPage.InsulinReport);

            // Three charts for a range from a Monday to the Sunday two weeks later: one for the
            // whole range and one for each of its two weeks.
            Assert.Equal(3, loData.Pages.Single().ChartImagesAsSvg.Length);
        }

        [Fact]
        public void AnonymousCsvExportDoublesQuotesInANote()
        {
            cPatient loPatient = AddPatientWithEvents();
            moContainer.Resolve<iEventService>().AddEvents(new cEvent[] { new cEventBg
            {
                EventId = Guid.NewGuid(), PatientId = loPatient.Id, EventTypeId = cManufacturerEventTypes.BloodGlucoseMeasurementId,
                Value = sBloodGlucose.FromMgDl(90), EventDateTime = SystemClock.Instance.GetCurrentInstant() - Duration.FromDays(1), UserComment = "the \"new\" meter"
            } }, true);

            // The file search below expects the files in an Export folder under mtDir, with names
            // starting with the prefix given here.
            moContainer.Resolve<cExportAnonymousCSV>().CreateCSVFiles(loPatient.Id, "anon", false, "1.0");

            string ltLogbook = File.ReadAllText(Directory.GetFiles(Path.Combine(mtDir, "Export"), "anon_Logbook_*").Single());
            // CSV doubles each quote inside a quoted field, so the note's line must end with a
            // semicolon separator followed by the quoted note with every inner quote doubled.
            Assert.EndsWith(";\"the \"\"new\"\" meter\"", ltLogbook.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Single(ltLine => ltLine.Contains("meter")));
        }
    }
}
