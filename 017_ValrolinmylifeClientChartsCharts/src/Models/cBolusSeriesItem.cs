/*
 * Extends cMylifeSeriesItem with one integer type and eight decimal amounts and sizes; it has no
 * behaviour of its own.
 */
namespace Valrolin.mylife.Client.Charts.Charts.Models
{
    public class cBolusSeriesItem : cMylifeSeriesItem
    {
        public decimal width { get; set; }
        public decimal durationShownInLabel { get; set; }
        public int type { get; set; }
        public decimal delivered { get; set; }
        public decimal recommended { get; set; }
        public decimal difference { get; set; }
        public decimal food { get; set; }
        public decimal correction { get; set; }
        public decimal active { get; set; }
    }
}
