/*
 * Carries insulin percentages as decimals and two preformatted label strings; Serialize writes all
 * ten properties to JSON by name.
 */
using Newtonsoft.Json;

namespace Valrolin.mylife.Client.Charts.Charts.Models
{
    public class cInsulinPieData
    {
        public decimal bolusPrc { get; set; }

        public decimal basalPrc { get; set; }

        public decimal mealBolusPrc { get; set; }

        public decimal correctionBoliPrc { get; set; }

        public decimal correctionBolusPrc { get; set; }

        public decimal calcAnalogPrc { get; set; }

        public decimal calcIncrasedPrc { get; set; }

        public decimal calcDecreasedPrc { get; set; }

        public string tempBasalDiffLbl { get; set; }

        public string deliverySuspendLbl { get; set; }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
