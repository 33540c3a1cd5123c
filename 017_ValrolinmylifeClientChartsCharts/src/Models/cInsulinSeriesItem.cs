/*
 * Extends cCategorySeriesItem with two string labels, totalLabel and dayTitle.
 */
using Dorbetia.UI.SvgCharts.Model;

namespace Valrolin.mylife.Client.Charts.Charts.Models
{
    public class cInsulinSeriesItem : cCategorySeriesItem
    {
        public string totalLabel { get; set; }
        public string dayTitle { get; set; }
    }
}
