/*
 * Extends cSeriesItem with an integer time value.
 */
using Dorbetia.UI.SvgCharts.Model;

namespace Valrolin.mylife.Client.Charts.Charts.Models
{
    public class cMylifeSeriesItem : cSeriesItem
    {
        public int time { get; set; }
    }
}
