/*
 * Series item that also carries an integer category, which is serialized as "category".
 */
using System;

namespace Dorbetia.UI.SvgCharts.Model
{
    public class cCategorySeriesItem : cSeriesItem
    {
        public Int32 category { get; set; }
    }
}
