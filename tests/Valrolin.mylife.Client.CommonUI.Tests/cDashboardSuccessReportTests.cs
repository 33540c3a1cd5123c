using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using NodaTime;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.CommonUI.ViewModels.Reports;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Report.Code;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Xunit;

namespace Valrolin.mylife.Client.CommonUI.Tests
{
    public partial class cCommonUITests
    {
        [Fact]
        public void DashboardIndicatorsOfTheLastTwoWeeksComeFromTheStoredReadings()
        {
            cPatient loPatient = moContainer.Resolve<IPatientService>().AddPatient(new cPatient { Id = Guid.NewGuid(), FirstName = "Anna", LastName = "Muster" });
            var loEvents = moContainer.Resolve<iEventService>();
            loEvents.SetPatient(loPatient.Id);
            // The last reading is on 14 March: the two weeks from 1 March are compared with the two weeks from 16 February.
            var laReadings = new[] { (2, 16, 50), (2, 20, 65), (2, 25, 200), (2, 29, 245), (3, 1, 60), (3, 5, 100), (3, 10, 150), (3, 14, 190) };
            loEvents.AddEvents(laReadings.Select(loR => new cEventBg
            {
                EventId = Guid.NewGuid(), PatientId = loPatient.Id, EventTypeId = cManufacturerEventTypes.BloodGlucoseMeasurementId,
                Value = sBloodGlucose.FromMgDl(loR.Item3), EventDateTime = Instant.FromUtc(2024, loR.Item1, loR.Item2, 8, 0)
            }).ToArray<cEvent>(), true);
            // What 005's module would give (it scans 005, which loads WPF types).
            var loLanguage = moContainer.Resolve<cLanguageService>();
            var loReport = new cDashboardSuccessReport(moContainer.Resolve<cSuccessReportService>(), moContainer.Resolve<iCurrentPatientChangeNotifier>(), loLanguage,
                moContainer.Resolve<iFormatting>(), new cDashboardDateRangeControl(loLanguage, moContainer.Resolve<IExecutionContext>(), moContainer.Resolve<iFormatting>()),
                loEvents, moContainer.Resolve<cDateTimeService>(), moContainer.Resolve<IExecutionContext>());

            moContainer.Resolve<iUIPatientService>().SelectPatientByID(loPatient.Id);

            // By hand against a new patient's bands, now against before: time in range (70-180) 2 of 4 = 50 % against 0 %;
            // hypos 1 and 2 in 14 days, 2.1 (Excellent) and 4.3 (Good) a month; one reading a day in both (Poor);
            // deviation 49.2 (Satisfactory) against 84.2 (Poor); average 125 (Excellent) against 140 (Good).
            Assert.All(loReport.DiabetesIndicators, loI => Assert.True(loI.FlagAssessmentSuccessful, loI.Name));
            Assert.Equal(new[] { eDiabetesIndicatorChange.Improved, eDiabetesIndicatorChange.Improved, eDiabetesIndicatorChange.NoChange, eDiabetesIndicatorChange.Improved, eDiabetesIndicatorChange.Improved },
                loReport.DiabetesIndicators.Select(loI => loI.IndicatorChange).ToArray());
            Assert.Equal(string.Format(MylifeTranslationDesigner.GetString("AvgNumberHyposTrendImproved"), 4.3m, 2.1m), loReport.DiabetesIndicators[1].ChangeSummary);
        }

        [Theory]
        [InlineData(0, 0, 0)]
        [InlineData(23, 59, 59)]
        public void TrendReportCountsHyposPerMonthOverTheWholeRange(int piHour, int piMinute, int piSecond)
        {
            cPatient loPatient = moContainer.Resolve<IPatientService>().AddPatient(new cPatient { Id = Guid.NewGuid(), FirstName = "Anna", LastName = "Muster" });
            moContainer.Resolve<iUIPatientService>().SelectPatientByID(loPatient.Id);
            var loReport = new cDashboardPatientTrendReport(moContainer.Resolve<cLanguageService>(), moContainer.Resolve<iUIPatientService>(), moContainer.Resolve<iEventService>(),
                moContainer.Resolve<iUIDateSelectionService>(), moContainer.Resolve<cDateTimeService>(), null, moContainer.Resolve<IExecutionContext>());
            Func<int[], List<cEventBg>> loReadings = paMgDl => paMgDl.Select(liMgDl => new cEventBg { Value = sBloodGlucose.FromMgDl(liMgDl) }).ToList();

            // 1 to 14 March, both days included (the date service ends a range at 23:59:59): one hypo now, two before.
            loReport.UpdateTrendData(new SelectedDateServiceModel { DateFrom = new DateTime(2024, 3, 1), DateTo = new DateTime(2024, 3, 14, piHour, piMinute, piSecond) },
                new List<List<cEventBg>> { loReadings(new[] { 60, 100, 150, 190 }), loReadings(new[] { 50, 65, 200, 245 }) });

            // 2 and 1 in 14 days give 4.3 and 2.1 a month.
            Assert.Contains(string.Format(MylifeTranslationDesigner.GetString("AvgNumberHyposTrendImproved"), 4.3m, 2.1m), loReport.DiabetesIndicators.Select(loI => loI.ChangeSummary));
        }
    }
}
