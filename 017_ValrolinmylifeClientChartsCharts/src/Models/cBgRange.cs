/*
 * Holds glucose bounds as decimals; ToJson emits them as JSON under their own lowercase names, and
 * cTrendReportChart fills only from and to.
 */
using Newtonsoft.Json;

namespace Valrolin.mylife.Client.Charts.Charts.Models
{
    public class cBgRange
    {
        public decimal from { get; set; }

        public decimal to { get; set; }

        public decimal hyper { get; set; }

        public decimal hypo { get; set; }

        public decimal agpLower { get; set; }

        public decimal agpUpper { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
