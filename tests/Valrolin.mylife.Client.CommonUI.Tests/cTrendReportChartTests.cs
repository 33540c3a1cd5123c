using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dorbetia.UI.SvgCharts.Common;
using Moq;
using NodaTime;
using Valrolin.mylife.Client.Charts.Charts;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.Formatting;
using Valrolin.mylife.Client.Services.Tests;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Xunit;

namespace Valrolin.mylife.Client.CommonUI.Tests
{
    public class cTrendReportChartTests
    {
        [Fact]
        public void TrendReportHandsTheBrowserTheReadingsAverageAndStandardDeviation()
        {
            cLanguageService.LOCAL_APPLICATION_DATA_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mylife Software");
            var loPreferences = cManufacturerDefaults.GetDefaultPreferences();
            (loPreferences.PreferredBloodGlucoseUnit, loPreferences.DateFormat) = (eBloodGlucoseUnit.MG_DL, cDateFormatDDMMYYDot.FormatName);
            var loContext = new cTestExecutionContext(loPreferences);
            var loScripts = new List<string>();
            var loBrowser = new Mock<iBrowserControl>();
            loBrowser.Setup(loB => loB.ExecuteScript(It.IsAny<string>())).Callback<string>(loScripts.Add);
            var ldtFrom = new DateTime(2024, 3, 4);
            // 60, 100, 120 and 200 mg/dL: average 120, deviations -60, -20, 0 and 80, sqrt(10400 / 4) = 51.0.
            var laReadings = new[] { 60m, 100m, 120m, 200m }.Select((ldValue, liDay) => new cEventBg
            {
                EventTypeId = cManufacturerEventTypes.BloodGlucoseMeasurementId, Value = sBloodGlucose.FromMgDl(ldValue),
                EventDateTime = Instant.FromUtc(2024, 3, 4 + liDay, 8, 0)
            }).ToList<cEvent>();
            var loChart = new cTrendReportChart { BrowserControl = loBrowser.Object };
            // As the trend report page fills it (cTrendReportPage.ApplyCurrentFilter).
            loChart.ChartData = new cMylifeChartData
            {
                DateFrom = ldtFrom, DateTo = ldtFrom.AddDays(6), SecondaryDateFrom = ldtFrom.AddDays(-7), SecondaryDateTo = ldtFrom.AddDays(-1),
                EventList = laReadings, SecondaryEventList = new List<cEvent>(), FilterSettings = new cFilterSettings { AllDay = true },
                PatientProfile = new cPatientProfile { GlucoseHypo = sBloodGlucose.FromMgDl(70), GlucoseTargetLower = sBloodGlucose.FromMgDl(80), GlucoseTargetUpper = sBloodGlucose.FromMgDl(140), GlucoseHyper = sBloodGlucose.FromMgDl(180) },
                UserPreferences = loPreferences, Formatting = new cDefaultFormattingService(loContext), DateTimeService = new cDateTimeService(loContext, SystemClock.Instance)
            };

            loChart.Prepare();

            Assert.StartsWith(string.Format("TrendReport.setPeriodOneCompareStatics('{0}','{1}',", 120m, 51.0m), loScripts.Single(ltS => ltS.StartsWith("TrendReport.setPeriodOneCompareStatics")));
        }
    }
}
