/*
 * Imports the pump's events, reads them back through the event service with the insulin report
 * page's event-type query, and passes them to the chart and statistics service. The test then
 * checks how many boluses the insulin report counts as meal boluses, and their summed insulin. The
 * query and the statistics use the same window, from the day before today up to today.
 */
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using NodaTime;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Time;
using Valrolin.mylife.Core.Common.Tools;
using Xunit;

namespace Valrolin.mylife.Client.DeviceImport.Tests
{
    public partial class cDeviceImportTests
    {
        [Fact]
        public async Task PumpImport_StandardBolusesCountInTheInsulinReportsBolusStatistics()
        {
            var laEvents = (await Import(PumpFactory())).Item3;
            // Today is the date in the machine's default zone, so the window follows the local
            // calendar rather than UTC.
            var ldtToday = SystemClock.Instance.GetCurrentInstant().InZone(DateTimeZoneProviders.Bcl.GetSystemDefault()).Date;
            var loStatistics = new cUIChartAndStatisticsDataService(moContainer.Resolve<iFormatting>(), moContainer.Resolve<cDateTimeService>());
            // Read back as the insulin report page asks for them.
            var laPageEvents = moContainer.Resolve<iEventService>().GetEventsMatching(moPatientId, ldtToday.PlusDays(-1), ldtToday, cDataSourcePredicates.GetEventsWithGivenEventTypeIDsQuery(
                null, new Entities.cFilterSettings { AllDay = true }, moContainer.Resolve<cDateTimeService>(), loStatistics.GetEventTypesForInsulinReportPage().ToArray()));

            var loResult = loStatistics.GetStatisticsResultsFor(laPageEvents, ldtToday.PlusDays(-1), ldtToday, eNutritionUnit.Carbohydrate, eBloodGlucoseUnit.MG_DL,
                null, null, "dd.MM.yyyy", eTimeFormat.Format24, loStatistics.GetStatisticTypesForInsulinReport(), false, null);

            // The stand-in pump's three standard boluses of 1.00, 1.01 and 1.02 U, read back as the pump's standard type.
            Assert.All(laEvents.OfType<cEventBolus>(), loBolus => Assert.Equal(eBolusType.Normal, loBolus.BolusType));
            Assert.Equal(3, loResult.MealBolusCount);
            // 1.00 + 1.01 + 1.02 = 3.03, and the decimal type keeps the sum exact.
            Assert.Equal(3.03m, loResult.MealBolusInsulinAmount);
        }
    }
}
