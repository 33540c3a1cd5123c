/*
 * Dashboard statistics container: an averaged BGRanges, reading and hypo count arrays, an average
 * and a deviation, serialized by ToJson.
 */
using Newtonsoft.Json;

namespace Valrolin.mylife.Client.Charts.Charts.Models
{
    public class cDashboardChartData
    {
        public cBGDistributionPieData.BGRanges AvgBgRange { get; set; }

        public int[] Readings { get; set; }

        public int AvgReadings { get; set; }

        public int[] AmountHypos { get; set; }

        public int StdDeviation { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
