/*
 * One bolus calculator setting value with its start and end times, all held as strings.
 */
namespace Valrolin.mylife.Client.PDFReport.Model.PumpSettings
{
    public class cBolusCalcDetailValue
    {
        public string Value { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
    }
}
