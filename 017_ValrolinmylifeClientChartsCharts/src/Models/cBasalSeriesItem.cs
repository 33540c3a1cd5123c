/*
 * Extends cMylifeSeriesItem with a single isTemporary flag.
 */
namespace Valrolin.mylife.Client.Charts.Charts.Models
{
    public class cBasalSeriesItem : cMylifeSeriesItem
    {
        public bool isTemporary { get; set; }
    }
}
