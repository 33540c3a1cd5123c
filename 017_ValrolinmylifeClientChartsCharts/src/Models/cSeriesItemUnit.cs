/*
 * Describes a value axis: a label, a maximum, a step and a rounding digit count, sent to
 * JavaScript as JSON.
 */
using Newtonsoft.Json;

namespace Valrolin.mylife.Client.Charts.Charts.Models
{
    public class cSeriesItemUnit
    {
        public string label { get; set; }

        public decimal max { get; set; }

        public decimal step { get; set; }

        public int rounding { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
