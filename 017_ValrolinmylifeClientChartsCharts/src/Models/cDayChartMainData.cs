/*
 * Data model for a day-by-day insulin view. A cInsulinDayItem brings together one day's bolus and
 * basal event lists, labels, a date, an id, pie figures and a main chart. The main chart holds a
 * date filter plus four series lists (bolus, combined, extended, basal). Several classes expose
 * Serialize, which renders the object and everything it references as JSON.
 */
using Dorbetia.UI.SvgCharts.Model;
using Newtonsoft.Json;

namespace Valrolin.mylife.Client.Charts.Charts.Models
{
    public class cInsulinDayByDayMainChartItems
    {
        public cSeriesItemList bolus { get; set; }

        public cSeriesItemList combinedBolus { get; set; }

        public cSeriesItemList extendedBolus { get; set; }

        public cSeriesItemList basal { get; set; }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class cInsulinDayByDayMainChart
    {
        public cInsulinDayByDayMainChartFilter filter { get; set; }

        public cInsulinDayByDayMainChartItems items { get; set; }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class cInsulinDayByDayMainChartFilter
    {
        /// <summary>
        /// Filter bounds are stored as long values, not DateTime.
        /// </summary>
        public long dateFrom { get; set; }

        public long dateTo { get; set; }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// One day's entry; serializing it also writes its events, pie and mainchart objects.
    /// </summary>
    public class cInsulinDayItem 
    {
        public cInsulinDayByDayEvents events { get; set; }

        public string weekdayLabel { get; set; }

        public string dateLabel { get; set; }

        public long date { get; set; }

        public string dailyChartId { get; set; }

        public cInsulinDayByDayPieData pie { get; set; }

        public cInsulinDayByDayMainChart mainchart { get; set; }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class cDayChartItem 
    {
        public string dayLabel { get; set; }

        public string dateLabel { get; set; }

        public long date { get; set; }
    }

    public class cInsulinDayByDayEvents
    {
        public cSeriesItemList bolus { get; set; }

        public cSeriesItemList basal { get; set; }
    }

    /// <summary>
    /// Filled by cInsulinReportCommon.CalculatePieData: the percentages are whole numbers in
    /// decimal form that add to 100 or are both 0, and the sums are raw doubles.
    /// </summary>
    public class cInsulinDayByDayPieData
    {
        public decimal bolusPercentage { get; set; }

        public decimal basalPercentage { get; set; }

        public double totalBolusSum { get; set; }

        public double totalBasalSum { get; set; }
    }
}
