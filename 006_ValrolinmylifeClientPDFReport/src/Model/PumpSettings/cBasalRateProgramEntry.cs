/*
 * One basal rate program entry: a time paired with a rate in units per hour.
 */
using System;

namespace Valrolin.mylife.Client.PDFReport.Model.PumpSettings
{
    public class cBasalRateProgramEntry
    {
        public TimeSpan Time { get; set; }
        public decimal UnitsPerHour { get; set; }
    }
}
