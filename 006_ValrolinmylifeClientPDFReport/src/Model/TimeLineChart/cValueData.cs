/*
 * A generic holder of printable values keyed by integer, together with a decimal sum set by its
 * users. HasValues is false when Values is null or empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace Valrolin.mylife.Client.PDFReport.Model.TimeLineChart
{
    internal class cValueData<T>
    {
        public Dictionary<int, cPrintableValue<T>> Values { get; set; }
        public decimal Sum { get; set; }

        public bool HasValues
        {
            get
            {
                return Values!=null && Values.Any();
            }
        }
    }

}
