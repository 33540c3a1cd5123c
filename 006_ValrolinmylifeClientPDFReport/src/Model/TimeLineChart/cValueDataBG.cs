/*
 * A struct counterpart of the generic value holder, with decimal printable values keyed by integer
 * and a daily average. In a default instance Values is null, so HasValues is false.
 */
using System.Collections.Generic;
using System.Linq;

namespace Valrolin.mylife.Client.PDFReport.Model.TimeLineChart
{
    internal struct cValueDataBg
    {
        public Dictionary<int, cPrintableValue<decimal>> Values { get; set; }
        public decimal DailyAverage { get; set; }

        public bool HasValues
        {
            get
            {
                return Values != null && Values.Any();
            }
        }
    }

}
