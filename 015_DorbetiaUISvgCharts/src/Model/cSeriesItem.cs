/*
 * A data point with loosely typed x, y and label values, two further values and an open addData
 * map. Serialize writes every public property of the runtime type to JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dorbetia.UI.SvgCharts.Model
{
    public class cSeriesItem
    {
        public object x { get; set; }
        public object y { get; set; }
        public object label { get; set; }
        public object drawLengthStandardBolus { get; set; }
        public object minDurationSize { get; set; }
        public Dictionary<String, Object> addData { get; set; }
        public cSeriesItem()
        {
            // addData starts empty, so it serializes as {} rather than null.
            addData = new Dictionary<string, object>();
        }

        public virtual String Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
