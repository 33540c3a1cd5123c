using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Dorbetia.UI.SvgCharts.Common;
using Moq;
using NodaTime;
using Valrolin.mylife.Client.Charts.Charts;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Common;
using Xunit;

namespace Valrolin.mylife.Client.CommonUI.Tests
{
    public partial class cCommonUITests
    {
        [Fact]
        public void TrendReportHandsTheBrowserTheStoredReadingsAndInsulin()
        {
            cPatient loPatient = AddPatientWithEvents();
            var ldtFrom = new DateTime(2024, 3, 4);
            Func<int, int, Instant> lfAt = (liDay, liHour) => Instant.FromUtc(2024, 3, 4 + liDay, liHour, 0);
            // 60, 100, 120 and 280 mg/dL: average 140, deviations -80, -40, -20 and 140, sqrt(28000 / 4) = 83.7; with a new
            // patient's range (hypo 70, target 70-180, hyper 250) one hypo, two in range, one hyper.
            var lcolEvents = new[] { 60m, 100m, 120m, 280m }.Select((ldValue, liDay) => new cEventBg
            {
                EventTypeId = cManufacturerEventTypes.BloodGlucoseMeasurementId, Value = sBloodGlucose.FromMgDl(ldValue), EventDateTime = lfAt(liDay, 8)
            }).ToList<cEvent>();
            // Each of the 7 days: 1.0 U/h from 00:00 and 0.5 U/h from 12:00 (18 U), a 4 U bolus, a 2 U extended one and a
            // combined one of 1 + 1 U (8 U), as the importers store them.
            lcolEvents.AddRange(Enumerable.Range(0, 7).SelectMany(liDay => new cEvent[]
            {
                new cEventBasalRate(1.0m) { EventTypeId = 17, EventDateTime = lfAt(liDay, 0) }, new cEventBasalRate(0.5m) { EventTypeId = 17, EventDateTime = lfAt(liDay, 12) },
                new cEventBolus { EventTypeId = 5, EventDateTime = lfAt(liDay, 7), InformationFromDevice = "{\"AmountOfBolus\":\"4\"}" },
                new cEventExtendedBolus { EventTypeId = 6, EventDateTime = lfAt(liDay, 13), InformationFromDevice = "{\"AmountOfBolus\":\"2\"}" },
                new cEventCombinedBolus { EventTypeId = 7, EventDateTime = lfAt(liDay, 19), InformationFromDevice = "{\"AmountOfBolus\":\"1\",\"AmountOfBolusImmediate\":\"1\"}" }
            }));
            lcolEvents.ForEach(loE => (loE.EventId, loE.PatientId) = (Guid.NewGuid(), loPatient.Id));
            moContainer.Resolve<iEventService>().AddEvents(lcolEvents, true);
            moContainer.Resolve<iUIPatientService>().SelectPatientByID(loPatient.Id);
            var loPage = moContainer.Resolve<cTrendReportPage>();
            loPage.BeforePageIsDisplayed();

            moContainer.Resolve<iUIDateSelectionService>().UpdateDateRangeData(new SelectedDateServiceModel { DateFrom = ldtFrom, DateTo = ldtFrom.AddDays(6) });

            var loScripts = new List<string>();
            var loBrowser = new Mock<iBrowserControl>();
            loBrowser.Setup(loB => loB.ExecuteScript(It.IsAny<string>())).Callback<string>(loScripts.Add);
            new cTrendReportChart { BrowserControl = loBrowser.Object, ChartData = loPage.ChartData }.Prepare();
            // Average, deviation, % in range, hypers, hypos, then insulin, bolus and basal a day and % of calculated boluses changed.
            Assert.Equal(string.Format("TrendReport.setPeriodOneCompareStatics('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}');", 140m, 83.7m, 50.0m, 1, 1, "26.0", "8.0", "18.0", 0),
                loScripts.Single(ltS => ltS.StartsWith("TrendReport.setPeriodOneCompareStatics")));
        }
    }
}
